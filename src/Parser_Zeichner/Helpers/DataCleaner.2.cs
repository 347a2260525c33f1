using System;
using System.Collections.Generic;
using System.IO;
using System.Text.RegularExpressions;

namespace Parser_Zeichner.Helpers
{
    /// <summary>
    /// Provides methods for cleaning and textual normalisation of input and output values for logical networks in PLC programmes.
    /// </summary>
    public class DataCleaner
    {
        private readonly HashSet<string> _blacklist;

        public DataCleaner()
        {
            // Exact cell values, case-insensitive, that stand for no logic at all.
            _blacklist = new HashSet<string>(StringComparer.OrdinalIgnoreCase)
            {
                "NOP", "EIN", "OFF", "ON"
            };
        }

        /// <summary>
        /// Cleans an input value by removing content in brackets, specific patterns like 'OFF', and unnecessary whitespace and non convertable words.
        /// </summary>
        /// <param name="value">The input value to clean.</param>
        /// <returns>The cleaned input value string or an empty string if the input or value is empty or matches a blacklisted keyword.</returns>
        public string CleanInputValue(string value)
        {
            if (string.IsNullOrEmpty(value) || _blacklist.Contains(value))
                return string.Empty;

            // Order matters: bracket and "(*I…)"/"(*O…)" comments are removed before the I\d+
            // removal, so digits inside them do not leave fragments.
            value = Regex.Replace(value, @"\[[^\]]*\]", "").Trim();
            value = Regex.Replace(value, @"\(\*I[^)]*\)", "").Trim();
            value = Regex.Replace(value, @"\(\*O[^)]*\)", "").Trim();
            value = Regex.Replace(value, @"\bOFF\b", "", RegexOptions.IgnoreCase); // To ignore predetermined output values
            // IM\d+ must run before I\d+; otherwise "IM12" would lose only "I12"-style parts and
            // leave "M".
            value = Regex.Replace(value, @"IM\d+", "", RegexOptions.IgnoreCase); // To ignore variables
            value = Regex.Replace(value, @":", "").Trim(); // To ignore Tabel Places
            value = Regex.Replace(value, @"\s+", " "); // Keine mehrfachen Leerzeichen im Inputsignal
            value = Regex.Replace(value, @"I\d+", "", RegexOptions.IgnoreCase); // Hardware-No
            // NOP or ON drops the whole rest of the text, not just the word.
            value = Regex.Replace(value, @"\bNOP\b.*", "", RegexOptions.IgnoreCase).Trim(); // no operation
            value = Regex.Replace(value, @"\bON\b.*", "", RegexOptions.IgnoreCase).Trim(); // always on

            return value;
        }

        /// <summary>
        /// Cleans an output name by removing content in brackets and unnecessary whitespace.
        /// </summary>
        /// <param name="outputName">The output name to clean.</param>
        /// <returns>The cleaned output name string.</returns>
        /// <exception cref="InvalidDataException">Thrown when the output name is null or empty.</exception>
        public string CleanOutputName(string outputName)
        {
            if (string.IsNullOrEmpty(outputName))
                throw new InvalidDataException("The output cannot be null or empty.");

            outputName = Regex.Replace(outputName, @"\[[^\]]*\]", "").Trim();
            return outputName;
        }
    }
}
