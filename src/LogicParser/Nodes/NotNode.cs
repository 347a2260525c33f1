/*
 * NOT node. Negate cancels the negation by returning the single child itself, and throws when the
 * node holds any other number of children.
 */
using System;
using LogicParser.Models;
using LogicParser.Models.Interfaces;


namespace LogicParser.Nodes
{
    public class NotNode : LogicNodeBase, IOperatorNode
    {
        public string OperationName { get; private set; } = "NOT";

        public NotNode(int id) : base(id) { }

        public override LogicNodeBase Negate()
        {
            if (Children.Count == 1)
            {
                return Children[0];
            }
            else
            {
                throw new InvalidOperationException("NotNode have one child");
            }
        }
    }
}
