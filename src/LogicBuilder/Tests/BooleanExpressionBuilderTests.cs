/*
 * Tests BooleanExpressionBuilder.BuildBooleanExpressions by passing lists of DataModel rows into
 * it and comparing the text it appends to a StringBuilder with an exact expected expression. The
 * second argument decides whether operating-mode operands may be left out. The last two arguments
 * pick between grouping by priority number and grouping by operating mode, and exactly one of them
 * must be true. Rows with priority 1 are expected to become common AND terms. Rows with priority 2
 * (or, in operating-mode grouping, non-"B0:" rows) become OR-ed "(input) AND (mode)" pairs.
 * Invalid priorities or flag combinations must raise InvalidOperationException with the messages
 * asserted here.
 */
using LogicParser.Nodes;
using LogicParser.ParserTeil;
using NUnit.Framework;
using System.Text;

namespace LogicBuilder.Tests
{
    using Parser_Zeichner.Services;
    using Parser_Zeichner.Models;
    [TestFixture]
    public class BooleanExpressionBuilderTests
    {
        /// <summary>
        /// Recreated in Setup before every test, so no builder state can leak from one test into
        /// the next.
        /// </summary>
        private BooleanExpressionBuilder _builder;

        [SetUp]
        public void Setup()
        {
            _builder = new BooleanExpressionBuilder();
        }

        // Test that includes the operating mode name in the final expression
        [Test]
        public void Test_SingleOperatingMode_IncludesOperatingModeName()
        {
            var extractedData = new List<DataModel>
            {
                new() { OutputName = "Output1", LogicLink = "Input1", OperatingMode = "ModeA", Priority = "1" },
                new() { OutputName = "Output1", LogicLink = "Input2", OperatingMode = "ModeA", Priority = "1" }
            };

            var expressionBuilder = new StringBuilder();

            // Both rows share ModeA with priority 1 and the second argument is true, so the mode
            // operand is expected once at the end, after all inputs, rather than after each input.
            _builder.BuildBooleanExpressions(extractedData, true, expressionBuilder, false, true);

            var expectedExpression = "Output1 := (Input1) AND (Input2) AND (ModeA)";
            // Removing CR and LF and trimming makes the comparison independent of the line breaks
            // the builder writes; the same normalisation is repeated in every test below.
            var finalExpression = expressionBuilder.ToString().Replace("\n","").Replace("\r","").Trim();

            Assert.AreEqual(expectedExpression, 
                finalExpression, $"Expected expression: {expectedExpression}, but was: {finalExpression}");
        }

        // Test that excludes the operating mode name in the final expression
        [Test]
        public void Test_SingleOperatingMode_ExcludeOperatingModeName()
        {
            var extractedData = new List<DataModel>
            {
                new() { OutputName = "Output1", LogicLink = "Input1", OperatingMode = "B0:ModeA", Priority = "1" },
                new() { OutputName = "Output1", LogicLink = "Input2", OperatingMode = "B0:ModeA", Priority = "1" }
            };

            var expressionBuilder = new StringBuilder();

            // With the second argument false, the shared "B0:ModeA" operand is expected to vanish
            // entirely, leaving only the AND of the two inputs.
            _builder.BuildBooleanExpressions(extractedData, false, expressionBuilder, false, true);

            var expectedExpression = "Output1 := (Input1) AND (Input2)";
            var finalExpression = expressionBuilder.ToString().Replace("\n","").Replace("\r","").Trim();

            Assert.AreEqual(expectedExpression,
                finalExpression, $"Expected expression: {expectedExpression}, but was: {finalExpression}");
        }

        // Test empty input list
        [Test]
        public void Test_EmptyInputList()
        {
            var extractedData = new List<DataModel>();
            var expressionBuilder = new StringBuilder();

            // An empty list with operating-mode grouping must neither throw nor append anything,
            // not even a bare "Output :=" header.
            Assert.DoesNotThrow(() => _builder.BuildBooleanExpressions(extractedData, false, expressionBuilder, true, false));
            Assert.IsEmpty(expressionBuilder.ToString(), 
                           "ExpressionBuilder sollte leer bleiben, wenn keine Daten bereitgestellt werden.");
        }

