/*
 * Tests DataCleaner's two text normalisers. CleanInputValue maps null, empty or blacklisted values
 * to an empty string. Otherwise it strips bracketed and certain parenthesised fragments,
 * letter-and-digit codes and colons, then collapses whitespace and line breaks into single spaces.
 * CleanOutputName rejects null with InvalidDataException, removes square-bracket content and trims
 * the result.
 */
using NUnit.Framework;
using System;
using Parser_Zeichner.Helpers;

namespace LogicBuilder.Tests
{
    [TestFixture]
    public class DataCleanerTests
    {
        /// <summary>
        /// Replaced by a new instance in Setup before each test; the null! initialiser only
        /// silences the nullable warning until then.
        /// </summary>
        private DataCleaner _dataCleaner = null!;

        [SetUp]
        public void Setup()
        {
            _dataCleaner = new DataCleaner();
        }

        #region CleanInputValue Tests

        /// <summary>
        /// Null and empty input both return string.Empty rather than throwing; the "!" only
        /// suppresses the compiler's nullable warning so null can be passed.
        /// </summary>
        [Test]
        public void CleanInputValue_ShouldReturnEmptyString_WhenValueIsNullOrEmpty()
        {
            // Arrange
            string? input = null;

            // Act
            var result = _dataCleaner.CleanInputValue(input!);

            // Assert
            Assert.AreEqual(string.Empty, result);

            // Arrange
            input = string.Empty;

            // Act
            result = _dataCleaner.CleanInputValue(input);

            // Assert
            Assert.AreEqual(string.Empty, result);
        }

        /// <summary>
        /// Each value matches a blacklist entry as the whole input, in any letter case, and the
        /// entire result becomes empty.
        /// </summary>
        [TestCase("NOP")]
        [TestCase("EIN")] 
        [TestCase("OFF")]
        [TestCase("ON")]
        [TestCase("nop")] // Lowercase
        [TestCase("Ein")] // Mixed Case
        [TestCase("off")] // Lowercase
        [TestCase("On")] // Mixed Case
        public void CleanInputValue_ShouldReturnEmptyString_WhenValueIsInBlacklist_IgnoringCase(string input)
        {
            // Arrange
            // Liste ist: NOP, OFF, EIN, ON

            // Act
            var result = _dataCleaner.CleanInputValue(input);

            // Assert
            Assert.AreEqual(string.Empty, result);
        }

        /// <summary>
        /// For NOP and ON, even a value that merely starts with the word followed by other text is
        /// expected to be emptied completely, in any case.
        /// </summary>
        [TestCase("NOP")]
        [TestCase("ON")] 
        [TestCase("nop")]
        [TestCase("On")]
        public void CleanInputValue_ShouldReturnEmptyString_WhenValue_NOP_OR_ON_IgnoringCase(string input)
        {
            // Arrange
            // Liste ist: NOP, OFF, EIN, ON

            // Act
            var result = _dataCleaner.CleanInputValue($"{input} This is a String");

            // Assert
            Assert.AreEqual(string.Empty, result);
        }

        /// <summary>
        /// The bracketed word and one of its surrounding spaces disappear, so "a [test] string"
        /// becomes "a string" with a single space.
        /// </summary>
        [Test]
        public void CleanInputValue_ShouldRemoveSquareBracketsContent()
        {
            // Arrange
            var input = "This is a [test] string";

            // Act
            var result = _dataCleaner.CleanInputValue(input);

            // Assert
            Assert.AreEqual("This is a string", result);
        }

        [Test]
        public void CleanInputValue_ShouldRemoveMultipleSquareBracketsContent()
        {
            // Arrange
            var input = "This is a [test] string with [multiple] brackets";

            // Act
            var result = _dataCleaner.CleanInputValue(input);

            // Assert
            Assert.AreEqual("This is a string with brackets", result);
        }

        /// <summary>
        /// A parenthesised group such as "(*I13 test)" is removed whole, including the text after
        /// the code inside it.
        /// </summary>
        [Test]
        public void CleanInputValue_ShouldRemoveParenthesesContentWithI()
        {
            // Arrange
            var input = "This is a (*I13 test) string";

            // Act
            var result = _dataCleaner.CleanInputValue(input);

            // Assert
            Assert.AreEqual("This is a string", result);
        }

        /// <summary>
        /// Plain "(test)" survives unchanged, so removal of a parenthesised group depends on what
        /// it contains, not on the parentheses alone.
        /// </summary>
        [Test]
        public void CleanInputValue_ShouldNotRemoveParenthesesContentWithoutI()
        {
            // Arrange
            var input = "This is a (test) string";

            // Act
            var result = _dataCleaner.CleanInputValue(input);

            // Assert
            Assert.AreEqual("This is a (test) string", result);
        }

