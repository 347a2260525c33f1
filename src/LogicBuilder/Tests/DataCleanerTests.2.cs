/*
 * NUnit tests for the text rules of DataCleaner. CleanInputValue turns null, empty and certain
 * keyword values into empty text, and removes bracketed groups, tokens such as IM12345 or I2,
 * colons and extra whitespace. CleanOutputName drops square-bracket groups and trims. Each test
 * feeds in one string and compares the exact result, so spacing in the expected values matters:
 * removed pieces must not leave double spaces or whitespace at the edges.
 */
using System;
using NUnit.Framework;
using Parser_Zeichner.Helpers;


namespace LogicBuilder.Tests
{
    [TestFixture]
    public class DataCleanerTests
    {
        /// <summary>
        /// Setup creates this again before every test.
        /// </summary>
        private DataCleaner _dataCleaner;

        [SetUp]
        public void Setup()
        {
            _dataCleaner = new DataCleaner();
        }

        [Test]
        public void CleanInputValue_ShouldReturnEmptyString_WhenValueIsNullOrEmpty()
        {
            // Arrange
            string input = null;

            // Act & Assert
            var result = _dataCleaner.CleanInputValue(input);
            // Null must map to string.Empty, not to null.
            Assert.AreEqual(string.Empty, result);
            // The empty string goes through the same path and must come back as string.Empty too.
            result = _dataCleaner.CleanInputValue(string.Empty);
            Assert.AreEqual(string.Empty, result);
        }

        /// <summary>
        /// The four keywords are matched regardless of letter case, and a value that is exactly one
        /// of them becomes empty.
        /// </summary>
        [TestCase("NOP")]
        [TestCase("EIN")]
        [TestCase("OFF")]
        [TestCase("ON")]
        [TestCase("nop")]
        [TestCase("Ein")]
        [TestCase("off")]
        [TestCase("On")]
        public void CleanInputValue_ShouldReturnEmptyString_WhenValueIsInBlacklist_IgnoringCase(string input)
        {
            // Act
            var result = _dataCleaner.CleanInputValue(input);

            // Assert
            Assert.AreEqual(string.Empty, result);
        }



        /// <summary>
        /// Only NOP and ON are tested as a leading word: followed by other text they still empty
        /// the whole value, so the appended " This is a String" is discarded too.
        /// </summary>
        [TestCase("NOP")]
        [TestCase("ON")]
        [TestCase("nop")]
        [TestCase("On")]
        public void CleanInputValue_ShouldReturnEmptyString_WhenValue_NOP_OR_ON_IgnoringCase(string input)
        {
            // Act
            var result = _dataCleaner.CleanInputValue(input + " This is a String");

            // Assert
            Assert.AreEqual(string.Empty, result);
        }



        [Test]
        public void CleanInputValue_ShouldRemoveSquareBracketsContent()
        {
            // Arrange
            var input = "This is a [test] string";
            // Removing [test] leaves two spaces, which must collapse to one: "a [test] string"
            // becomes "a string".
            var expected = "This is a string";

            // Act
            var result = _dataCleaner.CleanInputValue(input);

            // Assert
            Assert.AreEqual(expected, result);
        }

        [Test]
        public void CleanInputValue_ShouldRemoveMultipleSquareBracketsContent()
        {
            // Arrange
            var input = "This is a [test] string with [multiple] brackets";
            // Every square-bracket group is removed, not just the first, and each gap collapses to
            // a single space.
            var expected = "This is a string with brackets";

            // Act
            var result = _dataCleaner.CleanInputValue(input);

            // Assert
            Assert.AreEqual(expected, result);
        }

        [Test]
        public void CleanInputValue_ShouldRemoveParenthesesContentWithI()
        {
            // Arrange
            var input = "This is a (*I13 test) string";
            var expected = "This is a string";

            // Act
            var result = _dataCleaner.CleanInputValue(input);

            // Assert
            Assert.AreEqual(expected, result);
        }

        [Test]
        public void CleanInputValue_ShouldNotRemoveParenthesesContentWithoutI()
        {
            // Arrange
            var input = "This is a (test) string";
            var expected = "This is a (test) string";

            // Act
            var result = _dataCleaner.CleanInputValue(input);

            // Assert
            Assert.AreEqual(expected, result);
        }

        [Test]
        public void CleanInputValue_ShouldRemoveWordOFF_WhenPartOfAnotherWord()
        {
            // Arrange
            var input = "This is a OFFICE string";
            // OFF inside OFFICE is not treated as the keyword, so a word that merely contains a
            // listed keyword is left untouched.
            var expected = "This is a OFFICE string";

            // Act
            var result = _dataCleaner.CleanInputValue(input);

            // Assert
            Assert.AreEqual(expected, result);
        }

