/*
 * NUnit tests for how BooleanExpressionBuilder turns DataModel rows into text of the form "Output
 * => ..." and appends it to a StringBuilder the caller supplies. Each test builds a list of rows
 * and calls BuildBooleanExpressions with three flags: one decides whether operating-mode names are
 * written, and two choose the priority scheme. The test then compares the builder's text after
 * removing every carriage return and line feed and trimming it. Priority-1 rows are expected to be
 * joined with AND, and priority-2 rows to become an OR of (input AND mode) groups. Unsupported
 * priorities or flag combinations must raise InvalidOperationException with a specific message.
 */
using NUnit.Framework;
using Parser_Zeichner.Services;
using Parser_Zeichner.Models;
using System;
using System.Collections.Generic;
using System.Text;

namespace LogicBuilder.Tests
{
    [TestFixture]
    public class BooleanExpressionBuilderTests
    {
        /// <summary>
        /// Setup creates this again before every test, so text or state from one test cannot carry
        /// into the next.
        /// </summary>
        private BooleanExpressionBuilder _builder;

        [SetUp]
        public void Setup()
        {
            _builder = new BooleanExpressionBuilder();
        }

        [Test]
        public void Test_SingleOperatingMode_IncludesOperatingModeName()
        {
            // Arrange
            List<DataModel> extractedData = new List<DataModel>
            {
                new DataModel{
                    // Both rows share OutputName and OperatingMode, so this checks that the common
                    // mode is written once after the inputs and not once per input.
                    OutputName = "Output1",
                    LogicLink = "Input1",
                    OperatingMode = "ModeA",
                    Priority = "1"
                },
                new DataModel{
                    OutputName = "Output1",
                    LogicLink = "Input2",
                    OperatingMode = "ModeA",
                    Priority = "1"
                }
            };
            // Passed in empty; the builder appends to it, and the test reads its whole content
            // afterwards.
            StringBuilder expressionBuilder = new StringBuilder();
            
            // Act
            _builder.BuildBooleanExpressions(extractedData, true, expressionBuilder, false, true);
            // With the second argument true and the last pair (false, true), both priority-1
            // inputs are joined by AND and the shared (ModeA) is appended once at the end.
            var expected = "Output1 => (Input1) AND (Input2) AND (ModeA)";
            // Line breaks are removed instead of compared, so the assertion holds whether the
            // builder ends lines with \n or \r\n; Trim drops whitespace at both ends.
            var actual = expressionBuilder.ToString().Replace("\n", "").Replace("\r", "").Trim();

            // Assert
            Assert.AreEqual(expected, actual, $"Expected expression: {expected}, but was: {actual}");
        }

        [Test]
        public void Test_SingleOperatingMode_ExcludeOperatingModeName()
        {
            // Arrange
            List<DataModel> extractedData = new List<DataModel>
            {
                new DataModel{
                    // The mode carries a B0: prefix here, and with the second argument false no
                    // mode term may appear at all, only the two inputs.
                    OutputName = "Output1",
                    LogicLink = "Input1",
                    OperatingMode = "B0:ModeA",
                    Priority = "1"
                },
                new DataModel{
                    OutputName = "Output1",
                    LogicLink = "Input2",
                    OperatingMode = "B0:ModeA",
                    Priority = "1"
                }
            };
            // A fresh builder for this test alone, so the expected text can be compared with the
            // whole content.
            StringBuilder expressionBuilder = new StringBuilder();

            // Act
            _builder.BuildBooleanExpressions(extractedData, false, expressionBuilder, false, true);
            var expected = "Output1 => (Input1) AND (Input2)";
            var actual = expressionBuilder.ToString().Replace("\n", "").Replace("\r", "").Trim();

            // Assert
            Assert.AreEqual(expected, actual, $"Expected expression: {expected}, but was: {actual}");
        }

