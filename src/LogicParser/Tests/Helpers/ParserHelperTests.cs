/*
 * NUnit tests for the scanning helpers. Each builds a short input, sets the index by hand, and
 * checks both the result and where the index ends. They pin down that whitespace skipping stops at
 * the first non-space or at the end, and that operator words count only on word boundaries. They
 * also check that a failed match with no leading whitespace leaves the index in place, and that
 * identifiers end on the space before an operator or at a parenthesis.
 */
using LogicParser.Helpers;
using NUnit.Framework;

namespace LogicParser.Tests.Helpers
{
    [TestFixture]
    public class ParserHelperTests
    {
        [Test]
        public void SkipWhitespace_WithLeadingWhitespaces_ShouldAdvanceIndex()
        {
            var input = "   A AND B";
            var index = 0;
            ParserHelper.SkipWhitespace(input, ref index);
            // Three spaces precede 'A', so the index lands on 3.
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
            var input = "    ";
            var index = 0;
            ParserHelper.SkipWhitespace(input, ref index);
            // The whole string is spaces, so the index stops at the length, 4, without reading
            // past the end.
            Assert.AreEqual(input.Length, index);
        }

        [Test]
        public void SkipWhitespace_EmptyString_ShouldKeepIndexUnchanged()
        {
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
            // Index 2 points at the operator word. IsOperator receives the index by value, so it
            // stays 2.
            var input = "A " + OperatorName + " B";
            var index = 2;
            Assert.IsTrue(ParserHelper.IsOperator(input, index));
            Assert.AreEqual(2, index);
        }

        [Test]
        public void IsOperator_WithInvalidOperator_ShouldReturnFalse()
        {
            var input = "A XOR B";
            var index = 2;
            Assert.IsFalse(ParserHelper.IsOperator(input, index));
        }

        [Test]
        public void IsOperator_WithOperatorButInvalidBoundaries_ShouldReturnFalse()
        {
            // "ANDD" begins with AND, but the extra D fails the end-boundary check.
            var input = "A ANDD B";
            var index = 2;
            Assert.IsFalse(ParserHelper.IsOperator(input, index));
        }

        [Test]
        public void IsOperator_AtEndOfString_ShouldReturnFalse()
        {
            // Index 5 equals the length, so no operator fits.
            var input = "A AND";
            var index = 5;
            Assert.IsFalse(ParserHelper.IsOperator(input, index));
        }

        [Test]
        public void MatchOperator_WithValidOperator_ShouldMatchCorrectly()
        {
            var input = "A AND B";
            var index = 2;
            Assert.IsTrue(ParserHelper.MatchOperator(input, ref index, out var matchedOp));
            Assert.AreEqual("AND", matchedOp);
            // The index moves past the three letters, from 2 to 5.
            Assert.AreEqual(5, index);
        }

        [Test]
        public void MatchOperator_WithInvalidOperator_ShouldNotMatch()
        {
            var input = "A XOR B";
            var index = 2;
            Assert.IsFalse(ParserHelper.MatchOperator(input, ref index, out var matchedOp));
            Assert.IsNull(matchedOp);
            // X spells no operator, and with no whitespace to skip, the index stays at 2.
            Assert.AreEqual(2, index);
        }

        [Test]
        public void MatchOperator_WithOperatorButInvalidBoundaries_ShouldNotMatch()
        {
            var input = "A ANDD B";
            var index = 2;
            Assert.IsFalse(ParserHelper.MatchOperator(input, ref index, out var matchedOp));
            Assert.IsNull(matchedOp);
            Assert.AreEqual(2, index);
        }

        [Test]
        public void MatchOperator_WithLeadingWhitespace_ShouldSkipWhitespaceAndMatch()
        {
            var input = "A   OR B";
            var index = 2;
            ParserHelper.SkipWhitespace(input, ref index);
            // After the skip the index is 4, and matching OR moves it to 6.
            Assert.IsTrue(ParserHelper.MatchOperator(input, ref index, out var matchedOp));
            Assert.AreEqual("OR", matchedOp);
            Assert.AreEqual(6, index);
        }

        [Test]
        public void MatchOperator_NoOperatorAtIndex_ShouldReturnFalse()
        {
            var input = "A AND B";
            // At 0 the text reads "A A", which spells no operator, so nothing matches.
            var index = 0;
            Assert.IsFalse(ParserHelper.MatchOperator(input, ref index, out var matchedOp));
            Assert.IsNull(matchedOp);
            Assert.AreEqual(0, index);
        }

        [Test]
        public void ParseIdentifier_WithValidIdentifier_ShouldReturnIdentifier()
        {
            var input = "Variable1 AND B";
            var index = 0;
            var identifier = ParserHelper.ParseIdentifier(input, ref index);
            Assert.AreEqual("Variable1", identifier);
            // Scanning stops at the space before AND, so the index equals the name's length, 9.
            Assert.AreEqual(identifier.Length, index);
        }

        [Test]
        public void ParseIdentifier_WithParenthesesImmediatelyAfter_ShouldReturnIdentifier()
        {
            // AND is followed by "(", which is neither a letter nor a digit, so it counts as an
            // operator and the name stops at 1.
            var input = "A AND(B";
            var index = 0;
            var identifier = ParserHelper.ParseIdentifier(input, ref index);
            Assert.AreEqual("A", identifier);
            Assert.AreEqual(1, index);
        }

        [Test]
        public void ParseIdentifier_WithSpecialCharacters_ShouldReturnIdentifier()
        {
            // Underscores and digits are neither operator words nor parentheses, so they stay in
            // the name.
            var input = "Var_123 AND B";
            var index = 0;
            var identifier = ParserHelper.ParseIdentifier(input, ref index);
            Assert.AreEqual("Var_123", identifier);
            Assert.AreEqual(identifier.Length, index);
        }
    }
}
