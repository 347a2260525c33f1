/*
 * Maps an operator word to a new tree node with the given id: AND, OR and NOT get plain nodes,
 * NAND and NOR are AND or OR nodes negated in place, and any other word throws.
 */
using System;
using LogicParser.Models;
using LogicParser.Nodes;

namespace LogicParser.Factory
{
    public static class OperatorNodeFactory
    {
        public static LogicNodeBase CreateOperatorNode(int id, string operation)
        {
            return operation switch
            {
                "AND" => new AndNode(id),
                "OR" => new OrNode(id),
                "NOT" => new NotNode(id),
                "NAND" => new AndNode(id).Negate(),
                "NOR" => new OrNode(id).Negate(),
                _ => throw new ArgumentException("Unknown operator: " + operation)
            };
        }
    }
}
