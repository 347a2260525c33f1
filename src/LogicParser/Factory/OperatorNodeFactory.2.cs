using LogicParser.Models;
using LogicParser.Helpers;
using LogicParser.Nodes;
using System;

namespace LogicParser.Factory
{
    public static class OperatorNodeFactory
    {

        /// <summary>
        /// Creates a specific operator node based on the operation
        /// </summary>
        /// <param name="id">The id of the new node.</param>
        /// <param name="operation">A string specifying the type of operator node to create. Valid values are "AND", "OR", "NOT", "NAND" and "NOR".</param>
        /// <returns>An instance of a LogicNodeBase-derived node corresponding to the specified operation.</returns>
        /// <exception cref="ArgumentException">Thrown if the operator is unknown.</exception>

        public static LogicNodeBase CreateOperatorNode(int id, string operation)
        {

            // NAND and NOR are built as negated AND/OR nodes. NOT gives an empty NotNode whose
            // child the caller must add.
            LogicNodeBase logicNodeBase = operation switch
            {
                ParserSymboles.AND => new AndNode(id),
                ParserSymboles.OR => new OrNode(id),
                ParserSymboles.NOT => new NotNode(id),
                ParserSymboles.NAND => new AndNode(id).Negate(),
                ParserSymboles.NOR => new OrNode(id).Negate(),
                _ => throw new ArgumentException("Unknown operator: " + operation),
            };
            return logicNodeBase;
        }

    }
}
