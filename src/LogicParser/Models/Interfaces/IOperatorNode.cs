/*
 * Operator node contract that exposes only an operation name.
 */
namespace LogicParser.Models.Interfaces
{
    public interface IOperatorNode
    {
        string OperationName { get; }
    }
}
