using System.Text;
using LogicParser.Models.Interfaces;
using LogicParser.Nodes;
using LogicParser.ParserTeil;
using NUnit.Framework;
using Parser_Zeichner.Models;
using Parser_Zeichner.Services;

namespace CombinedLogicBuilderParser.Tests
{
    /// <summary>
    /// End-to-end checks that the text produced by the builder parses back into a tree whose shape
    /// mirrors the parentheses and operators of that text.
    /// </summary>
    [TestFixture]
    public class BooleanExpressionBuilderAndParserTests
    {
        private BooleanExpressionBuilder _builder = null!;
        private Parser _parser = null!;

        /// <summary>
        /// NUnit runs this before every test, so each test gets its own builder and parser and no
        /// state carries over between tests.
        /// </summary>
        [SetUp]
        public void Setup()
        {
            _builder = new BooleanExpressionBuilder();
            _parser = new Parser();
        }

        // Test basic end-to-end scenario with single operating mode
        [Test]
        public void Test_BuildAndParseExpression_SingleOperatingMode()
        {
            // Arrange: Build data representing a single operating mode with two inputs.
            // Here we use priority "1" (which implies AND conjunction), and set the operating mode.
            var extractedData = new List<DataModel>
            {
                new DataModel { OutputName = "OUTPUT", LogicLink = "A", OperatingMode = "ModeA", Priority = "1" },
                new DataModel { OutputName = "OUTPUT", LogicLink = "B", OperatingMode = "ModeA", Priority = "1" }
            };

            // Build the expression WITH the operating mode name.
            var expressionBuilder = new StringBuilder();
            _builder.BuildBooleanExpressions(
                extractedData,
                true,        // operating mode name is appended in the expression string
                expressionBuilder,
                false,       // useOperatingModePriority
                true         // usePriorityNumber
            );
            // Line breaks are stripped and the ends trimmed so the builder's multi-line output can
            // be compared with a one-line literal; the parser then receives the same flattened
            // text.
            var finalExpression = expressionBuilder.ToString().Replace("\n", "").Replace("\r", "").Trim();
            var expectedExpression = "OUTPUT := (A) AND (B) AND (ModeA)";
            Assert.AreEqual(expectedExpression, finalExpression, $"Expected built expression: {expectedExpression}, but was: {finalExpression}");

            // Act: Parse the expression.
            var parsed = _parser.Parse(finalExpression);

            // Item1 of the parse result is the output name left of ":=", and Item2 is the root of
            // the tree for the right-hand side.
            Assert.AreEqual("OUTPUT", parsed.Item1);
            Assert.IsInstanceOf<AndNode>(parsed.Item2);
            var andNode = parsed.Item2;
            // A chain of three ANDs parses into one AND node with three children, not nested
            // binary nodes; the parentheses around single names add no nodes, so the children are
            // operands directly.
            Assert.AreEqual(3, andNode.Children.Count);

            var childA = (OperandNode)andNode.Children[0];
            var childB = (OperandNode)andNode.Children[1];
            var childMode = (OperandNode)andNode.Children[2];

            Assert.AreEqual("A", childA.VariableName);
            Assert.AreEqual("B", childB.VariableName);
            Assert.AreEqual("ModeA", childMode.VariableName);
        }

        // Test a more complex expression with multiple operating modes and different priorities
        [Test]
        public void Test_BuildAndParseExpression_ComplexExpression()
        {
            // Arrange: Build data with multiple operating modes and varied priorities.
            var extractedData = new List<DataModel>
            {
                new DataModel { OutputName = "OUTPUT", LogicLink = "A", OperatingMode = "B0:Mode1", Priority = "1" },
                new DataModel { OutputName = "OUTPUT", LogicLink = "B", OperatingMode = "Mode2", Priority = "2" },
                new DataModel { OutputName = "OUTPUT", LogicLink = "C", OperatingMode = "Mode3", Priority = "2" },
                new DataModel { OutputName = "OUTPUT", LogicLink = "D", OperatingMode = "Mode4", Priority = "3" }
            };

            // Build the expression using operating mode priority.
            var expressionBuilder = new StringBuilder();
            _builder.BuildBooleanExpressions(
                extractedData,
                true,
                expressionBuilder,
                true,   // useOperatingModePriority: true => multi-operating mode structure
                false   // usePriorityNumber
            );
            var finalExpression = expressionBuilder.ToString().Replace("\n", "").Replace("\r", "").Trim();
            // With useOperatingModePriority the "B0:" row becomes a common condition joined by
            // AND, and every other row becomes its own "(input) AND (mode)" group inside one OR,
            // whether its priority is 2 or 3.
            var expectedExpression = "OUTPUT := (A) AND (B0:Mode1) AND (((B) AND (Mode2)) OR ((C) AND (Mode3)) OR ((D) AND (Mode4)))";
            Assert.AreEqual(expectedExpression, finalExpression, $"Expected built expression: {expectedExpression}, but was: {finalExpression}");

            // Act: Parse the expression.
            var parsed = _parser.Parse(finalExpression);
            Assert.AreEqual("OUTPUT", parsed.Item1);
            Assert.IsInstanceOf<AndNode>(parsed.Item2);
            var rootAnd = parsed.Item2;
            Assert.AreEqual(3, rootAnd.Children.Count);

            // Verify first child: common condition.
            var commonA = (OperandNode)rootAnd.Children[0];
            Assert.AreEqual("A", commonA.VariableName);

            // Verify second child: operating mode marker.
            var commonMarker = (OperandNode)rootAnd.Children[1];
            Assert.AreEqual("B0:Mode1", commonMarker.VariableName);

            // Verify third child: concatenated operating-mode expressions.
            Assert.AreEqual("OR", ((OrNode)rootAnd.Children[2]).OperationName);
            var concatenatedExpressions = (OrNode)rootAnd.Children[2];
            // One OR node holds all three groups, in the row order of the input list.
            Assert.AreEqual(3, concatenatedExpressions.Children.Count);

            // Each concatenated child should be an AND node.
            Assert.AreEqual("AND", ((IOperatorNode)concatenatedExpressions.Children[0]).OperationName);
            Assert.AreEqual("AND", ((IOperatorNode)concatenatedExpressions.Children[1]).OperationName);
            Assert.AreEqual("AND", ((IOperatorNode)concatenatedExpressions.Children[2]).OperationName);

            // Check first operating mode group: (B and Mode2)
            var group1 = (AndNode)concatenatedExpressions.Children[0];
            Assert.AreEqual("B", ((OperandNode)group1.Children[0]).VariableName);
            Assert.AreEqual("Mode2", ((OperandNode)group1.Children[1]).VariableName);

            // Check second operating mode group: (C and Mode3)
            var group2 = (AndNode)concatenatedExpressions.Children[1];
            Assert.AreEqual("C", ((OperandNode)group2.Children[0]).VariableName);
            Assert.AreEqual("Mode3", ((OperandNode)group2.Children[1]).VariableName);

            // Check third operating mode group: (D and Mode4)
            var group3 = (AndNode)concatenatedExpressions.Children[2];
            Assert.AreEqual("D", ((OperandNode)group3.Children[0]).VariableName);
            Assert.AreEqual("Mode4", ((OperandNode)group3.Children[1]).VariableName);
        }
    }
}
