/*
 * AND operator node whose Negate flips the label between AND and NAND in place and returns the
 * same instance, so negating twice restores AND.
 */
using LogicParser.Helpers;
using LogicParser.Models;
using LogicParser.Models.Interfaces;

namespace LogicParser.Nodes
{
    public class AndNode : LogicNodeBase, IOperatorNode
    {
        public string OperationName { get; private set; } = ParserSymboles.AND;

        public AndNode(int id) : base(id)
        {
        }
       
        public override LogicNodeBase Negate()
        {
            OperationName = OperationName == ParserSymboles.AND ? ParserSymboles.NAND : ParserSymboles.AND;
            return this;
        }

    }
}