        // Test invalid priority
        [Test]
        public void Test_InvalidPriority_ThrowsException()
        {
            var extractedData = new List<DataModel>
            {
                new() { OutputName = "Output1", LogicLink = "Input1", OperatingMode = "ModeA", Priority = "1" },
                new() { OutputName = "Output1", LogicLink = "Input2", OperatingMode = "ModeB", Priority = "2" },
                new() { OutputName = "Output1", LogicLink = "Input3", OperatingMode = "ModeC", Priority = "3" }
            };

            var expressionBuilder = new StringBuilder();

            // Under priority-number grouping only 1 and 2 are accepted; the third row's "3" must
            // throw, and the message points the caller to operating-mode grouping instead.
            var exception = Assert.Throws<InvalidOperationException>(() =>
                _builder.BuildBooleanExpressions(extractedData, false, expressionBuilder, false, true));

            Assert.That(exception!.Message, Does.Contain("Priority 3 is not supported. Please use OperatingModePriority or change priority to 1 or 2."));
        }

        // Test invalid priority handling
        [Test]
        public void Test_InvalidPriorityValueInDataModel_ThrowsException()
        {
            // Daten mit gemischten Prioritäten, ungültiger Priorität ("invalid") und korrekter Priorität ("1")
            var extractedData = new List<DataModel>
            {
                new() { OutputName = "Output1", LogicLink = "InputB", OperatingMode = "ModeA", Priority = "invalid" },
                new() { OutputName = "Output1", LogicLink = "InputB", OperatingMode = "ModeB", Priority = "1" }
            };

            var expressionBuilder = new StringBuilder();

            // A non-numeric priority is rejected with its text quoted in the message; the valid
            // second row does not prevent the throw.
            var exception = Assert.Throws<InvalidOperationException>(() =>
                _builder.BuildBooleanExpressions(extractedData, false, expressionBuilder, false, true));
            Assert.That(exception!.Message, Does.Contain("Invalid priority 'invalid' in data model."));
        }

        // Test multiple outputs
        [Test]
        public void Test_MultipleOutputs()
        {
            var extractedData = new List<DataModel>
            {
                new() { OutputName = "Output1", LogicLink = "Input1", OperatingMode = "ModeA", Priority = "1" },
                new() { OutputName = "Output2", LogicLink = "Input2", OperatingMode = "ModeB", Priority = "2" }
            };

            var expressionBuilder = new StringBuilder();

            // Rows with different OutputName values produce separate assignments. After line
            // breaks are stripped nothing lies between them, so "(ModeA)" runs straight into
            // "Output2". Each output here has a single row, and its mode operand is still expected
            // even though the second argument is false.
            _builder.BuildBooleanExpressions(extractedData, false, expressionBuilder, false, true);

            var expectedExpression = "Output1 := (Input1) AND (ModeA)Output2 := (Input2) AND (ModeB)";
            var finalExpression = expressionBuilder.ToString().Replace("\n","").Replace("\r","").Trim();

            Assert.AreEqual(expectedExpression, 
                finalExpression, $"Expected expression: {expectedExpression}, but was: {finalExpression}");
        }

        // Test only priority 1 (including operating mode name)
        [Test]
        public void Test_OnlyPriority1Present()
        {
            var extractedData = new List<DataModel>
            {
                new() { OutputName = "Output1", LogicLink = "Input1", OperatingMode = "ModeA", Priority = "1" },
                new() { OutputName = "Output1", LogicLink = "Input2", OperatingMode = "ModeB", Priority = "1" }
            };

            var expressionBuilder = new StringBuilder();

            // Two priority-1 rows with different modes: each input is expected to be followed
            // directly by its own mode, giving "(Input1) AND (ModeA) AND (Input2) AND (ModeB)",
            // unlike the single-mode case where the mode appears once.
            _builder.BuildBooleanExpressions(extractedData, true, expressionBuilder, false, true);

            var expectedExpression = "Output1 := (Input1) AND (ModeA) AND (Input2) AND (ModeB)";
            var finalExpression = expressionBuilder.ToString().Replace("\n","").Replace("\r","").Trim();

            Assert.AreEqual(expectedExpression, 
                finalExpression, $"Expected expression: {expectedExpression}, but was: {finalExpression}");
        }

