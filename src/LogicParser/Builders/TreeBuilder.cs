using LogicParser.Factory;
using LogicParser.Models;
using System;

namespace LogicParser.Builders;

public static class TreeBuilder
{
    /// <summary>
    /// Expects one more node than operators. When every operator is the same, the result is one
    /// flat node: "A OR B OR C" gives a single OR with three children.
    /// </summary>
    public static LogicNodeBase BuildTree(List<LogicNodeBase> nodes, List<string> operators, ref int idCounter)
    {
        if (nodes.Count == 0)
            throw new Exception("Cannot create a tree without nodes.");

        var root = nodes[0];

        // If all operators are the same, combine them in one node
        if (operators.Count > 0 && operators.TrueForAll(o => o == operators[0]))
        {
            var operatorNode = OperatorNodeFactory.CreateOperatorNode(idCounter++, operators[0]);
            foreach (var node in nodes)
                operatorNode.AddChild(node);
            return operatorNode;
        }
        else
        {
            // Start with the first node and combine it with the ones following it
            for (var i = 0; i < operators.Count; i++)
            {
                // Mixed operators chain to the left: "A AND B NAND C" gives NAND(AND(A, B), C),
                // with one new id per operator.
                var operatorNode = OperatorNodeFactory.CreateOperatorNode(idCounter++, operators[i]);
                // Add the previously calculated `root` node as the left operand
                operatorNode.AddChild(root);
                // Add the next node as the right operand
                operatorNode.AddChild(nodes[i + 1]);
                // Update `root` for the next iteration
                root = operatorNode;
            }
        }
        return root;
    }
}
