/*
 * Operand node contract that exposes only a variable name.
 */
namespace LogicParser.Models.Interfaces
{
    public interface IOperandNode
    {
        string VariableName { get; }
    }
}