        [Test]
        public void Test_EmptyInputList()
        {
            // Arrange
            List<DataModel> extractedData = new List<DataModel>();
            StringBuilder expressionBuilder = new StringBuilder();
            // Act & Assert
            Assert.DoesNotThrow(() => _builder.BuildBooleanExpressions(extractedData, false, expressionBuilder, true, false));
            // Not throwing is not enough: the builder must also write nothing for an empty list,
            // not even an output name.
            Assert.IsEmpty(expressionBuilder.ToString(), "ExpressionBuilder sollte leer bleiben, wenn keine Daten bereitgestellt werden.");
        }

        [Test]
        public void Test_InvalidPriority_ThrowsException()
        {
            // Arrange
            List<DataModel> extractedData = new List<DataModel>
            {
                new DataModel{
                    // Priorities 1, 2 and 3 under one output with the last pair (false, true); in
                    // that setting only 1 and 2 are accepted, so the third row must make the call
                    // fail.
                    OutputName = "Output1",
                    LogicLink = "Input1",
                    OperatingMode = "ModeA",
                    Priority = "1"
                },
                new DataModel{
                    OutputName = "Output1",
                    LogicLink = "Input2",
                    OperatingMode = "ModeB",
                    Priority = "2"
                },
                new DataModel{
                    OutputName = "Output1",
                    LogicLink = "Input3",
                    OperatingMode = "ModeC",
                    Priority = "3"
                }
            };
            // The builder is still passed in even though the call is expected to throw before the
            // test reads it.
            StringBuilder expressionBuilder = new StringBuilder();

            // Act & Assert
            var ex = Assert.Throws<InvalidOperationException>(() => _builder.BuildBooleanExpressions(extractedData, false, expressionBuilder, false, true));
            // Does.Contain matches a substring, so extra text around this sentence in the
            // exception message still passes.
            Assert.That(ex.Message, Does.Contain("Priority 3 is not supported. Please use OperatingModePriority or change priority to 1 or 2."));
        }

        [Test]
        public void Test_InvalidPriorityValueInDataModel_ThrowsException()
        {
            // Arrange
            List<DataModel> extractedData = new List<DataModel>
            {
                new DataModel{
                    // Priority is a string; "invalid" is not an accepted value and must be
                    // reported with the offending text quoted in the message. The second row
                    // reuses the same LogicLink, so the failure comes from the priority text.
                    OutputName = "Output1",
                    LogicLink = "InputB",
                    OperatingMode = "ModeA",
                    Priority = "invalid"
                },
                new DataModel{
                    OutputName = "Output1",
                    LogicLink = "InputB",
                    OperatingMode = "ModeB",
                    Priority = "1"
                }
            };
            StringBuilder expressionBuilder = new StringBuilder();

            // Act & Assert
            var ex = Assert.Throws<InvalidOperationException>(() => _builder.BuildBooleanExpressions(extractedData, false, expressionBuilder, false, true));
            Assert.That(ex.Message, Does.Contain("Invalid priority 'invalid' in data model."));
        }

        [Test]
        public void Test_MultipleOutputs()
        {
            // Arrange
            List<DataModel> extractedData = new List<DataModel>
            {
                new DataModel{
                    // Two different outputs with one row each, and the second argument false.
                    OutputName = "Output1",
                    LogicLink = "Input1",
                    OperatingMode = "ModeA",
                    Priority = "1"
                },
                new DataModel{
                    OutputName = "Output2",
                    LogicLink = "Input2",
                    OperatingMode = "ModeB",
                    Priority = "2"
                }
            };
            StringBuilder expressionBuilder = new StringBuilder();

            // Act
            _builder.BuildBooleanExpressions(extractedData, false, expressionBuilder, false, true);
            // Because the newlines were stripped before comparing, the two per-output expressions
            // run together with nothing between (ModeA) and Output2. Each single-row output keeps
            // its mode term here even though the second argument is false.
            var expected = "Output1 => (Input1) AND (ModeA)Output2 => (Input2) AND (ModeB)";
            var actual = expressionBuilder.ToString().Replace("\n", "").Replace("\r", "").Trim();

            // Assert
            Assert.AreEqual(expected, actual, $"Expected expression: {expected}, but was: {actual}");
        }

