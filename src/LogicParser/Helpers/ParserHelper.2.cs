using LogicParser.Factory;
using LogicParser.Models;
using System;

namespace LogicParser.Helpers
{
    public static class ParserHelper
    {
        /// <summary>
        /// Skips whitespace characters in the input string.
        /// </summary>
        /// <param name="input">The input string to skip whitespace in.</param>
        /// <param name="index"> 
        /// The current position in the input string. This value is updated to point to the next 
        /// non-whitespace character after the method call.
        /// </param>


        public static void SkipWhitespace(string input, ref int index)
        {
            while (index < input.Length && char.IsWhiteSpace(input[index]))
                index++;
        }

        /// <summary>
        /// Determines if the specified index in the input string is the start of an operator.
        /// </summary>
        /// <param name="input">The input string to check for operators.</param>
        /// <param name="index">The index position in the input string to check.</param>
        /// <returns>True if the index represents an operator; otherwise, false.</returns>
        public static bool IsOperator(string input, int index)
        {
            return MatchOperator(input, ref index, out _);
        }

        /// <summary>
        /// Case-insensitive, whole-word match at index after whitespace. It advances index only on
        /// success, but whitespace is skipped even on failure.
        /// </summary>
        public static bool MatchOperator(string input, ref int index, out string matchedOp)
        {
            SkipWhitespace(input, ref index);
            int op_index = index;
            // Order matters: "AND" is tried before "NAND", but the boundary check stops "AND" from
            // matching inside "NAND", so both are still found.
            string[] operators = new string[] { ParserSymboles.AND, ParserSymboles.OR, ParserSymboles.NOT, ParserSymboles.NAND, ParserSymboles.NOR};

            foreach (var candidate in operators)
            {
                int opLength = candidate.Length;

                if (op_index + opLength <= input.Length &&
                    input.Substring(op_index, opLength).ToUpper() == candidate &&
                    IsOperatorBoundariesValid(input, op_index, opLength))
                {
                    index += opLength;
                    matchedOp = candidate;
                    return true;
                }
            }

            matchedOp = null;
            return false;
        }

        /// <summary>
        /// A word is an operator only when no letter or digit touches it on either side, so "ORDER"
        /// or "SENSOR" are not read as OR.
        /// </summary>
        private static bool IsOperatorBoundariesValid(string input, int index, int opLength)
        {
            bool validStart = index == 0 || !char.IsLetterOrDigit(input[index - 1]);
            bool validEnd = index + opLength == input.Length || !char.IsLetterOrDigit(input[index + opLength]);
            return validStart && validEnd;
        }


        /// <summary>
        /// Identifies and parses variables within the input logical expression string.
        /// </summary>
        /// <param name="input">The input string containing the logical expressions for variable segmentation.</param>
        /// <param name="index">The current position in the input string (passed by reference).</param>
        /// <returns>Returns the next variable string.</returns>
        public static string ParseIdentifier(string input, ref int index)
        {
            SkipWhitespace(input, ref index);
            int op_index = index;

            // IsOperator takes index by value, so testing here never moves the scan position.
            while (index < input.Length && !IsOperator(input, index) && input[index] != ParserSymboles.BracketOpen && input[index] != ParserSymboles.BracketClose)
            {
                index++;
            }

            // Empty when the scan stops at once, for example on ')' or an operator where a name
            // was expected.
            if (op_index == index)
            {
                throw new Exception($"Variable or identifier expected at position {index}");
            }

            return input.Substring(op_index, index - op_index).Trim();
        }
    }
}
