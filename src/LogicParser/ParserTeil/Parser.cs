/*
 * Recursive-descent parser for text of the form "name := expression". OR and NOR bind loosest, AND
 * and NAND bind tighter, and NOT and parenthesized groups sit above named operands. Parse splits
 * off the output name and drives ParseExpression, ParseTerm, ParseFactor and ParsePrimary over one
 * shared index, building operator nodes through the tree builder. ParseWithSourceMap runs the same
 * parse with tracking switched on, so each level records the trimmed span it consumed. It then
 * walks the finished tree to give every reachable node a range in the full input string.
 */
using LogicParser.Builders;
using LogicParser.Factory;
using LogicParser.Helpers;
using LogicParser.Models;
using LogicParser.Nodes;

namespace LogicParser.ParserTeil;

public class Parser
{
    /// <summary>
    /// Next node id. It is never reset, so ids keep rising across parses on the same instance.
    /// </summary>
    private int idCounter = 1;
    /// <summary>
    /// A node returned through several levels is captured again at each one, so the outermost
    /// capture wins. A parenthesized group therefore ends up with a span that includes its
    /// parentheses.
    /// </summary>
    private readonly Dictionary<LogicNodeBase, SourceRange> sourceRanges = new();
    private static readonly string[] separator = [":="]; 
    /// <summary>
    /// True only while ParseWithSourceMap runs, so plain Parse calls skip Capture's work.
    /// </summary>
    private bool trackSources;
    /// <summary>
    /// Position in the full input where the trimmed text after ":=" begins. It is added to every
    /// captured span.
    /// </summary>
    private int sourceOffset;

    public ParsedLogicExpression ParseWithSourceMap(string expression)
    {
        sourceRanges.Clear();
        sourceOffset = 0;
        trackSources = true;
        try
        {
            var searchStart = 0;
            var assignmentCount = 0;

            while (searchStart <= (expression?.Length ?? 0))
            {
                // For null input, every index stays at zero, so the loop exits at once and Parse
                // raises its own argument error.
                var assignmentIndex = expression?.IndexOf(":=", searchStart, StringComparison.Ordinal) ?? -1;
                if (assignmentIndex < 0)
                {
                    assignmentIndex = expression?.Length ?? 0;
                }

                // Only non-empty pieces between separators are counted, matching Split with
                // RemoveEmptyEntries, so the second one counted is the same text Parse uses as
                // parts[1]. Example: for "Y := A AND B", "Y " counts first and the piece from 4 to
                // 12 counts second.
                if (assignmentIndex > searchStart && ++assignmentCount == 2)
                {
                    // Leading whitespace is skipped because Parse trims parts[1]. In the example,
                    // the offset moves from 4 to 5, so "A" maps to 5.
                    sourceOffset = searchStart;
                    while (sourceOffset < assignmentIndex && char.IsWhiteSpace(expression![sourceOffset]))
                    {
                        sourceOffset++;
                    }

                    break;
                }

                if (assignmentIndex == (expression?.Length ?? 0))
                {
                    break;
                }

                // Steps over the two-character separator.
                searchStart = assignmentIndex + 2;
            }

            var (outputName, root) = Parse(expression);
            var reachable = new Dictionary<LogicNodeBase, SourceRange>();
            // Post-order walk. Nodes the tree builder made inside a mixed chain were never
            // captured, so they take the span from their first child's start to their last child's
            // end. In "A AND B NAND C", the inner AND covers "A AND B".
            Collect(root);
            return new ParsedLogicExpression(outputName, root, reachable);

            SourceRange Collect(LogicNodeBase node)
            {
                var children = node.Children.Select(Collect).ToArray();
                if (!sourceRanges.TryGetValue(node, out var range))
                {
                    var start = children.Min(child => child.Start);
                    var end = children.Max(child => child.End);
                    range = new SourceRange(start, end - start);
                }

                // Only nodes reachable from the root are returned. Spans recorded for nodes
                // dropped along the way, such as the NotNode cancelled in "NOT NOT A", are left
                // out.
                reachable.Add(node, range);
                return range;
            }
        }
        finally
        {
            // Runs even when parsing throws, so later plain Parse calls record nothing and no
            // nodes stay held here.
            trackSources = false;
            sourceRanges.Clear();
        }
    }