        // Test only priority 1 (excluding operating mode name)
        [Test]
        public void Test_OnlyPriority1Present_ExcludeOperatingModeName()
        {
            var extractedData = new List<DataModel>
            {
                new() { OutputName = "Output1", LogicLink = "Input1", OperatingMode = "ModeA", Priority = "1" },
                new() { OutputName = "Output1", LogicLink = "Input2", OperatingMode = "ModeB", Priority = "1" }
            };

            var expressionBuilder = new StringBuilder();

            // Same data as the previous test but with the second argument false, so both mode
            // operands drop out and only the inputs remain AND-ed.
            _builder.BuildBooleanExpressions(extractedData, false, expressionBuilder, false, true);

            var expectedExpression = "Output1 := (Input1) AND (Input2)";
            var finalExpression = expressionBuilder.ToString().Replace("\n","").Replace("\r","").Trim();

            Assert.AreEqual(expectedExpression, 
                finalExpression, $"Expected expression: {expectedExpression}, but was: {finalExpression}");
        }

        // Test only priority 2
        [Test]
        public void Test_OnlyPriority2Present()
        {
            var extractedData = new List<DataModel>
            {
                new() { OutputName = "Output1", LogicLink = "Input1", OperatingMode = "ModeA", Priority = "2" },
                new() { OutputName = "Output1", LogicLink = "Input2", OperatingMode = "ModeB", Priority = "2" }
            };

            var expressionBuilder = new StringBuilder();

            // With no priority-1 rows there is no common part; the whole right side is the OR
            // group. Each priority-2 row is paired with its mode, and the group is wrapped in one
            // extra pair of parentheses.
            _builder.BuildBooleanExpressions(extractedData, false, expressionBuilder, false, true);

            var expectedExpression = "Output1 := (((Input1) AND (ModeA)) OR ((Input2) AND (ModeB)))";
            var finalExpression = expressionBuilder.ToString().Replace("\n","").Replace("\r","").Trim();

            Assert.AreEqual(expectedExpression, 
                finalExpression, $"Expected expression: {expectedExpression}, but was: {finalExpression}");
        }

        // Test priorities 1 and 2 (excluding operating mode name)
        [Test]
        public void Test_TwoPriorities_MultipleOperatingModes()
        {
            var extractedData = new List<DataModel>
            {
                new() { OutputName = "Output1", LogicLink = "Input1", OperatingMode = "ModeA", Priority = "1" },
                new() { OutputName = "Output1", LogicLink = "InputB", OperatingMode = "ModeB", Priority = "2" },
                new() { OutputName = "Output1", LogicLink = "InputC", OperatingMode = "ModeC", Priority = "2" },
                new() { OutputName = "Output1", LogicLink = "InputD", OperatingMode = "ModeD", Priority = "2" }
            };

            var expressionBuilder = new StringBuilder();

            // The priority-1 row becomes the common term and omits ModeA because the second
            // argument is false. The three priority-2 rows still keep their modes inside their
            // OR-ed pairs, for example InputB with ModeB becomes "((InputB) AND (ModeB))".
            _builder.BuildBooleanExpressions(extractedData, false, expressionBuilder, false, true);

            var expectedExpression = "Output1 := (Input1) AND (((InputB) AND (ModeB)) OR ((InputC) AND (ModeC)) OR ((InputD) AND (ModeD)))";
            var finalExpression = expressionBuilder.ToString().Replace("\n","").Replace("\r","").Trim();

            Assert.AreEqual(expectedExpression, 
                finalExpression, $"Expected expression: {expectedExpression}, but was: {finalExpression}");
        }

        // Test priorities 1 and 3 using OperatingModePriority
        [Test]
        public void Test_UseOperatingModePriority_PriorityThree()
        {
            var extractedData = new List<DataModel>
            {
                new() { OutputName = "Output1", LogicLink = "InputA", OperatingMode = "B0:Alle", Priority = "1" },
                new() { OutputName = "Output1", LogicLink = "InputB", OperatingMode = "ModeB", Priority = "2" },
                new() { OutputName = "Output1", LogicLink = "InputC", OperatingMode = "ModeC", Priority = "2" },
                new() { OutputName = "Output1", LogicLink = "InputD", OperatingMode = "ModeD", Priority = "3" }
            };

            var expressionBuilder = new StringBuilder();

            // Operating-mode grouping: the "B0:Alle" row supplies the common term InputA, whose
            // mode is dropped because the second argument is false. ModeB, ModeC and ModeD all
            // join the OR group even though their priorities are 2, 2 and 3, so priority 3 is
            // accepted here.
            _builder.BuildBooleanExpressions(extractedData, false, expressionBuilder, true, false);

            var expectedExpression = "Output1 := (InputA) AND (((InputB) AND (ModeB)) OR ((InputC) AND (ModeC)) OR ((InputD) AND (ModeD)))";
            var finalExpression = expressionBuilder.ToString().Replace("\n","").Replace("\r","").Trim();

            Assert.AreEqual(expectedExpression, 
                finalExpression, $"Expected expression: {expectedExpression}, but was: {finalExpression}");
        }

