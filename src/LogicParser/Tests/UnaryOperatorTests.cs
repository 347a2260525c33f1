/*
 * Checks how Parser.Parse handles NOT. A single NOT wraps its operand, chains of NOT are expected
 * to cancel in pairs, and the nodes of a mixed expression must get distinct ids.
 */
using NUnit.Framework;
using LogicParser.Nodes;
using System;
using LogicParser.ParserTeil;

namespace LogicParser.Tests
{
    [TestFixture]
    public class UnaryOperatorTests
    {
        private Parser _parser;
        private const string ExpectedOutputName = "OUTPUT";

        [SetUp]
        public void SetUp()
        {
            _parser = new Parser();
        }

        [Test]
        public void Parse_SimpleNotExpression_ReturnsCorrectTree()
        {
            string expression = "OUTPUT := NOT A";

            (string OutputName, Models.LogicNodeBase RootNode) = _parser.Parse(expression);

            Assert.AreEqual(ExpectedOutputName, OutputName);
            Assert.IsNotNull(RootNode);
            // A single NOT stays a NotNode with exactly one child, unlike an even chain.
            Assert.IsInstanceOf<NotNode>(RootNode);

            NotNode notNode = (NotNode)RootNode;
            Assert.AreEqual(1, notNode.Children.Count);

            var operand = (OperandNode)notNode.Children[0];
            Assert.IsNotNull(operand);
            Assert.AreEqual("A", operand.VariableName);
        }

        /// <summary>
        /// An even number of NOTs is expected to reduce to the bare operand, and an odd number to
        /// exactly one NotNode over it. Two and four NOTs give OperandNode A; three give NOT A.
        /// </summary>
        [TestCase("OUTPUT := NOT NOT A", false, TestName = "Double NOT returns OperandNode")]
        [TestCase("OUTPUT := NOT NOT NOT A", true, TestName = "Triple NOT returns NotNode")]
        [TestCase("OUTPUT := NOT NOT NOT NOT A", false, TestName = "Quadruple NOT returns OperandNode")]
        public void Parse_NotOperators_Counts_ReturnsExpectedTree(string expression, bool isNot)
        {
            (string OutputName, Models.LogicNodeBase RootNode) = _parser.Parse(expression);

            Assert.AreEqual(ExpectedOutputName, OutputName);
            Assert.IsNotNull(RootNode);

            if (isNot)
            {
                Assert.IsInstanceOf<NotNode>(RootNode, "Expected a NotNode for expression: " + expression);
                var notNode = (NotNode)RootNode;
                Assert.AreEqual(1, notNode.Children.Count, "NotNode should have exactly one child node.");
                Assert.IsInstanceOf<OperandNode>(notNode.Children[0], "Child of NotNode should be an OperandNode.");
                var operandNode = (OperandNode)notNode.Children[0];
                Assert.AreEqual("A", operandNode.VariableName, "Operand name should be 'A'.");
            }
            else
            {
                Assert.IsInstanceOf<OperandNode>(RootNode, "Expected an OperandNode for expression: " + expression);
                var operand = (OperandNode)RootNode;
                Assert.AreEqual("A", operand.VariableName, "Operand name should be 'A'.");
            }
        }

        [Test]
        public void Parse_NegatedOperandFollowedByOperand_GivesEveryNodeItsOwnId()
        {
            // The test reads the root, its first child, that child's own child and the root's
            // second child. This matches the shape AND over NOT A and B.
            var (_, root) = _parser.Parse("OUTPUT := NOT A AND B");

            var ids = new[] { root.Id, root.Children[0].Id, root.Children[0].Children[0].Id, root.Children[1].Id };
            // There are four nodes, so there must be four distinct ids; any repeated id would make
            // Distinct return fewer than four.
            Assert.AreEqual(4, ids.Distinct().Count(), "Ids: " + string.Join(", ", ids));
        }
    }
}
