/*
 * Exercises Parser.Parse and ParserHelper.ParseIdentifier on malformed input and checks both the
 * exception type and part of its message. NUnit's Assert.Throws matches the exact type, so most
 * cases require a plain Exception, while the empty-input case requires exactly ArgumentException.
 * Message checks use Contains, except in the empty-input test, which compares the whole text. One
 * test instead confirms that runs of the same operator parse without error.
 */
using LogicParser.Helpers;
using LogicParser.Nodes;
using LogicParser.ParserTeil;
using NUnit.Framework;

namespace LogicParser.Tests;

/// <summary>
/// Tests for robust error handling in the LogicParser.
/// </summary>
[TestFixture]
public class ErrorHandlingTests
{
    private Parser _parser;
    private const string ExpectedOutputName = "OUTPUT";

    [SetUp]
    public void SetUp()
    {
        _parser = new Parser();
    }

    /// <summary>
    /// Tests how the parser handles incomplete input lacking operands.
    /// </summary>
    [Test]
    public void Parse_IncompleteAndExpression_ThrowsExceptionWithMessage()
    {
        // The AND has no right operand, so the input runs out while an operand is still expected.
        var expression = "OUTPUT => A AND";

        var ex = Assert.Throws<Exception>(() => _parser.Parse(expression),
            "Parsing an incomplete AND expression should throw an Exception.");

        Assert.IsTrue(ex.Message.Contains("Unexpected end of input"),
            "Exception message should indicate unexpected end of input.");
    }

    /// <summary>
    /// Tests how the parser handles input without a '=>' separator.
    /// </summary>
    [Test]
    public void Parse_ExpressionWithoutEqualSign_ThrowsArgumentException()
    {
        // Without '=>' there is no output name to split off, so Parse must reject the text on that
        // ground.
        var expression = "A AND B";

        var ex = Assert.Throws<Exception>(() => _parser.Parse(expression),
            "Parsing an expression without '=>' should throw ArgumentException.");

        Assert.IsTrue(ex.Message.Contains("The expression must contain a '=>' to separate the output name"),
            "Exception message should indicate missing '='.");
    }

    [Test]
    public void ParseIdentifier_WithEmptyString_ShouldThrowException()
    {
        var input = "";
        var index = 0;

        // ParseIdentifier is called directly with index 0. An empty string offers no character to
        // read, and the message is expected to report position 0.
        var ex = Assert.Throws<Exception>(() => { ParserHelper.ParseIdentifier(input, ref index); });

        Assert.IsTrue(ex.Message.Contains("Variable or identifier expected at position 0"),
            "ParseIdentifier should throw an exception when the input string is empty.");
    }

    [Test]
    public void Parse_DifferentConsecutiveOperators_ThrowsException()
    {
        // Two different operators in a row are rejected. Compare the test below, where repeated
        // identical operators are accepted.
        var expression = "OUTPUT => A AND OR B";

        var ex = Assert.Throws<Exception>(() => _parser.Parse(expression),
            "Parsing an expression with different consecutive operators should throw an Exception.");

        Assert.IsTrue(ex.Message.Contains("Different operators 'AND' and 'OR' cannot be used consecutively"),
            "Exception message should indicate different consecutive operators.");
    }


    [Test]
    public void Parse_MissingOperandAfterNot_ThrowsException()
    {
        var expression = "OUTPUT => A AND NOT";

        var ex = Assert.Throws<Exception>(() => _parser.Parse(expression),
            "Parsing an expression with 'NOT' missing an operand should throw an Exception.");

        Assert.IsTrue(ex.Message.Contains("Unexpected end of input after 'NOT'"),
            "Exception message should indicate missing operand after 'NOT'.");
    }

    [Test]
    public void Parse_MissingClosingParenthesis_ThrowsException()
    {
        // The group opened before B is never closed, so parsing reaches the end while still
        // expecting ')'.
        var expression = "OUTPUT => A AND (B OR C";

        var ex = Assert.Throws<Exception>(() => _parser.Parse(expression),
            "Parsing an expression with a missing closing parenthesis should throw an Exception.");

        Assert.IsTrue(ex.Message.Contains("Expected closing ')'"),
            "Exception message should indicate missing closing parenthesis.");
    }

    [Test]
    public void Parse_OnlyOperatorWithoutOperand_ThrowsException()
    {
        // An operator with no operand on either side ends the input before any operand has been
        // read.
        var expression = "OUTPUT => AND";

        var ex = Assert.Throws<Exception>(() => _parser.Parse(expression),
            "Parsing an expression with only an operator without operands should throw an Exception.");

        Assert.IsTrue(ex.Message.Contains("Unexpected end of input"),
            "Exception message should indicate unexpected end of input.");
    }

    [Test]
    public void Parse_MultipleIdenticalOperators_ParsesSuccessfully()
    {
        // Runs of the same operator, such as AND AND AND AND and OR OR, are accepted. Only the
        // output name is checked here, not the shape of the tree.
        var expression = "OUTPUT => A AND AND AND AND B OR OR C";
        var result = _parser.Parse(expression);
        Assert.AreEqual(ExpectedOutputName, result.OutputName);
    }

    [Test]
    public void Parse_EmptyInput_ThrowsArgumentException()
    {
        var expression = "";

        // An empty string also lacks '=>', yet the expected message is the null-or-empty one. So
        // the emptiness check must come before the separator check.
        var ex = Assert.Throws<ArgumentException>(() => _parser.Parse(expression),
            "Parsing an empty input should throw an ArgumentException.");

        Assert.AreEqual("Input expression cannot be null or empty.", ex.Message);
    }
}