    /// <summary>
    /// Records the span a node was read from, without surrounding whitespace. Example: with offset
    /// 5, the slice "  A " from 3 to 7 trims to 5 to 6 and is stored as (10,1).
    /// </summary>
    private void Capture(LogicNodeBase node, string input, int start, int end)
    {
        if (!trackSources)
        {
            return;
        }

        while (start < end && char.IsWhiteSpace(input[start]))
        {
            start++;
        }

        while (end > start && char.IsWhiteSpace(input[end - 1]))
        {
            end--;
        }

        sourceRanges[node] = new SourceRange(sourceOffset + start, end - start);
    }
    
    public (string OutputVar, LogicNodeBase Root) Parse(string expression)
    {

        if (string.IsNullOrWhiteSpace(expression))
            throw new ArgumentException("Input expression cannot be null or empty.");

        // Split the expression into output name and logic expression
        var parts = expression.Split(separator, StringSplitOptions.RemoveEmptyEntries);
        // A missing name, as in ":= A", leaves one piece and fails here. Pieces after the second
        // are not read, so "Y := A := B" parses only "A".
        if (parts.Length < 2)
            throw new Exception("The expression must contain a '" + separator[0] + "' to separate the output name.");

        var outputName = parts[0].Trim(); // Extract output name
        var logicExpression = parts[1].Trim(); // Extract logic expression

        try
        {
            var index = 0;
            var root = ParseExpression(logicExpression, ref index);

            ParserHelper.SkipWhitespace(logicExpression, ref index);

            // Anything left over, such as the ")" in "A)", did not fit the grammar.
            if (index < logicExpression.Length)
            {
                throw new Exception($"Unexpected character '{logicExpression[index]}' at position {index}.");
            }

            return (outputName, root); // Return both outputName and the parsed logic structure
        }
        catch (Exception ex)
        {
            // The message gains the output name, and the caught exception is kept as the inner
            // exception.
            throw new Exception($"Error parsing output '{outputName}': {ex.Message}", ex);
        }
    }

    /// <summary>
    /// Loosest level: terms joined by OR or NOR. On return, the index sits on the first word it did
    /// not take, or just past the text it read.
    /// </summary>
    private LogicNodeBase ParseExpression(string input, ref int index)
    {
        var start = index;
        var operands = new List<LogicNodeBase>();
        var operators = new List<string>();

        var node = ParseTerm(input, ref index);
        operands.Add(node);
        string op;
        
        while (ParserHelper.MatchOperator(input, ref index, out op) && (op.Equals("OR") || op.Equals("NOR")))
        {
            var primaryOperator = op;
            operators.Add(op);

            //Accepts a doubled operator. If there are 2 different operators after each other e.g "input OR AND input", it fails.
            while (ParserHelper.MatchOperator(input, ref index, out op))
            {
                if (op.Equals(primaryOperator))
                {
                    continue;
                }
                else if (op.Equals("NOT"))
                {
                    // NOT starts the next operand, so it is handed back to ParseTerm, and "A OR
                    // NOT B" becomes OR(A, NOT B).
                    index = index - op.Length;
                    break;
                }
                else
                {
                    throw new Exception($"Different operators '{primaryOperator}' and '{op}' cannot be used consecutively at position {index} after {input[index - 1]}.");
                }
            }
            
            var rightNode = ParseTerm(input, ref index);
            operands.Add(rightNode);
        }

        // A word this level does not use was already consumed by the match, so the index moves
        // back to its start for the caller to see. That word may be a stray NOT, which makes Parse
        // report its N in "A NOT B". When nothing matched, op is null and only skipped whitespace
        // stays consumed.
        if (op != null)
        {
            index -= op.Length;
        }

        // A single term passes through, so no extra node or id is spent. A run of one repeated
        // operator becomes one node with all operands. Mixed operators chain to the left, so "A OR
        // B NOR C" gives NOR(OR(A,B),C).
        var result = operators.Count == 0
            ? operands[0]
            : TreeBuilder.BuildTree(operands, operators, ref idCounter);
        // The start is where this call began, so the span covers every term read here.
        Capture(result, input, start, index);
        return result;
    }


