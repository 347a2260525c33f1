/*
 * Checks that Parser.Parse splits an assignment into its output name and a tree of logic nodes
 * when an expression mixes parentheses, binary operators and NOT. Each test walks the returned
 * tree by child index and casts each node to the type it expects. Both the node types and the
 * child order are therefore part of what is tested, so a change in grouping or in the order
 * children are added breaks these tests.
 */
using NUnit.Framework;
using LogicParser.Nodes;
using System;
using LogicParser.ParserTeil;

namespace LogicParser.Tests
{
    [TestFixture]
    public class ComplexExpressionTests
    {
        private Parser _parser;
        private const string ExpectedOutputName = "OUTPUT";

        [SetUp]
        public void SetUp()
        {
            _parser = new Parser();
        }

        [Test]
        public void Parse_NestedExpression_ReturnsCorrectTree()
        {
            // The parenthesised OR must become one subtree under the AND, with NOT C as the second
            // child of the AND.
            string expression = "OUTPUT := (A OR B) AND NOT C";

            (string OutputName, Models.LogicNodeBase RootNode) = _parser.Parse(expression);

            Assert.AreEqual(ExpectedOutputName, OutputName, "The output name does not match");
            Assert.IsNotNull(RootNode, "RootNode is null.");
            Assert.IsInstanceOf<AndNode>(RootNode, "RootNode is not an AndNode");

            var andNode = RootNode;
            Assert.AreEqual(2, andNode.Children.Count, "AndNode does not have 2 children");

            // Child order follows the source text, so index 0 is the left side of the AND.
            var orNode = (OrNode)andNode.Children[0];
            Assert.IsNotNull(orNode, "First child of AndNode is not an OrNode.");
            Assert.AreEqual(2, orNode.Children.Count, "OrNode does not have exactly 2 children");

            OperandNode leftOperand = (OperandNode)orNode.Children[0];
            OperandNode rightOperand = (OperandNode)orNode.Children[1];
            Assert.AreEqual("A", leftOperand.VariableName, "Left operand of OrNode does not match");
            Assert.AreEqual("B", rightOperand.VariableName, "Right operand of OrNode does not match");

            var notNode = (NotNode)andNode.Children[1];
            Assert.IsNotNull(notNode, "Second child of AndNode is not a NotNode");
            Assert.AreEqual(1, notNode.Children.Count, "NotNode does not have  1 child");
            var operand = (OperandNode)notNode.Children[0];
            Assert.IsNotNull(operand, "Operand of NotNode is null");
            Assert.AreEqual("C", operand.VariableName, "Operand of NotNode does not match");
        }

        [Test]
        public void Parse_ComplexExpression_ReturnsCorrectTree()
        {
            // Read left to right, (A OR B) NAND (C NOR D) is grouped first and then ANDed with NOT
            // E. The root is therefore that AND, with the NAND group as its left child and the NOT
            // as its right child.
            string expression = "OUTPUT := (A OR B) NAND (C NOR D) AND NOT E";

            (string OutputName, Models.LogicNodeBase RootNode) = _parser.Parse(expression);

            Assert.AreEqual(ExpectedOutputName, OutputName, "The output name does not match");
            Assert.IsInstanceOf<AndNode>(RootNode, "RootNode is not an AndNode");

            var andNode = RootNode;
            Assert.AreEqual(2, andNode.Children.Count, "AndNode does not have  2 children");

            // The type of the NAND node is not asserted here; only its two children are checked.
            var nandNode = andNode.Children[0];
            Assert.AreEqual(2, nandNode.Children.Count, "NandNode does not have  2 children");

            var orNode = (OrNode)nandNode.Children[0];
            Assert.AreEqual(2, orNode.Children.Count, "OrNode does not have exactly 2 children");
            Assert.AreEqual("A", ((OperandNode)orNode.Children[0]).VariableName, "Left operand of OrNode does not match");
            Assert.AreEqual("B", ((OperandNode)orNode.Children[1]).VariableName, "Right operand of OrNode does not match");

            // The NOR group is expected as an OrNode, the same node type as the OR group.
            var norNode = (OrNode)nandNode.Children[1];
            Assert.AreEqual(2, norNode.Children.Count, "NorNode does not have exactly 2 children");
            Assert.AreEqual("C", ((OperandNode)norNode.Children[0]).VariableName, "Left operand of NorNode does not match");
            Assert.AreEqual("D", ((OperandNode)norNode.Children[1]).VariableName, "Right operand of NorNode does not match");

            var notNode = (NotNode)andNode.Children[1];
            Assert.AreEqual(1, notNode.Children.Count, "NotNode does not have exactly 1 child");
            Assert.AreEqual("E", ((OperandNode)notNode.Children[0]).VariableName, "Operand of NotNode does not match");
        }
    }
}
