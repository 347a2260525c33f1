/*
 * Checks how Parser.Parse and ParserHelper.ParseIdentifier fail on malformed input, matching a
 * fragment of each exception message. NUnit's Assert.Throws demands the exact exception type. Most
 * cases therefore require a plain System.Exception rather than a subclass, while empty input must
 * raise ArgumentException. One case shows that runs of the same operator are accepted rather than
 * rejected.
 */
using NUnit.Framework;
using System;
using LogicParser.Nodes;
using LogicParser.Helpers;
using LogicParser.ParserTeil;

namespace LogicParser.Tests
{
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

        [Test]
        public void Parse_IncompleteAndExpression_ThrowsExceptionWithMessage()
        {
            string expression = "OUTPUT := A AND";

            // The input ends right after the operator, so the right operand is missing.
            var ex = Assert.Throws<Exception>(() => { _parser.Parse(expression); }, "Parsing an incomplete AND expression should throw an Exception.");

            Assert.IsTrue(ex.Message.Contains("Unexpected end of input"), "Exception message should indicate unexpected end of input.");
        }

        [Test]
        public void Parse_ExpressionWithoutAssignmentSeparator_ThrowsException()
        {
            string expression = "A AND B";

            var ex = Assert.Throws<Exception>(() => { _parser.Parse(expression); }, "Parsing an expression without ':=' should throw an Exception.");

            Assert.IsTrue(ex.Message.Contains("The expression must contain a ':=' to separate the output name"), "Exception message should indicate the missing assignment separator.");
        }

        /// <summary>
        /// Both '=&gt;' and a bare '=' are refused with the same message as a missing separator, so
        /// only ':=' counts as the assignment.
        /// </summary>
        [TestCase("OUTPUT => A AND B")]
        [TestCase("OUTPUT = A AND B")]
        public void Parse_ObsoleteOrIncompleteAssignmentSeparator_ThrowsException(string expression)
        {
            Assert.That(Assert.Throws<Exception>(() => { _parser.Parse(expression); }).Message, Does.Contain("The expression must contain a ':='"));
        }

        [Test]
        public void ParseIdentifier_WithEmptyString_ShouldThrowException()
        {
            // ParseIdentifier takes the position by ref. At index 0 of an empty string there is
            // nothing to read, and the message must report position 0.
            string input = "";
            int index = 0;

            Assert.IsTrue(Assert.Throws<Exception>(() => { ParserHelper.ParseIdentifier(input, ref index); }).Message.Contains("Variable or identifier expected at position 0"), "ParseIdentifier should throw an exception when the input string is empty.");
        }

        [Test]
        public void Parse_DifferentConsecutiveOperators_ThrowsException()
        {
            // Two different operators back to back are an error, unlike the repeated identical
            // operators accepted in Parse_MultipleIdenticalOperators_ParsesSuccessfully.
            string expression = "OUTPUT := A AND OR B";

            var ex = Assert.Throws<Exception>(() => { _parser.Parse(expression); }, "Parsing an expression with different consecutive operators should throw an Exception.");

            Assert.IsTrue(ex.Message.Contains("Different operators 'AND' and 'OR' cannot be used consecutively"), "Exception message should indicate different consecutive operators.");
        }

        [Test]
        public void Parse_MissingOperandAfterNot_ThrowsException()
        {
            // A NOT at the very end gets its own message naming NOT, which differs from the plain
            // end-of-input text.
            string expression = "OUTPUT := A AND NOT";

            var ex = Assert.Throws<Exception>(() => { _parser.Parse(expression); }, "Parsing an expression with 'NOT' missing an operand should throw an Exception.");

            Assert.IsTrue(ex.Message.Contains("Unexpected end of input after 'NOT'"), "Exception message should indicate missing operand after 'NOT'.");
        }

        [Test]
        public void Parse_MissingClosingParenthesis_ThrowsException()
        {
            // The parenthesis opened before B is never closed.
            string expression = "OUTPUT := A AND (B OR C";

            var ex = Assert.Throws<Exception>(() => { _parser.Parse(expression); }, "Parsing an expression with a missing closing parenthesis should throw an Exception.");

            Assert.IsTrue(ex.Message.Contains("Expected closing ')'"), "Exception message should indicate missing closing parenthesis.");
        }

        [Test]
        public void Parse_OnlyOperatorWithoutOperand_ThrowsException()
        {
            // An operator with no operands must report the same end-of-input text as a trailing
            // AND.
            string expression = "OUTPUT := AND";

            var ex = Assert.Throws<Exception>(() => { _parser.Parse(expression); }, "Parsing an expression with only an operator without operands should throw an Exception.");

            Assert.IsTrue(ex.Message.Contains("Unexpected end of input"), "Exception message should indicate unexpected end of input.");
        }

        [Test]
        public void Parse_MultipleIdenticalOperators_ParsesSuccessfully()
        {
            // Runs of the same operator, here four ANDs and two ORs, are accepted. Only the output
            // name is asserted, not the shape of the tree.
            string expression = "OUTPUT := A AND AND AND AND B OR OR C";

            (string OutputName, Models.LogicNodeBase RootNode) = _parser.Parse(expression);

            Assert.AreEqual(ExpectedOutputName, OutputName);
        }

        [Test]
        public void Parse_EmptyInput_ThrowsArgumentException()
        {
            string expression = "";

            var ex = Assert.Throws<ArgumentException>(() => { _parser.Parse(expression); }, "Parsing an empty input should throw an ArgumentException.");
            // This is exact equality, so any change to the message text fails the test.
            Assert.AreEqual("Input expression cannot be null or empty.", ex.Message);
        }
    }
}
