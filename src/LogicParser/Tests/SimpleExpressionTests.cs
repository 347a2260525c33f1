/*
 * Checks that Parser.Parse turns a single AND, OR, NAND or NOR expression into a root node with
 * two operand children in source order. Also checks that TreeBuilder.BuildTree returns a lone
 * operand unchanged. The NAND and NOR cases expect an AndNode and an OrNode, the same root types
 * as AND and OR. Beyond the type, only Children and VariableName are inspected.
 */
using NUnit.Framework;
using LogicParser.Nodes;
using System;
using LogicParser.ParserTeil;

namespace LogicParser.Tests
{
    [TestFixture]
    public class SimpleExpressionTests
    {
        private Parser _parser;
        private const string ExpectedOutputName = "OUTPUT";

        [SetUp]
        public void SetUp()
        {
            _parser = new Parser();
        }

        [Test]
        public void Parse_SimpleAndExpression_ReturnsCorrectTree()
        {
            string expression = "OUTPUT := A AND B";

            (string OutputName, Models.LogicNodeBase RootNode) = _parser.Parse(expression);

            Assert.AreEqual(ExpectedOutputName, OutputName, "The output name does not match");
            Assert.IsNotNull(RootNode, "RootNode is null.");
            // With a single operator the root itself must be the operator node, with no wrapper
            // above it.
            Assert.IsInstanceOf<AndNode>(RootNode, "RootNode is not an AndNode");

            var result = RootNode;
            Assert.AreEqual(2, result.Children.Count, "AndNode does not have 2 children");

            // Children[0] and Children[1] must be operand nodes in the order A then B, as they
            // appear in the text.
            OperandNode leftOperand = (OperandNode)result.Children[0];
            OperandNode rightOperand = (OperandNode)result.Children[1];
            Assert.AreEqual("A", leftOperand.VariableName, "Left operand name does not match");
            Assert.AreEqual("B", rightOperand.VariableName, "Right operand name does not match");
        }

        [Test]
        public void Parse_SimpleOrExpression_ReturnsCorrectTree()
        {
            string expression = "OUTPUT := A OR B";

            (string OutputName, Models.LogicNodeBase RootNode) = _parser.Parse(expression);

            Assert.AreEqual(ExpectedOutputName, OutputName, "The output name does not match");
            Assert.IsNotNull(RootNode, "RootNode is null");
            Assert.IsInstanceOf<OrNode>(RootNode, "RootNode is not an OrNode");

            var result = RootNode;
            Assert.AreEqual(2, result.Children.Count, "OrNode does not have 2 children");

            OperandNode leftOperand = (OperandNode)result.Children[0];
            OperandNode rightOperand = (OperandNode)result.Children[1];
            Assert.AreEqual("A", leftOperand.VariableName, "Left operand name does not match");
            Assert.AreEqual("B", rightOperand.VariableName, "Right operand name does not match");
        }

        [Test]
        public void Parse_NandExpression_ReturnsCorrectTree()
        {
            string expression = "OUTPUT := A NAND B";

            (string OutputName, Models.LogicNodeBase RootNode) = _parser.Parse(expression);

            Assert.AreEqual(ExpectedOutputName, OutputName, "The output name does not match");
            Assert.IsNotNull(RootNode, "RootNode is null");
            // NAND is expected to come back as an AndNode.
            Assert.IsInstanceOf<AndNode>(RootNode, "RootNode is not a AndNode");

            var result = RootNode;
            Assert.AreEqual(2, result.Children.Count, "NandNode does not have  2 children");

            OperandNode leftOperand = (OperandNode)result.Children[0];
            OperandNode rightOperand = (OperandNode)result.Children[1];
            Assert.AreEqual("A", leftOperand.VariableName, "Left operand name does not match");
            Assert.AreEqual("B", rightOperand.VariableName, "Right operand name does not match");
        }

        [Test]
        public void Parse_NorExpression_ReturnsCorrectTree()
        {
            string expression = "OUTPUT := A NOR B";

            (string OutputName, Models.LogicNodeBase RootNode) = _parser.Parse(expression);

            Assert.AreEqual(ExpectedOutputName, OutputName, "The output name does not match");
            Assert.IsNotNull(RootNode, "RootNode is null");
            // NOR is expected to come back as an OrNode.
            Assert.IsInstanceOf<OrNode>(RootNode, "RootNode is not a NorNode");

            var result = RootNode;
            Assert.AreEqual(2, result.Children.Count, "NorNode does not have exactly 2 children");

            OperandNode leftOperand = (OperandNode)result.Children[0];
            OperandNode rightOperand = (OperandNode)result.Children[1];
            Assert.AreEqual("A", leftOperand.VariableName, "Left operand name does not match");
            Assert.AreEqual("B", rightOperand.VariableName, "Right operand name does not match");
        }

        [Test]
        public void BuildTree_OneNodeWithoutOperators_ReturnsThatNode()
        {
            // The operand already carries id 1 and the counter starts at 2, as if one id had been
            // handed out.
            var lone = new OperandNode(1, "A");
            var idCounter = 2;

            // Collection expressions pass one operand and an empty operator list. idCounter is
            // passed by ref so the test can see whether building used up any ids.
            var root = Builders.TreeBuilder.BuildTree([lone], [], ref idCounter);

            // With no operators, the same instance comes back and the counter stays at 2, so no
            // new node was created.
            Assert.AreSame(lone, root);
            Assert.AreEqual(2, idCounter);
        }
    }
}