        [Test]
        public void Test_OnlyPriority1Present()
        {
            // Arrange
            List<DataModel> extractedData = new List<DataModel>
            {
                new DataModel{
                    // Two priority-1 rows with different modes; unlike the shared-mode case, each
                    // input is expected to be followed by its own mode.
                    OutputName = "Output1",
                    LogicLink = "Input1",
                    OperatingMode = "ModeA",
                    Priority = "1"
                },
                new DataModel{
                    OutputName = "Output1",
                    LogicLink = "Input2",
                    OperatingMode = "ModeB",
                    Priority = "1"
                }
            };
            StringBuilder expressionBuilder = new StringBuilder();

            // Act
            _builder.BuildBooleanExpressions(extractedData, true, expressionBuilder, false, true);
            // Trace: Input1 is followed by (ModeA) and Input2 by (ModeB), and all four terms are
            // joined by AND in row order.
            var expected = "Output1 => (Input1) AND (ModeA) AND (Input2) AND (ModeB)";
            var actual = expressionBuilder.ToString().Replace("\n", "").Replace("\r", "").Trim();

            // Assert
            Assert.AreEqual(expected, actual, $"Expected expression: {expected}, but was: {actual}");
        }

        [Test]
        public void Test_OnlyPriority1Present_ExcludeOperatingModeName()
        {
            // Arrange
            List<DataModel> extractedData = new List<DataModel>
            {
                new DataModel{
                    OutputName = "Output1",
                    LogicLink = "Input1",
                    OperatingMode = "ModeA",
                    Priority = "1"
                },
                new DataModel{
                    OutputName = "Output1",
                    LogicLink = "Input2",
                    OperatingMode = "ModeB",
                    Priority = "1"
                }
            };
            StringBuilder expressionBuilder = new StringBuilder();

            // Act
            _builder.BuildBooleanExpressions(extractedData, false, expressionBuilder, false, true);
            // Same rows as the previous test, but with the second argument false the modes vanish
            // and only the inputs are joined by AND.
            var expected = "Output1 => (Input1) AND (Input2)";
            var actual = expressionBuilder.ToString().Replace("\n", "").Replace("\r", "").Trim();

            // Assert
            Assert.AreEqual(expected, actual, $"Expected expression: {expected}, but was: {actual}");
        }

        [Test]
        public void Test_OnlyPriority2Present()
        {
            // Arrange
            List<DataModel> extractedData = new List<DataModel>
            {
                new DataModel{
                    // Both rows are priority 2, so they are expected to become alternatives rather
                    // than joint conditions.
                    OutputName = "Output1",
                    LogicLink = "Input1",
                    OperatingMode = "ModeA",
                    Priority = "2"
                },
                new DataModel{
                    OutputName = "Output1",
                    LogicLink = "Input2",
                    OperatingMode = "ModeB",
                    Priority = "2"
                }
            };
            StringBuilder expressionBuilder = new StringBuilder();

            // Act
            _builder.BuildBooleanExpressions(extractedData, false, expressionBuilder, false, true);
            // Each priority-2 row becomes ((input) AND (mode)), the groups are joined by OR, and
            // the whole disjunction is wrapped in one more pair of parentheses. The modes appear
            // here even though the second argument is false.
            var expected = "Output1 => (((Input1) AND (ModeA)) OR ((Input2) AND (ModeB)))";
            var actual = expressionBuilder.ToString().Replace("\n", "").Replace("\r", "").Trim();

            // Assert
            Assert.AreEqual(expected, actual, $"Expected expression: {expected}, but was: {actual}");
        }

