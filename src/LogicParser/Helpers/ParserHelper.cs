/*
 * Scans a logic expression string by position. It skips whitespace, recognizes the words AND, OR,
 * NOT, NAND and NOR in any letter case when no letter or digit touches them on either side, and
 * reads identifiers up to the next operator or parenthesis. The matching and reading methods take
 * the position by ref and leave it past what they consumed, so callers can chain them over one
 * shared index.
 */
namespace LogicParser.Helpers;

public static class ParserHelper
{
    public static void SkipWhitespace(string input, ref int index)
    {
        while (index < input.Length && char.IsWhiteSpace(input[index]))
        {
            index++;
        }
    }

    public static bool IsOperator(string input, int index)
    {
        // The index is a copy here, so the caller's position never moves, even when an operator
        // matches.
        return MatchOperator(input, ref index, out _);
    }

    public static bool MatchOperator(string input, ref int index, out string matchedOp)
    {
        SkipWhitespace(input, ref index);

        var start = index;
        var supportedOperators = new[] { "AND", "OR", "NOT", "NAND", "NOR" };

        foreach(var op in supportedOperators)
        {
            var length = op.Length;

            // Words are tried in array order and the first fit wins. The boundary check rejects
            // "ORDER" even though its first two letters spell OR, because a letter follows them.
            if (start + length <= input.Length &&
                input.Substring(start, length).ToUpper() == op &&
                IsOperatorBoundariesValid(input, start, length))
            {
                index += length;
                matchedOp = op;
                return true;
            }
        }

        // The index is not restored, so after a failed match it still sits past any whitespace
        // that was skipped above.
        matchedOp = null;
        return false;
    }

    private static bool IsOperatorBoundariesValid(string input, int index, int opLength)
    {
        var isStartValid = index == 0 || !char.IsLetterOrDigit(input[index - 1]);
        var isEndValid = index + opLength == input.Length || !char.IsLetterOrDigit(input[index + opLength]);
        return isStartValid && isEndValid;
    }


    public static string ParseIdentifier(string input, ref int index)
    {
        SkipWhitespace(input, ref index);
        var start = index;

        // IsOperator looks past whitespace, so the loop stops on the space before an operator
        // word. Spaces inside a name such as "My Var" are kept, and only the ends are trimmed.
        while (index < input.Length && !IsOperator(input, index) && input[index] != '(' && input[index] != ')')
        {
            index++;
        }

        if (start == index)
        {
            throw new Exception($"Variable or identifier expected at position {index}");
        }

        return input.Substring(start, index - start).Trim();
    }
}
