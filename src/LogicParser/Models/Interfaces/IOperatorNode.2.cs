/*
 * Exposes the name of an operation held by an operator node.
 */
namespace LogicParser.Models.Interfaces
{
    public interface IOperatorNode
    {
        string OperationName { get; }
    }
}