        // Test for useOperatingModePriority and usePriorityNumber both set to true
        [Test]
        public void Test_InvalidPrioritySettings_ThrowsException()
        {
            var extractedData = new List<DataModel>
            {
                new() { OutputName = "Output1", LogicLink = "InputA", OperatingMode = "ModeA", Priority = "1" },
                new() { OutputName = "Output1", LogicLink = "InputB", OperatingMode = "ModeB", Priority = "2" }
            };

            var expressionBuilder = new StringBuilder();

            // Both flags true must throw before any expression is built; the message states that
            // exactly one of them may be set.
            var exception = Assert.Throws<InvalidOperationException>(() =>
                _builder.BuildBooleanExpressions(extractedData, false, expressionBuilder, true, true));

            Assert.That(exception!.Message, Does.Contain("Either 'useOperatingModePriority' or 'usePriorityNumber' must be set to true, but not both."));
        }

        // Test for both useOperatingModePriority and usePriorityNumber set to false
        [Test]
        public void Test_BothPrioritySettingsFalse_ThrowsException()
        {
            var extractedData = new List<DataModel>
            {
                new() { OutputName = "Output1", LogicLink = "Input1", OperatingMode = "ModeA", Priority = "1" }
            };

            var expressionBuilder = new StringBuilder();

            // Both flags false raises the same message, even though the single row itself is
            // valid.
            var exception = Assert.Throws<InvalidOperationException>(() =>
                _builder.BuildBooleanExpressions(extractedData, false, expressionBuilder, false, false));

            Assert.That(exception!.Message, Does.Contain("Either 'useOperatingModePriority' or 'usePriorityNumber' must be set to true, but not both."));
        }

        // Test priorities 1 and 2 (including operating mode name)
        [Test]
        public void Test_Priorities1And2_IncludeOperatingModeName()
        {
            var extractedData = new List<DataModel>
            {
                new() { OutputName = "Output1", LogicLink = "InputA", OperatingMode = "ModeA", Priority = "1" },
                new() { OutputName = "Output1", LogicLink = "InputB", OperatingMode = "ModeB", Priority = "2" },
                new() { OutputName = "Output1", LogicLink = "InputC", OperatingMode = "ModeC", Priority = "2" }
            };

            var expressionBuilder = new StringBuilder();

            // With the second argument true and priority-number grouping, ModeA follows the common
            // input InputA before the OR group of the two priority-2 pairs.
            _builder.BuildBooleanExpressions(extractedData, true, expressionBuilder, false, true);

            var expectedExpression = "Output1 := (InputA) AND (ModeA) AND (((InputB) AND (ModeB)) OR ((InputC) AND (ModeC)))";
            var finalExpression = expressionBuilder.ToString().Replace("\n","").Replace("\r","").Trim();

            Assert.AreEqual(expectedExpression, 
                finalExpression, $"Expected expression: {expectedExpression}, but was: {finalExpression}");
        }

        // Test priorities 1 and 2 using operating mode priority
        [Test]
        public void Test_PrioritiesUsingOperatingModePriority()
        {
            var extractedData = new List<DataModel>
            {
                new() { OutputName = "Output1", LogicLink = "InputA", OperatingMode = "B0:Alle", Priority = "1" },
                new() { OutputName = "Output1", LogicLink = "InputB", OperatingMode = "ModeB", Priority = "1" },
                new() { OutputName = "Output1", LogicLink = "InputC", OperatingMode = "ModeC", Priority = "1" }
            };

            var expressionBuilder = new StringBuilder();

            // All rows have priority 1, yet operating-mode grouping still splits them: the
            // "B0:Alle" row becomes the common part, here followed by its mode because the second
            // argument is true, and ModeB and ModeC form the OR group. In this mode the split
            // follows the operating mode, not the priority number.
            _builder.BuildBooleanExpressions(extractedData, true, expressionBuilder, true, false);

            var expectedExpression = "Output1 := (InputA) AND (B0:Alle) AND (((InputB) AND (ModeB)) OR ((InputC) AND (ModeC)))";
            var finalExpression = expressionBuilder.ToString().Replace("\n","").Replace("\r","").Trim();

            Assert.AreEqual(expectedExpression, 
                finalExpression, $"Expected expression: {expectedExpression}, but was: {finalExpression}");
        }
    }
}
