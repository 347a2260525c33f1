/*
 * Builds one operator subtree from operands and the operators between them, using one shared node
 * when all operators match and a left-nested chain otherwise.
 */
using System;
using System.Collections.Generic;
using LogicParser.Factory;
using LogicParser.Models;

namespace LogicParser.Builders
{
    public static class TreeBuilder
    {
        public static LogicNodeBase BuildTree(List<LogicNodeBase> nodes, List<string> operators, ref int idCounter)
        {
            if (nodes.Count == 0)
                throw new Exception("Cannot create a tree without nodes.");

            var lastNode = nodes[0];

            // A OR B OR C becomes one OR node with three children.
            if (operators.Count > 0 && operators.TrueForAll(op => op == operators[0]))
            {
                var newNode = OperatorNodeFactory.CreateOperatorNode(idCounter++, operators[0]);
                foreach (var node in nodes)
                    newNode.AddChild(node);

                return newNode;
            }

            // For OR, NOR over A, B, C this gives NOR(OR(A, B), C); nodes must hold one more entry
            // than operators.
            for (int i = 0; i < operators.Count; i++)
            {
                var newNode = OperatorNodeFactory.CreateOperatorNode(idCounter++, operators[i]);
                newNode.AddChild(lastNode);
                newNode.AddChild(nodes[i + 1]);
                lastNode = newNode;
            }

            return lastNode;
        }
    }
}
