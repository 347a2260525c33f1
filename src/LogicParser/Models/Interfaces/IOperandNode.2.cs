/*
 * Exposes the variable name that an operand node carries.
 */
namespace LogicParser.Models.Interfaces
{
    public interface IOperandNode
    {
        string VariableName { get; }
    }
}
