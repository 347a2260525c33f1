/*
 * Represents a fixed TRUE or FALSE leaf as an operand node, so simplified trees can hold
 * constants. It rejects inputs, and negating it yields a new node with the same id and the
 * opposite value.
 */
using LogicParser.Models;
using LogicParser.Models.Interfaces;
using System;

namespace Code_Visualisierer.Helpers
{
    /// <summary>Temporary immutable Boolean constant introduced while simplifying.</summary>
    public sealed class BooleanConstantNode(int id, bool value) : LogicNodeBase(id), IOperandNode
    {
        public bool Value { get; } = value;
        public string VariableName => Value ? "TRUE" : "FALSE";
        public override void AddChild(LogicNodeBase child) =>
            throw new InvalidOperationException("A constant has no inputs.");
        public override LogicNodeBase Negate() => new BooleanConstantNode(Id, !Value);
    }
}
