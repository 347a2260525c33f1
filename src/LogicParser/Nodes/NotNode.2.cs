/*
 * NOT operator node; its Negate cancels a double negation instead of wrapping the node again.
 */
using LogicParser.Helpers;
using LogicParser.Models;
using LogicParser.Models.Interfaces;
using System;

namespace LogicParser.Nodes
{
    /// <summary>
    /// Represents a NOT operation.
    /// </summary>
    public class NotNode : LogicNodeBase, IOperatorNode
    {
        public string OperationName { get; private set; } = ParserSymboles.NOT;

        public NotNode(int id) : base(id)
        {
        }

        public override LogicNodeBase Negate()
        {

            // Negating NOT(X) returns X itself, dropping the NOT node; any other child count
            // throws.
            if (Children.Count == 1)
            {
                return Children[0];
            }
            else
                throw new InvalidOperationException("NotNode have one child");

        }
    }
}
