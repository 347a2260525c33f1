using LogicParser.Models;
using LogicParser.Models.Interfaces;
using LogicParser.Nodes;

// Now, this file is used for preparing gate input data

public static class GateInputPreparer
{
    //Prepares input labels and negation flags for a gate node
    public static void PrepareGateInputs(LogicNodeBase node, out string[] inputLabels, out bool[] isNegated)
    {
        int inputCount = node.Children.Count;
        inputLabels = new string[inputCount];
        isNegated = new bool[inputCount];

        for (int i = 0; i < inputCount; i++)
        {
            var child = node.Children[i];

            // A NOT input is drawn as its variable with a negation circle only if its child is an
            // operand; otherwise the label stays null.
            if (child is NotNode notOp)
            {
                // Child is a NOT -> direct variable input gets negated
                if (notOp.Children[0] is IOperandNode operand)
                {
                    inputLabels[i] = operand.VariableName;
                    isNegated[i] = true;
                }
            }
            else if (child is IOperandNode operand)
            {
                // Direct variable
                inputLabels[i] = operand.VariableName;
                isNegated[i] = false;
            }
            else
            {
                // fallback (wenn z.B. operatorNode)
                inputLabels[i] = "";
                isNegated[i] = false;
            }
        }
    }
}
