using LogicParser.Helpers;
using LogicParser.Models;
using LogicParser.Models.Interfaces;

namespace LogicParser.Nodes
{
    /// <summary>
    /// Represents a logical "OR" operation, where the result is true if at least one of its operands is true.
    /// </summary>
    /// <remarks>The <see cref="OrNode"/> class is used to model logical reasoning tasks involving "OR"
    /// operations.  
    /// It inherits from <see cref="LogicNodeBase"/> and implements <see cref="IOperatorNode"/>.</remarks>
    public class OrNode : LogicNodeBase, IOperatorNode
    {
        /// <summary>
        /// Toggled only by Negate, between OR and NOR.
        /// </summary>
        public string OperationName { get; private set; } = ParserSymboles.OR;
        public OrNode(int id) : base(id)
        {

        }
       
        /// <summary>
        /// As in AndNode, negation renames the operator instead of adding a NotNode; calling it
        /// twice restores OR.
        /// </summary>
        public override LogicNodeBase Negate()
        {
            OperationName = OperationName == ParserSymboles.OR ? ParserSymboles.NOR : ParserSymboles.OR;
            return this; 
        }

    }
}
