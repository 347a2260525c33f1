/*
 * OR node. Negate flips its name between OR and NOR in place and returns the same object, so
 * negating it twice restores it.
 */
using LogicParser.Models;
using LogicParser.Models.Interfaces;

namespace LogicParser.Nodes
{
    public class OrNode : LogicNodeBase, IOperatorNode
    {
        public string OperationName { get; private set; } = "OR";

        public OrNode(int id) : base(id) { }

        public override LogicNodeBase Negate()
        {
            OperationName = OperationName == "OR" ? "NOR" : "OR"; 
            return this;
        }
    }
}
