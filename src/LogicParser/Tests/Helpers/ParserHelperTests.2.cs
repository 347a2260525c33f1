/*
 * Tests ParserHelper's scanning helpers, each of which works on the input string plus a character
 * position. SkipWhitespace, MatchOperator and ParseIdentifier take the position by ref and move it
 * past whatever they consume, while IsOperator takes it by value and only reports a result. Both
 * operator helpers require the operator to end at a word boundary. MatchOperator leaves the
 * position unchanged and the matched text null when it fails, so a caller can try another reading
 * from the same spot.
 */
using LogicParser.Helpers;
using NUnit.Framework;

namespace LogicParser.Tests.Helpers;

[TestFixture]
public class ParserHelperTests
{
    [Test]
    public void SkipWhitespace_WithLeadingWhitespaces_ShouldAdvanceIndex()
    {
        // Three spaces come before 'A', so index should stop on 'A' at 3.
        var input = "   A AND B";
        var index = 0;

        ParserHelper.SkipWhitespace(input, ref index);

        Assert.AreEqual(3, index);
    }

    [Test]
    public void SkipWhitespace_NoLeadingWhitespaces_ShouldKeepIndexUnchanged()
    {
        var input = "A AND B";
        var index = 0;

        ParserHelper.SkipWhitespace(input, ref index);

        Assert.AreEqual(0, index);
    }

    [Test]
    public void SkipWhitespace_AllWhitespaces_ShouldAdvanceToEnd()
    {
        // With nothing but whitespace, index ends at input.Length, one past the last character,
        // and no exception is thrown.
        var input = "    ";
        var index = 0;

        ParserHelper.SkipWhitespace(input, ref index);

        Assert.AreEqual(input.Length, index);
    }

    [Test]
    public void SkipWhitespace_EmptyString_ShouldKeepIndexUnchanged()
    {
        // An empty string must leave index at 0 and must not throw.
        var input = "";
        var index = 0;

        ParserHelper.SkipWhitespace(input, ref index);

        Assert.AreEqual(0, index);
    }

    [Test]
    [TestCase("AND")]
    [TestCase("NAND")]
    [TestCase("OR")]
    [TestCase("NOR")]
    public void IsOperator_WithValidOperator_ShouldReturnTrue(string OperatorName)
    {
        // With 'A ' in front, index 2 points at the first letter of the operator.
        var input = "A " + OperatorName + " B";
        var index = 2;

        Assert.IsTrue(ParserHelper.IsOperator(input, index));
        // IsOperator receives index by value, so it cannot move the caller's position.
        Assert.AreEqual(2, index);
    }

    [Test]
    public void IsOperator_WithInvalidOperator_ShouldReturnFalse()
    {
        // XOR is not accepted; the recognised operators exercised here are AND, NAND, OR and NOR.
        var input = "A XOR B";
        var index = 2;

        Assert.IsFalse(ParserHelper.IsOperator(input, index));
    }

    [Test]
    public void IsOperator_WithOperatorButInvalidBoundaries_ShouldReturnFalse()
    {
        // 'ANDD' starts with AND but continues with a letter, so it must not count as the AND
        // operator.
        var input = "A ANDD B";
        var index = 2;

        Assert.IsFalse(ParserHelper.IsOperator(input, index));
    }

    [Test]
    public void IsOperator_AtEndOfString_ShouldReturnFalse()
    {
        var input = "A AND";
        // Index 5 equals the string length, so no character is left to match and the result must
        // be false.
        var index = 5;
        Assert.IsFalse(ParserHelper.IsOperator(input, index));
    }

    [Test]
    public void MatchOperator_WithValidOperator_ShouldMatchCorrectly()
    {
        var input = "A AND B";
        var index = 2;

        var result = ParserHelper.MatchOperator(input, ref index, out var matchedOperator);

        Assert.IsTrue(result);
        Assert.AreEqual("AND", matchedOperator);
        // On success, index moves past the operator: 2 plus the 3 letters of AND gives 5.
        Assert.AreEqual(5, index);
    }

    [Test]
    public void MatchOperator_WithInvalidOperator_ShouldNotMatch()
    {
        var input = "A XOR B";
        var index = 2;

        var result = ParserHelper.MatchOperator(input, ref index, out var matchedOperator);

        Assert.IsFalse(result);
        Assert.IsNull(matchedOperator);
        // A failed match leaves index where it was and sets matchedOperator to null.
        Assert.AreEqual(2, index);
    }

    [Test]
    public void MatchOperator_WithOperatorButInvalidBoundaries_ShouldNotMatch()
    {
        var input = "A ANDD B";
        var index = 2;

        var result = ParserHelper.MatchOperator(input, ref index, out var matchedOperator);

        Assert.IsFalse(result);
        Assert.IsNull(matchedOperator);
        Assert.AreEqual(2, index);
    }

    [Test]
    public void MatchOperator_WithLeadingWhitespace_ShouldSkipWhitespaceAndMatch()
    {
        // SkipWhitespace first moves index from 2 to 4, onto 'O'. MatchOperator then consumes OR
        // and ends at 6.
        var input = "A   OR B";
        var index = 2;

        ParserHelper.SkipWhitespace(input, ref index);
        var result = ParserHelper.MatchOperator(input, ref index, out var matchedOperator);

        Assert.IsTrue(result);
        Assert.AreEqual("OR", matchedOperator);
        Assert.AreEqual(6, index);
    }

    [Test]
    public void MatchOperator_NoOperatorAtIndex_ShouldReturnFalse()
    {
        var input = "A AND B";
        // Index 0 sits on the operand A rather than an operator, so nothing matches and index
        // stays at 0.
        var index = 0;

        var result = ParserHelper.MatchOperator(input, ref index, out var matchedOperator);

        Assert.IsFalse(result);
        Assert.IsNull(matchedOperator);
        Assert.AreEqual(0, index);
    }

    [Test]
    public void ParseIdentifier_WithValidIdentifier_ShouldReturnIdentifier()
    {
        // Letters and digits both count as identifier characters. Reading stops at the space, so
        // index ends at 9, the identifier's length.
        var input = "Variable1 AND B";
        var index = 0;

        var result = ParserHelper.ParseIdentifier(input, ref index);

        Assert.AreEqual("Variable1", result);
        Assert.AreEqual(result.Length, index);
    }

    [Test]
    public void ParseIdentifier_WithParenthesesImmediatelyAfter_ShouldReturnIdentifier()
    {
        // Reading stops at the space after A, which leaves index at 1.
        var input = "A AND(B";
        var index = 0;

        var result = ParserHelper.ParseIdentifier(input, ref index);

        Assert.AreEqual("A", result);
        Assert.AreEqual(1, index);
    }

    [Test]
    public void ParseIdentifier_WithSpecialCharacters_ShouldReturnIdentifier()
    {
        // The underscore and digits are kept in the identifier, so index ends at 7.
        var input = "Var_123 AND B";
        var index = 0;

        var result = ParserHelper.ParseIdentifier(input, ref index);

        Assert.AreEqual("Var_123", result);
        Assert.AreEqual(result.Length, index);
    }
}
