/*
 * Feeds the parser batches of generated flat expressions and single deeply parenthesised
 * expressions, and each one must parse to a non-null result. Exceptions from parsing are turned
 * into Assert.Fail messages that name the offending expression or depth. The fixture lets every
 * test case run in parallel, so each test creates its own Parser instead of sharing a field.
 */
using System.Text;
using LogicParser.ParserTeil;
using NUnit.Framework;

namespace LogicParser.Tests;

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
        var parser = new Parser();
        var expressions = GenerateMultipleExpressions(expressionCount);

        foreach (var expr in expressions)
        {
            try
            {
                var result = parser.Parse(expr);
                Assert.NotNull(result);
                TestContext.WriteLine("Test successful for expression: " + expr);
            }
            catch (StackOverflowException)
            {
                Assert.Fail($"Stack overflow on expression: {expr}");
            }
            catch (Exception ex)
            {
                Assert.Fail($"Unexpected exception during expression '{expr}': {ex.Message}");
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

        // Generate deeply nested expressions
        StringBuilder sb = new();
        for (var i = 0; i < depth; i++)
        {
            sb.Append("(");
        }

        sb.Append("A");
        for (var i = 0; i < depth; i++)
        {
            sb.Append(")");
        }

        // For depth 3 this gives 'Output => (((A)))', and the parser must unwrap every level to
        // reach the single operand.
        var expr = $"Output => {sb}";

        try
        {
            var result = parser.Parse(expr);
            Assert.NotNull(result);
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
        for (var i = 0; i < count; i++)
        {
            expressions.Add(GenerateExpression(i));
        }

        return expressions;
    }

    private string GenerateExpression(int index)
    {
        StringBuilder sb = new();
        sb.Append("Output => A");

        // index % 10 + 1 adds between 1 and 10 extra operands. The operators alternate between AND
        // and OR, always with an operand in between, so no two operators are adjacent.
        for (var i = 0; i < (index % 10) + 1; i++)
        {
            sb.Append(i % 2 == 0 ? " AND " : " OR ");
            // Combining the expression index and the loop position gives every operand a distinct
            // name, for example B4_2.
            sb.Append($"B{index}_{i}");
        }

        // index % 3 picks the tail: 0 adds ' OR C', 1 adds ' AND NOT D', and 2 adds nothing. For
        // index 4 the result is 'Output => A AND B4_0 OR B4_1 AND B4_2 OR B4_3 AND B4_4 AND NOT
        // D'.
        if (index % 3 == 0)
        {
            sb.Append(" OR C");
        }
        else if (index % 3 == 1)
        {
            sb.Append(" AND NOT D");
        }

        return sb.ToString();
    }
}