        [Test]
        public void Test_TwoPriorities_MultipleOperatingModes()
        {
            // Arrange
            List<DataModel> extractedData = new List<DataModel>
            {
                new DataModel{
                    // One priority-1 row and three priority-2 rows for the same output.
                    OutputName = "Output1",
                    LogicLink = "Input1",
                    OperatingMode = "ModeA",
                    Priority = "1"
                },
                new DataModel{
                    OutputName = "Output1",
                    LogicLink = "InputB",
                    OperatingMode = "ModeB",
                    Priority = "2"
                },
                new DataModel{
                    OutputName = "Output1",
                    LogicLink = "InputC",
                    OperatingMode = "ModeC",
                    Priority = "2"
                },
                new DataModel{
                    OutputName = "Output1",
                    LogicLink = "InputD",
                    OperatingMode = "ModeD",
                    Priority = "2"
                }
            };
            StringBuilder expressionBuilder = new StringBuilder();

            // Act
            _builder.BuildBooleanExpressions(extractedData, false, expressionBuilder, false, true);
            // The priority-1 input stands alone, without its mode because the second argument is
            // false. It is joined by AND to the parenthesised OR of the three priority-2 groups,
            // which keep their modes.
            var expected = "Output1 => (Input1) AND (((InputB) AND (ModeB)) OR ((InputC) AND (ModeC)) OR ((InputD) AND (ModeD)))";
            var actual = expressionBuilder.ToString().Replace("\n", "").Replace("\r", "").Trim();

            // Assert
            Assert.AreEqual(expected, actual, $"Expected expression: {expected}, but was: {actual}");
        }

        [Test]
        public void Test_UseOperatingModePriority_PriorityThree()
        {
            // Arrange
            List<DataModel> extractedData = new List<DataModel>
            {
                new DataModel{
                    // The last pair is (true, false) here, the OperatingModePriority setting that
                    // the earlier error message names as the way to use priority 3.
                    OutputName = "Output1",
                    LogicLink = "InputA",
                    OperatingMode = "B0:Alle",
                    Priority = "1"
                },
                new DataModel{
                    OutputName = "Output1",
                    LogicLink = "InputB",
                    OperatingMode = "ModeB",
                    Priority = "2"
                },
                new DataModel{
                    OutputName = "Output1",
                    LogicLink = "InputC",
                    OperatingMode = "ModeC",
                    Priority = "2"
                },
                new DataModel{
                    OutputName = "Output1",
                    LogicLink = "InputD",
                    OperatingMode = "ModeD",
                    Priority = "3"
                }
            };
            StringBuilder expressionBuilder = new StringBuilder();

            // Act
            _builder.BuildBooleanExpressions(extractedData, false, expressionBuilder, true, false);
            // Trace: the B0:Alle row yields (InputA) alone, while the priority-2 rows (ModeB,
            // ModeC) and the priority-3 row (ModeD) all land in one OR group. Priority 3 is
            // therefore accepted in this setting.
            var expected = "Output1 => (InputA) AND (((InputB) AND (ModeB)) OR ((InputC) AND (ModeC)) OR ((InputD) AND (ModeD)))";
            var actual = expressionBuilder.ToString().Replace("\n", "").Replace("\r", "").Trim();

            // Assert
            Assert.AreEqual(expected, actual, $"Expected expression: {expected}, but was: {actual}");
        }

        [Test]
        public void Test_InvalidPrioritySettings_ThrowsException()
        {
            // Arrange
            List<DataModel> extractedData = new List<DataModel>
            {
                new DataModel{
                    OutputName = "Output1",
                    LogicLink = "InputA",
                    OperatingMode = "ModeA",
                    Priority = "1"
                },
                new DataModel{
                    OutputName = "Output1",
                    LogicLink = "InputB",
                    OperatingMode = "ModeB",
                    Priority = "2"
                }
            };
            StringBuilder expressionBuilder = new StringBuilder();

            // Act & Assert
            var ex = Assert.Throws<InvalidOperationException>(() => _builder.BuildBooleanExpressions(extractedData, false, expressionBuilder, true, true));
            Assert.That(ex.Message, Does.Contain("Either 'useOperatingModePriority' or 'usePriorityNumber' must be set to true, but not both."));
        }

