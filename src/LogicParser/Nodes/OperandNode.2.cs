using LogicParser.Models;
using LogicParser.Models.Interfaces;
using System;

namespace LogicParser.Nodes
{
    /// <summary>
    /// Leaf node holding a signal name; it never has children.
    /// </summary>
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
            // Id++ gives the new NotNode the operand's current id and moves the operand's own id
            // up by one. It does not touch the parser's idCounter; the parser skips that id.
            var sideNode = new NotNode(Id++);
            sideNode.AddChild(this);
            return sideNode;
        }
    }
}