    /// <summary>
    /// Same scheme one level tighter: factors joined by AND or NAND, so "A OR B AND C" groups as
    /// OR(A, AND(B,C)).
    /// </summary>
    private LogicNodeBase ParseTerm(string input, ref int index)
    {
        var start = index;
        var operands = new List<LogicNodeBase>();
        var operators = new List<string>();

        operands.Add(ParseFactor(input, ref index));
        string op;

        while (ParserHelper.MatchOperator(input, ref index, out op) && (op.Equals("AND") || op.Equals("NAND")))
        {
            var primaryOperator = op;
            operators.Add(op);
            // Accepts a doubled operator. If there are 2 different operators after each other e.g "input AND OR input", it fails.
            while (ParserHelper.MatchOperator(input, ref index, out op))
            {
                if (op.Equals(primaryOperator))
                {

                    continue;
                }
                else if (op.Equals("NOT"))
                {
                    index = index - op.Length;
                    break;
                }
                else
                {
                    throw new Exception($"Different operators '{primaryOperator}' and '{op}' cannot be used consecutively at position {index} after {input[index - 1]}.");
                }
            }
            var rightNode = ParseFactor(input, ref index);
            operands.Add(rightNode);
        }

        // The word moved back here is usually OR or NOR, which ParseExpression then matches again.
        if (op != null)
        {
            index -= op.Length;
        }

        var result = operators.Count == 0
            ? operands[0]
            : TreeBuilder.BuildTree(operands, operators, ref idCounter);
        Capture(result, input, start, index);
        return result;
    }


    private LogicNodeBase ParseFactor(string input, ref int index)
    {
        var start = index;

        // skips space at the beginning (e.g. NOT A AND B)
        ParserHelper.SkipWhitespace(input, ref index);

        // Reached when an operator has no right operand, as in "A AND".
        if (index >= input.Length)
        {
            throw new Exception($"Unexpected end of input at position {index}, expected an operand or operator after {input[Math.Max(0, index - 1)..index]}.");
        }

        // The span captured for a negated factor starts before the NOT keyword, so it includes it.
        if (ParserHelper.MatchOperator(input, ref index, out var op) && op.Equals("NOT"))
        {
            var negated = ParseNotFactor(input, ref index);
            Capture(negated, input, start, index);
            return negated;
        }

        // Any other operator word has no operand before it, so "AND A" is rejected rather than read
        // as "A". A lone "AND" still ends in the end-of-input error below.
        if (op != null && !string.IsNullOrWhiteSpace(input[index..]))
        {
            throw new Exception($"Unexpected operator '{op}' at position {index - op.Length}, expected an operand.");
        }

        var primary = ParsePrimary(input, ref index);
        Capture(primary, input, start, index);
        return primary;
    }

    // NOT in advance like "NOT A AND B" or "NOT (A AND B)"
    private LogicNodeBase ParseNotFactor(string input, ref int index)
    {
        ParserHelper.SkipWhitespace(input, ref index);
        if (index >= input.Length)
        {
            throw new Exception($"Unexpected end of input after 'NOT' at position {index} after {input[index - 1]}, expected an operand.");
        }

        // The result depends on the factor: an operand becomes a new NotNode, AND and OR flip to
        // NAND and NOR in place, and a NotNode gives back its child, so "NOT NOT A" reduces to A.
        var negated = ParseFactor(input, ref index).Negate();
        // Negating an operand wraps it in a NotNode that takes the operand's id, and the operand
        // moves to the next id; that id is skipped so no later node shares it.
        if (negated is NotNode)
        {
            // Example: A is made with id 4 and the counter goes to 5. Negating gives the NotNode
            // id 4 and A id 5, so the counter moves on to 6.
            idCounter++;
        }

        return negated;
    }

    private LogicNodeBase ParsePrimary(string input, ref int index)
    {
        ParserHelper.SkipWhitespace(input, ref index);
        if (index >= input.Length)
        {
            throw new Exception($"Unexpected end of input at position {index} after {input[index - 1]}, expected an operand or '(' .");
        }

        // A group restarts at the loosest level, so parentheses override precedence. The inner
        // node is returned without a wrapper.
        if (input[index] == '(')
        {
            index++;
            var groupedNode = ParseExpression(input, ref index);

            // The inner ParseExpression stops at the first text it cannot use, which must be the
            // closing parenthesis.
            if (index >= input.Length)
            {
                throw new Exception($"Expected closing ')' for '(' at position {index - 1}, but reached end of input.");
            }

            if (input[index] != ')')
            {
                throw new Exception($"Expected closing ')' at position {index} after {input[index - 1]}, found '{input[index]}' instead.");
            }

            index++;
            return groupedNode;
        }

        return ParseVariableOrConstant(input, ref index);
    }

    private LogicNodeBase ParseVariableOrConstant(string input, ref int index)
    {
        try
        {
            // Each operand takes the next id. A failure is rewrapped with the position here and
            // wrapped again by Parse with the output name.
            var identifier = ParserHelper.ParseIdentifier(input, ref index);
            return new OperandNode(idCounter++, identifier);
        }
        catch (Exception ex)
        {
            throw new Exception($"Error parsing identifier at position {index} after {input[Math.Max(0, index - 1)..index]}: {ex.Message}", ex);
        }
    }
    
}
