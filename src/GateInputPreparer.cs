/*
 * Builds one label and one negation flag per child, in order, for drawing a gate. An operand gives
 * its name; a NOT over an operand gives that name with the flag set; any other child gives an
 * empty label. A NOT whose first child is not an operand keeps the array defaults: a null label
 * and false.
 */
using LogicParser.Models;
using LogicParser.Models.Interfaces;
using LogicParser.Nodes;

public static class GateInputPreparer
{
    public static void PrepareGateInputs(LogicNodeBase node, out string[] inputLabels, out bool[] isNegated)
    {
        int childCount = node.Children.Count;
        inputLabels = new string[childCount];
        isNegated = new bool[childCount];

        for (int i = 0; i < childCount; i++)
        {
            var child = node.Children[i];

            if (child is NotNode notNode)
            {
                if (notNode.Children[0] is IOperandNode notOperand)
                {
                    inputLabels[i] = notOperand.VariableName;
                    isNegated[i] = true;
                }
                continue;
            }

            if (child is IOperandNode operand)
            {
                inputLabels[i] = operand.VariableName;
                isNegated[i] = false;
            }
            else
            {
                inputLabels[i] = "";
                isNegated[i] = false;
            }
        }
    }
}