        [Test]
        public void CleanInputValue_ShouldRemoveIMFollowedByNumbers_AndTrimResult()
        {
            // Arrange
            var input = "The code is IM12345 and needs to be cleaned";
            // IM followed by digits is removed as a token, and the two spaces around it collapse
            // to one.
            var expected = "The code is and needs to be cleaned";

            // Act
            var result = _dataCleaner.CleanInputValue(input);

            // Assert
            Assert.AreEqual(expected, result);
        }

        [Test]
        public void CleanInputValue_ShouldRemoveIFollowedByNumbers()
        {
            // Arrange
            var input = "Version I2";
            // After I2 is removed the leftover trailing space is trimmed, leaving just Version.
            var expected = "Version";

            // Act
            var result = _dataCleaner.CleanInputValue(input);

            // Assert
            Assert.AreEqual(expected, result);
        }

        [Test]
        public void CleanInputValue_ShouldRemoveColons_AndTrim()
        {
            // Arrange
            var input = "This is a : string with : colons:";
            // Every colon is removed, including the trailing one, and the spaces around them
            // collapse: "a : string" becomes "a string".
            var expected = "This is a string with colons";

            // Act
            var result = _dataCleaner.CleanInputValue(input);

            // Assert
            Assert.AreEqual(expected, result);
        }

        [Test]
        public void CleanInputValue_ShouldReduceMultipleSpacesToSingleSpace()
        {
            // Arrange
            var input = "This    is   a    string";
            // Runs of three or four spaces each shrink to one.
            var expected = "This is a string";

            // Act
            var result = _dataCleaner.CleanInputValue(input);

            // Assert
            Assert.AreEqual(expected, result);
        }

        [Test]
        public void CleanInputValue_ShouldHandleCarriageReturnAndNewLine()
        {
            // Arrange
            var input = "This\r\nis\r\na\r\nstring";
            // Each \r\n pair becomes exactly one space, not two.
            var expected = "This is a string";

            // Act
            var result = _dataCleaner.CleanInputValue(input);

            // Assert
            Assert.AreEqual(expected, result);
        }

        [Test]
        public void CleanInputValue_ShouldNotAlterString_WhenNoPatternsMatch()
        {
            // Arrange
            var input = "This is a clean string without any patterns";
            var expected = "This is a clean string without any patterns";

            // Act
            var result = _dataCleaner.CleanInputValue(input);

            // Assert
            Assert.AreEqual(expected, result);
        }

        [Test]
        public void CleanOutputName_ShouldThrowInvalidDataException_WhenOutputNameIsNull()
        {
            string outputName = null;
            // A null output name raises System.IO.InvalidDataException, whereas CleanInputValue
            // returns empty for null.
            Assert.Throws<System.IO.InvalidDataException>(() => this._dataCleaner.CleanOutputName(outputName));
        }

        [Test]
        public void CleanOutputName_ShouldRemoveSquareBracketsContent()
        {
            // Arrange
            string input = "Output [Instanz]";
            // The bracket group and the space before it are both gone; no trailing space may
            // remain.
            string expectedOutput = "Output";

            // Act
            string result = _dataCleaner.CleanOutputName(input);

            // Assert
            Assert.AreEqual(expectedOutput, result);
        }

        [Test]
        public void CleanOutputName_ShouldTrimWhitespace()
        {
            // Arrange
            string input = "   Output   ";
            // Spaces on both sides are removed and nothing inside the name changes.
            string expectedOutput = "Output";

            // Act
            string result = _dataCleaner.CleanOutputName(input);

            // Assert
            Assert.AreEqual(expectedOutput, result);
        }

        [Test]
        public void CleanOutputName_ShouldHandleMultipleSquareBrackets()
        {
            // Arrange
            string input = "Output [First] [Second]";
            // Both groups are removed, and the spaces between and before them are trimmed away.
            string expectedOutput = "Output";

            // Act
            string result = _dataCleaner.CleanOutputName(input);

            // Assert
            Assert.AreEqual(expectedOutput, result);
        }

        [Test]
        public void CleanOutputName_ShouldNotAlterString_WhenNoSquareBrackets()
        {
            // Arrange
            string input = "CleanOutputName";
            string expectedOutput = "CleanOutputName";

            // Act
            string result = _dataCleaner.CleanOutputName(input);

            // Assert
            Assert.AreEqual(expectedOutput, result);
        }
    }
}
