/*
 * AND node. Negate flips its name between AND and NAND in place and returns the same object, so
 * negating it twice restores it.
 */
using LogicParser.Models;
using LogicParser.Models.Interfaces;

namespace LogicParser.Nodes
{
    public class AndNode : LogicNodeBase, IOperatorNode
    {
        public string OperationName { get; private set; } = "AND";

        public AndNode(int id) : base(id) { }

        public override LogicNodeBase Negate()
        {
            OperationName = OperationName == "AND" ? "NAND" : "AND"; 
            return this;
        }
    }
}
