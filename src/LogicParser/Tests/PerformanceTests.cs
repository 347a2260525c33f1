/*
 * Stress tests that check Parser.Parse copes with many generated expressions and with deeply
 * nested parentheses. On failure they report the expression or depth in the message. Cases may run
 * in parallel, so each test creates its own Parser instead of sharing a field.
 */
using NUnit.Framework;
using System;
using System.Collections.Generic;
using LogicParser.Nodes;
using LogicParser.Helpers;
using System.Text;
using LogicParser.ParserTeil;

namespace LogicParser.Tests
{
    [TestFixture]
    [Parallelizable(ParallelScope.All)]
    public class PerformanceTests
    {
        [Test]
        [TestCase(100)]
        [TestCase(200)]
        [TestCase(300)]
        [TestCase(400)]
        public void Parse_MultipleExpressions_DoesNotCauseStackOverflow(int expressionCount)
        {
            // One parser is reused for every expression in the loop, so Parse must work when
            // called repeatedly on the same instance.
            var parser = new Parser();

            List<string> testExpressions = GenerateMultipleExpressions(expressionCount);

            foreach (var expression in testExpressions)
            {
                try
                {
                    Assert.NotNull(parser.Parse(expression));
                    TestContext.WriteLine("Test successful for expression: " + expression);
                }
                catch (StackOverflowException)
                {
                    Assert.Fail("Stack overflow on expression: " + expression);
                }
                catch (Exception ex)
                {
                    Assert.Fail("Unexpected exception during expression '" + expression + "': " + ex.Message);
                }
            }
        }

        [Test]
        [TestCase(100)]
        [TestCase(150)]
        [TestCase(200)]
        [TestCase(250)]
        [TestCase(300)]
        public void Parse_VeryDeepExpression_DoesNotCauseStackOverflow(int depth)
        {
            var parser = new Parser();

            var deepExpression = new StringBuilder();
            // The nesting is built by wrapping A in depth opening and closing parentheses; depth 2
            // gives 'Output := ((A))'.
            for (int index = 0; index < depth; index++)
            {
                deepExpression.Append("(");
            }
            deepExpression.Append("A");
            for (int index = 0; index < depth; index++)
            {
                deepExpression.Append(")");
            }
            // The output name here is 'Output', not the 'OUTPUT' used in the other fixtures, and
            // no test in this file checks it.
            var expression = $"Output := {deepExpression}";

            try
            {
                Assert.NotNull(parser.Parse(expression));
                TestContext.WriteLine($"Test successful at depth {depth}, no stack overflow.");
            }
            catch (StackOverflowException)
            {
                Assert.Fail($"Stack overflow at depth {depth}");
            }
            catch (Exception ex)
            {
                Assert.Fail($"Unexpected exception at depth {depth}: {ex.Message}");
            }
        }

        private List<string> GenerateMultipleExpressions(int count)
        {
            var expressions = new List<string>();

            for (int i = 0; i < count; i++)
            {
                expressions.Add(GenerateExpression(i));
            }

            return expressions;
        }

        /// <summary>
        /// Builds 'Output := A', then (index % 10) + 1 operands joined by alternating AND and OR,
        /// then a tail chosen by index % 3. For index 4 that is five operands, B4_0 to B4_4,
        /// followed by ' AND NOT D' because 4 % 3 is 1. When index % 3 is 2, no tail is added.
        /// </summary>
        private string GenerateExpression(int index)
        {
            var builder = new StringBuilder();

            builder.Append("Output := A");

            for (int j = 0; j < (index % 10) + 1; j++)
            {
                builder.Append(j % 2 == 0 ? " AND " : " OR ");
                // Operand names combine the index and the position, so identifiers with digits and
                // underscores are exercised and no two expressions share their inner names.
                builder.Append($"B{index}_{j}");
            }

            if (index % 3 == 0)
            {
                builder.Append(" OR C");
            }
            else if (index % 3 == 1)
            {
                builder.Append(" AND NOT D");
            }

            return builder.ToString();
        }
    }
}