        /// <summary>
        /// OFF is not removed when it is only part of a longer word, so "OFFICE" stays intact.
        /// </summary>
        [Test]
        public void CleanInputValue_ShouldRemoveWordOFF_WhenPartOfAnotherWord()
        {
            // Arrange  
            var input = "This is a OFFICE string";

            // Act
            var result = _dataCleaner.CleanInputValue(input);

            // Assert
            Assert.AreEqual("This is a OFFICE string", result);
        }

        /// <summary>
        /// "IM12345" is removed and the resulting double space collapses, leaving "is and".
        /// </summary>
        [Test]
        public void CleanInputValue_ShouldRemoveIMFollowedByNumbers_AndTrimResult()
        {
            // Arrange
            var input = "The code is IM12345 and needs to be cleaned";

            // Act
            var result = _dataCleaner.CleanInputValue(input);

            // Assert
            Assert.AreEqual("The code is and needs to be cleaned", result);
        }

        /// <summary>
        /// "I2" at the end is removed and the trailing space trimmed, leaving only "Version".
        /// </summary>
        [Test]
        public void CleanInputValue_ShouldRemoveIFollowedByNumbers()
        {
            // Arrange
            var input = "Version I2";

            // Act
            var result = _dataCleaner.CleanInputValue(input);

            // Assert
            Assert.AreEqual("Version", result);
        }

        /// <summary>
        /// Every colon is removed, including the last character, and the spaces left around the
        /// removed colons collapse, so the result ends in "colons" with no trailing space.
        /// </summary>
        [Test]
        public void CleanInputValue_ShouldRemoveColons_AndTrim()
        {
            // Arrange
            var input = "This is a : string with : colons:";

            // Act
            var result = _dataCleaner.CleanInputValue(input);

            // Assert
            Assert.AreEqual("This is a string with colons", result);
        }

        [Test]
        public void CleanInputValue_ShouldReduceMultipleSpacesToSingleSpace()
        {
            // Arrange
            var input = "This    is   a    string";

            // Act
            var result = _dataCleaner.CleanInputValue(input);

            // Assert
            Assert.AreEqual("This is a string", result);
        }

        /// <summary>
        /// Each CRLF pair becomes one space rather than two.
        /// </summary>
        [Test]
        public void CleanInputValue_ShouldHandleCarriageReturnAndNewLine()
        {
            // Arrange
            var input = "This\r\nis\r\na\r\nstring";

            // Act
            var result = _dataCleaner.CleanInputValue(input);

            // Assert
            Assert.AreEqual("This is a string", result);
        }

        [Test]
        public void CleanInputValue_ShouldNotAlterString_WhenNoPatternsMatch()
        {
            // Arrange
            var input = "This is a clean string without any patterns";

            // Act
            var result = _dataCleaner.CleanInputValue(input);

            // Assert
            Assert.AreEqual("This is a clean string without any patterns", result);
        }

        #endregion CleanInputValue Tests

        #region CleanOutputName Tests

        /// <summary>
        /// Unlike CleanInputValue, which returns empty for null, CleanOutputName must throw
        /// System.IO.InvalidDataException when given null.
        /// </summary>
        [Test]
        public void CleanOutputName_ShouldThrowInvalidDataException_WhenOutputNameIsNull()
        {
            // Arrange
            string? outputName = null;

            // Act & Assert
            Assert.Throws<System.IO.InvalidDataException>(() => _dataCleaner.CleanOutputName(outputName!));
        }

        /// <summary>
        /// The bracket content and the space before it are gone, leaving exactly "Output" with no
        /// trailing space.
        /// </summary>
        [Test]
        public void CleanOutputName_ShouldRemoveSquareBracketsContent()
        {
            // Arrange
            var outputName = "Output [Instanz]";

            // Act
            var result = _dataCleaner.CleanOutputName(outputName);

            // Assert
            Assert.AreEqual("Output", result);
        }

        [Test]
        public void CleanOutputName_ShouldTrimWhitespace()
        {
            // Arrange
            var outputName = "   Output   ";

            // Act
            var result = _dataCleaner.CleanOutputName(outputName);

            // Assert
            Assert.AreEqual("Output", result);
        }

        /// <summary>
        /// Both bracket groups and the spaces between them are removed, leaving only "Output".
        /// </summary>
        [Test]
        public void CleanOutputName_ShouldHandleMultipleSquareBrackets()
        {
            // Arrange
            var outputName = "Output [First] [Second]";

            // Act
            var result = _dataCleaner.CleanOutputName(outputName);

            // Assert
            Assert.AreEqual("Output", result);
        }

        /// <summary>
        /// A name without brackets or surrounding whitespace must come back unchanged.
        /// </summary>
        [Test]
        public void CleanOutputName_ShouldNotAlterString_WhenNoSquareBrackets()
        {
            // Arrange
            var outputName = "CleanOutputName";

            // Act
            var result = _dataCleaner.CleanOutputName(outputName);

            // Assert
            Assert.AreEqual("CleanOutputName", result);
        }

        #endregion CleanOutputName Tests
    }
}
