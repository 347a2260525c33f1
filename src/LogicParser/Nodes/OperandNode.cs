/*
 * Leaf node for a named variable. It refuses children, and Negate wraps it in a new NotNode.
 */
using System;
using LogicParser.Models;
using LogicParser.Models.Interfaces;

namespace LogicParser.Nodes
{
    public class OperandNode : LogicNodeBase, IOperandNode
    {
        public string VariableName { get; }

        public OperandNode(int id, string variableName) : base(id)
        {
            VariableName = variableName;
        }

        public override void AddChild(LogicNodeBase child)
        {
            throw new InvalidOperationException("Operand nodes cannot have children.");
        }

        public override LogicNodeBase Negate()
        {
            // The NotNode takes this node's current id, and this node's id is then raised by one,
            // so the parser must skip that id.
            var result = new NotNode(Id++);
            result.AddChild(this);
            return result;
        }
    }
}