        [Test]
        public void Test_BothPrioritySettingsFalse_ThrowsException()
        {
            // Arrange
            List<DataModel> extractedData = new List<DataModel>
            {
                new DataModel{
                    // A single ordinary row, so the only unusual thing in this call is the pair
                    // (false, false).
                    OutputName = "Output1",
                    LogicLink = "Input1",
                    OperatingMode = "ModeA",
                    Priority = "1"
                }
            };
            StringBuilder expressionBuilder = new StringBuilder();

            // Act & Assert
            var ex = Assert.Throws<InvalidOperationException>(() => _builder.BuildBooleanExpressions(extractedData, false, expressionBuilder, false, false));
            Assert.That(ex.Message, Does.Contain("Either 'useOperatingModePriority' or 'usePriorityNumber' must be set to true, but not both."));
        }

        [Test]
        public void Test_Priorities1And2_IncludeOperatingModeName()
        {
            // Arrange
            List<DataModel> extractedData = new List<DataModel>
            {
                new DataModel{
                    OutputName = "Output1",
                    LogicLink = "InputA",
                    OperatingMode = "ModeA",
                    Priority = "1"
                },
                new DataModel{
                    OutputName = "Output1",
                    LogicLink = "InputB",
                    OperatingMode = "ModeB",
                    Priority = "2"
                },
                new DataModel{
                    OutputName = "Output1",
                    LogicLink = "InputC",
                    OperatingMode = "ModeC",
                    Priority = "2"
                }
            };
            StringBuilder expressionBuilder = new StringBuilder();

            // Act
            _builder.BuildBooleanExpressions(extractedData, true, expressionBuilder, false, true);
            // With mode names on, the priority-1 input is followed by (ModeA) before the AND with
            // the OR group. The groups look as they did with the flag off.
            var expected = "Output1 => (InputA) AND (ModeA) AND (((InputB) AND (ModeB)) OR ((InputC) AND (ModeC)))";
            var actual = expressionBuilder.ToString().Replace("\n", "").Replace("\r", "").Trim();

            // Assert
            Assert.AreEqual(expected, actual, $"Expected expression: {expected}, but was: {actual}");
        }
        [Test]
        public void Test_PrioritiesUsingOperatingModePriority()
        {
            // Arrange
            List<DataModel> extractedData = new List<DataModel>
            {
                new DataModel{
                    // In the (true, false) setting every row has Priority 1, yet the expected text
                    // still splits them. The B0:Alle row is joined by AND up front, and the ModeB
                    // and ModeC rows form the OR group, so the grouping here does not follow the
                    // Priority field.
                    OutputName = "Output1",
                    LogicLink = "InputA",
                    OperatingMode = "B0:Alle",
                    Priority = "1"
                },
                new DataModel{
                    OutputName = "Output1",
                    LogicLink = "InputB",
                    OperatingMode = "ModeB",
                    Priority = "1"
                },
                new DataModel{
                    OutputName = "Output1",
                    LogicLink = "InputC",
                    OperatingMode = "ModeC",
                    Priority = "1"
                }
            };
            StringBuilder expressionBuilder = new StringBuilder();
            // Act
            _builder.BuildBooleanExpressions(extractedData, true, expressionBuilder, true, false);
            // With the second argument true, the B0:Alle mode is written after InputA with its
            // prefix kept.
            var expected = "Output1 => (InputA) AND (B0:Alle) AND (((InputB) AND (ModeB)) OR ((InputC) AND (ModeC)))";
            var actual = expressionBuilder.ToString().Replace("\n", "").Replace("\r", "").Trim();
            // Assert
            Assert.AreEqual(expected, actual, $"Expected expression: {expected}, but was: {actual}");
        }
    }
}
