/*
 * Checks end to end that the boolean expression builder and the parser agree: a list of DataModel
 * rows is turned into one text line of the form "OUTPUT => ...", and that same string is fed to
 * the parser, whose returned output name and node tree are then inspected child by child. The
 * builder writes into a caller-supplied StringBuilder rather than returning text, so each test
 * creates a fresh buffer and reads it back before parsing. Builder and parser are recreated before
 * every test, so no state carries over from one test to the next.
 */
using LogicParser.Models;
using LogicParser.Models.Interfaces;
using LogicParser.Nodes;
using LogicParser.ParserTeil;
using NUnit.Framework;
using Parser_Zeichner.Models;
using Parser_Zeichner.Services;
using System.Collections.Generic;
using System.Text;

namespace CombinedLogicBuilderParser.Tests
{
    [TestFixture]
    public class BooleanExpressionBuilderAndParserTests
    {
        private BooleanExpressionBuilder _builder;
        private Parser _parser;

        [SetUp]
        public void Setup()
        {
            _builder = new BooleanExpressionBuilder();
            _parser = new Parser();
        }

        /// <summary>
        /// Tests the integration of the BooleanExpressionBuilder and Parser for a simple mode expression.
        /// Verifies the full pipeline: data -> string expression -> parsed tree.
        /// </summary>
        [Test]
        public void Test_BuildAndParseExpression_SingleOperatingMode()
        {
            // Arrange
            var dataList = new List<DataModel>
            {
                new DataModel { OutputName = "OUTPUT", LogicLink = "A", OperatingMode = "ModeA", Priority = "1" },
                new DataModel { OutputName = "OUTPUT", LogicLink = "B", OperatingMode = "ModeA", Priority = "1" }
            };
            var expressionBuffer = new StringBuilder();

            // Act - Step 1: Build the string expression
            _builder.BuildBooleanExpressions(dataList, true, expressionBuffer, false, true);
            // Line breaks and surrounding whitespace are stripped so the expected string can be
            // written on one line; the cleaned string, not the raw buffer, is what the parser
            // receives in step 2.
            string builtExpression = expressionBuffer.ToString().Replace("\n", "").Replace("\r", "").Trim();

            // Assert - Step 1
            string expectedExpression = "OUTPUT => (A) AND (B) AND (ModeA)";
            Assert.AreEqual(expectedExpression, builtExpression, $"Expected built expression: {expectedExpression}, but was: {builtExpression}");

            // Act - Step 2: Parse the built expression
            var (outputName, parsedNode) = _parser.Parse(builtExpression);

            // Assert - Step 2
            Assert.AreEqual("OUTPUT", outputName);
            Assert.IsInstanceOf<AndNode>(parsedNode);

            // The cast to LogicNodeBase exposes Children; if the node were not a LogicNodeBase the
            // cast would throw instead of failing an assertion.
            var andNode = (LogicNodeBase)parsedNode;
            // Three children, not nested pairs: the two links and the mode joined by AND are
            // expected as one flat AND node, kept in the order they appear in the text.
            Assert.AreEqual(3, andNode.Children.Count);

            // Verify children nodes
            Assert.AreEqual("A", ((OperandNode)andNode.Children[0]).VariableName);
            Assert.AreEqual("B", ((OperandNode)andNode.Children[1]).VariableName);
            Assert.AreEqual("ModeA", ((OperandNode)andNode.Children[2]).VariableName);
        }

        /// <summary>
        /// Tests integration for a complex expression with multiple modes and grouped output conditions.
        /// Ensures the builder and parser can handle nested and grouped structures correctly.
        /// </summary>
        [Test]
        public void Test_BuildAndParseExpression_ComplexExpression()
        {
            // Arrange
            var dataList = new List<DataModel>
            {
                new DataModel { OutputName = "OUTPUT", LogicLink = "A", OperatingMode = "B0:Mode1", Priority = "1" },
                new DataModel { OutputName = "OUTPUT", LogicLink = "B", OperatingMode = "Mode2", Priority = "2" },
                new DataModel { OutputName = "OUTPUT", LogicLink = "C", OperatingMode = "Mode3", Priority = "2" },
                new DataModel { OutputName = "OUTPUT", LogicLink = "D", OperatingMode = "Mode4", Priority = "3" }
            };
            var expressionBuffer = new StringBuilder();

            // Act - Step 1: Build the string expression
            _builder.BuildBooleanExpressions(dataList, true, expressionBuffer, true, false);
            string builtExpression = expressionBuffer.ToString().Replace("\n", "").Replace("\r", "").Trim();

            // Assert - Step 1
            string expectedExpression = "OUTPUT => (A) AND (B0:Mode1) AND (((B) AND (Mode2)) OR ((C) AND (Mode3)) OR ((D) AND (Mode4)))";
            // In the expected text the priority 1 rows contribute their link and their mode as
            // separate top-level AND terms, while the rows with priority 2 and 3 each become a
            // (link AND mode) pair, and those pairs are joined by OR inside one bracketed term.
            Assert.AreEqual(expectedExpression, builtExpression, $"Expected built expression: {expectedExpression}, but was: {builtExpression}");

            // Act - Step 2: Parse the built expression
            var (outputName, parsedNode) = _parser.Parse(builtExpression);

            // Assert - Step 2
            Assert.AreEqual("OUTPUT", outputName);
            Assert.IsInstanceOf<AndNode>(parsedNode);

            var andNode = (LogicNodeBase)parsedNode;
            Assert.AreEqual(3, andNode.Children.Count);

            // Verify children nodes
            Assert.AreEqual("A", ((OperandNode)andNode.Children[0]).VariableName);
            // The colon in "B0:Mode1" stays part of one operand name instead of splitting it into
            // two tokens.
            Assert.AreEqual("B0:Mode1", ((OperandNode)andNode.Children[1]).VariableName);
            Assert.AreEqual("OR", ((OrNode)andNode.Children[2]).OperationName);
            var orNode = (OrNode)andNode.Children[2];
            // Three OR alternatives, one for each row with a priority above 1, in the order the
            // rows were listed.
            Assert.AreEqual(3, orNode.Children.Count);

            // Verify grouped mode expressions
            Assert.AreEqual("AND", ((IOperatorNode)orNode.Children[0]).OperationName);
            Assert.AreEqual("AND", ((IOperatorNode)orNode.Children[1]).OperationName);
            Assert.AreEqual("AND", ((IOperatorNode)orNode.Children[2]).OperationName);

            var andNode1 = (AndNode)orNode.Children[0];
            Assert.AreEqual("B", ((OperandNode)andNode1.Children[0]).VariableName);
            Assert.AreEqual("Mode2", ((OperandNode)andNode1.Children[1]).VariableName);

            var andNode2 = (AndNode)orNode.Children[1];
            Assert.AreEqual("C", ((OperandNode)andNode2.Children[0]).VariableName);
            Assert.AreEqual("Mode3", ((OperandNode)andNode2.Children[1]).VariableName);

            var andNode3 = (AndNode)orNode.Children[2];
            Assert.AreEqual("D", ((OperandNode)andNode3.Children[0]).VariableName);
            Assert.AreEqual("Mode4", ((OperandNode)andNode3.Children[1]).VariableName);
        }
    }
}
