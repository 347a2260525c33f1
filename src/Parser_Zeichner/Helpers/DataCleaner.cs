using System.IO;
using System.Text.RegularExpressions;

namespace Parser_Zeichner.Helpers
{
    /// <summary>
    /// Provides methods to clean input and output values by trimming unwanted characters.
    /// </summary>
    public class DataCleaner
    {
        private readonly HashSet<string> _blacklist;

        /// <summary>
        /// Initializes a new instance of the <see cref="DataCleaner"/> class.
        /// </summary>
        public DataCleaner()
        {
            _blacklist = new HashSet<string>(StringComparer.OrdinalIgnoreCase)
            {
                "NOP",
                "EIN",
                "OFF",
                "ON"
            };
        }

        /// <summary>
        /// Cleans an input value by removing unwanted characters and patterns.
        /// </summary>
        /// <param name="value">The input value to clean.</param>
        /// <returns>The cleaned input value.</returns>
        public string CleanInputValue(string value)
        {
            // Only an exact whole-cell match on the blacklist (any case) is dropped here; "ON" or
            // "OFF" inside a longer value is removed by the patterns below.
            if (string.IsNullOrEmpty(value) || _blacklist.Contains(value))
                return string.Empty;

            // Order matters: markers and tags go first, then NOP/ON truncate the rest. Example:
            // "[x] E12 (*I5) ON foo" becomes "E12". An empty result is skipped by the caller.
            value = Regex.Replace(value, @"\[[^\]]*\]", "").Trim(); // Remove content within square brackets
            value = Regex.Replace(value, @"\(\*I[^)]*\)", "").Trim(); // Remove (*I1) until (*I1000)
            value = Regex.Replace(value, @"\(\*O[^)]*\)", "").Trim(); // Remove (*O1) until (*O1000)
            value = Regex.Replace(value, @"\bOFF\b", "", RegexOptions.IgnoreCase); // Remove "OFF" (case-insensitive)
            value = Regex.Replace(value, @"IM\d+", "", RegexOptions.IgnoreCase); // Remove "IM" followed by numbers
            value = Regex.Replace(value, @":", "").Trim(); // Remove colons
            value = Regex.Replace(value, @"\s+", " "); // Collapse multiple spaces into one
            // No word boundary, so "I" plus digits is also removed inside a longer token.
            value = Regex.Replace(value, @"I\d+", "", RegexOptions.IgnoreCase); // Remove "I" followed by numbers
            value = Regex.Replace(value, @"\bNOP\b.*", "", RegexOptions.IgnoreCase).Trim(); // Remove "NOP" and everything after
            value = Regex.Replace(value, @"\bON\b.*", "", RegexOptions.IgnoreCase).Trim(); // Remove "ON" and everything after

            return value;
        }

        /// <summary>
        /// Cleans an output name by removing unwanted characters and patterns.
        /// </summary>
        /// <param name="outputName">The output name to clean.</param>
        /// <returns>The cleaned output name.</returns>
        public string CleanOutputName(string outputName)
        {
            // This throws InvalidDataException; ExtractData catches it and rethrows it wrapped, so
            // one empty name cell stops the whole extraction.
            if (string.IsNullOrEmpty(outputName))
                throw new InvalidDataException("The output cannot be null or empty.");

            return Regex.Replace(outputName, @"\[[^\]]*\]", "").Trim(); // Remove content within square brackets
        }
    }
}
