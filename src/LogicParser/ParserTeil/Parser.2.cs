using LogicParser.Builders;
using LogicParser.Helpers;
using LogicParser.Models;
using LogicParser.Nodes;
using System;
using System.Collections.Generic;

namespace LogicParser.ParserTeil
{
    /// <summary>
    /// Verarbeitet wissenschaftliche logische Ausdrücke.
    /// </summary>
    public class Parser
    {
        /// <summary>
        /// Shared across one parser instance: every operand and operator node takes the next id
        /// from here, so ids stay unique across all Parse calls on the same instance.
        /// </summary>
        private int idCounter = 1;


        /// <summary>
        /// Parses a logical expression into a structured output.
        /// </summary>
        /// <param name="expression">
        /// The input logical expression to be parsed.
        /// </param>
        /// <returns>
        /// A tuple of the output name and the root node of the parsed expression.
        /// </returns>

        private static readonly string[] separator = new[] { "=>" };

        /// <summary>
        /// Expects "Name =&gt; expression"; only the first two "=&gt;"-separated parts are used, so
        /// any text after a second "=&gt;" is ignored.
        /// </summary>
        public (string OutputName, LogicNodeBase RootNode) Parse(string expression)
        {

            if (string.IsNullOrWhiteSpace(expression))
                throw new ArgumentException("Input expression cannot be null or empty.");

            // RemoveEmptyEntries means an input starting with "=>" yields the expression as
            // parts[0] and fails the length check instead of producing an empty output name.
            string[] parts = expression.Split(separator, StringSplitOptions.RemoveEmptyEntries);
            if (parts.Length < 2)
                throw new Exception($"The expression must contain a '{separator[0]}' to separate the output name.");

            string outputName = parts[0].Trim();
            string logicalExpression = parts[1].Trim();

            try
            {
                int pos = 0;
                LogicNodeBase rootNode = ParseExpression(logicalExpression, ref pos);

                // ParseExpression only stops at something it cannot consume; anything left after
                // trailing whitespace (for example a stray ")") is an error rather than silently
                // dropped.
                ParserHelper.SkipWhitespace(logicalExpression, ref pos);

                if (pos < logicalExpression.Length)
                    throw new Exception($"Unexpected character '{logicalExpression[pos]}' at position {pos}.");

                return (outputName, rootNode);
            }
            catch (Exception ex)
            {
                // Prefixes the output name so that errors raised for one spreadsheet column can be
                // traced back to it; the inner exception is kept.
                throw new Exception($"Error parsing output '{outputName}': {ex.Message}", ex);
            }
        }

        /// <summary>
        /// Decomposes an expression into a tree structure according to the logical operations it contains.
        /// </summary>
        /// <param name="input">The input string representing the logical expression to parse.</param>
        /// <param name="index">The current position in the input string (passed by reference).</param>
        /// <returns>A root <see cref="LogicNodeBase"/> node representing the parsed expression.</returns>
        private LogicNodeBase ParseExpression(string input, ref int index)
        {
            // Operands and the OR/NOR operators between them, in source order; operators[i] joins
            // nodes[i] and nodes[i + 1].
            List<LogicNodeBase> nodes = new List<LogicNodeBase>();
            List<string> operators = new List<string>();

            nodes.Add(ParseTerm(input, ref index));

            string op;
            // Lowest precedence level: terms (AND/NAND chains) are separated by OR or NOR. Any
            // other operator matched here ends the loop and is rewound below.
            while (ParserHelper.MatchOperator(input, ref index, out op) &&
                   (op.Equals(ParserSymboles.OR) || op.Equals(ParserSymboles.NOR)))
            {
                string currentOperator = op; // Speichern des aktuellen Operators

                operators.Add(currentOperator);

                // Repeats of the same operator ("A OR OR B") are swallowed; a following NOT is
                // rewound so ParseFactor can read it; any other operator right after is rejected.
                while (true)
                {
                    if (ParserHelper.MatchOperator(input, ref index, out var nextop))
                    {
                        if (nextop.Equals(currentOperator))
                            continue;

                        if (nextop.Equals(ParserSymboles.NOT))
                        {
                            index -= nextop.Length;
                            break;
                        }

                        throw new Exception($"Different operators '{currentOperator}' and '{nextop}' cannot be used consecutively at position {index} after {input[index - 1]}.");
                    }
                    break;
                }
                nodes.Add(ParseTerm(input, ref index));
            }

            // MatchOperator already advanced past an operator that does not belong to this level
            // (for example AND, or NOT after an operand); stepping back lets the caller see it.
            // When op is null, nothing was consumed.
            if (op != null)
                index -= op.Length; 
            // A single term is returned unwrapped so that no one-child operator nodes are built.
            return operators.Count > 0 ? TreeBuilder.BuildTree(nodes, operators, ref idCounter) : nodes[0];
        }

        /// <summary>
        /// Analyses an expression that only contains 'AND' operations and builds a subtree.
        /// </summary>
        /// <param name="input">The input string for parsing.</param>
        /// <param name="index">The current position in the input string (passed by reference).</param>
        /// <returns>A <see cref="LogicNodeBase"/> node representing the parsed term.</returns>
        private LogicNodeBase ParseTerm(string input, ref int index)
        {
            // Same scheme as ParseExpression one precedence level higher: factors separated by AND
            // or NAND, so "A OR B AND C" groups as A OR (B AND C).
            List<LogicNodeBase> nodes = new List<LogicNodeBase>();
            List<string> operators = new List<string>();

            nodes.Add(ParseFactor(input, ref index));

            string op;
            while (ParserHelper.MatchOperator(input, ref index, out op) && (op.Equals(ParserSymboles.AND) || op.Equals(ParserSymboles.NAND)))
            {
                string currentOperator = op; // Speichern des aktuellen Operators
                operators.Add(currentOperator);

                while (true)
                {
                    if (ParserHelper.MatchOperator(input, ref index, out var nextop))
                    {
                        if (nextop.Equals(currentOperator))
                            continue;

                        if (nextop.Equals(ParserSymboles.NOT))
                        {
                            index -= nextop.Length;
                            break;
                        }

                        throw new Exception($"Different operators '{currentOperator}' and '{nextop}' cannot be used consecutively at position {index} after {input[index - 1]}.");
                    }
                    break;
                }
                nodes.Add(ParseFactor(input, ref index));
            }

            // Rewinds an OR/NOR (or other operator) so the enclosing ParseExpression can match it.
            if (op != null)
                index -= op.Length; 
            return operators.Count > 0 ? TreeBuilder.BuildTree(nodes, operators, ref idCounter) : nodes[0];
        }

        /// <summary>
        /// Checks whether the next statement is a 'NOT' or simple statement and thus builds a node with the right configuration for this.
        /// </summary>
        /// <param name="input">The input string for parsing.</param>
        /// <param name="index">The current position in the input string (passed by reference).</param>
        /// <returns>A <see cref="LogicNodeBase"/> node representing the parsed term.</returns>
        private LogicNodeBase ParseFactor(string input, ref int index)
        {
            // Reaching the end here means an operator had no right operand, as in "A AND".
            ParserHelper.SkipWhitespace(input, ref index);
            if (index >= input.Length)
                throw new Exception($"Unexpected end of input at position {index}, expected an operand or operator after {input[Math.Max(0, index - 1)..index]}.");

            // Only NOT is handled at factor level. Any other operator word has no operand before
            // it, so "AND A" is rejected; a lone "AND" still ends in the end-of-input error.
            if (ParserHelper.MatchOperator(input, ref index, out var token) && token.Equals(ParserSymboles.NOT))
                return ParseNotFactor(input, ref index);
            if (token != null && !string.IsNullOrWhiteSpace(input[index..]))
                throw new Exception($"Unexpected operator '{token}' at position {index - token.Length}, expected an operand.");

            return ParsePrimary(input, ref index);
        }

        /// <summary>
        /// A expression is parsed after the negation is detected and the node is built accordingly  - including its subnodes
        /// </summary>
        /// <param name="input">The input string for parsing.</param>
        /// <param name="index">The current position in the input string (passed by reference).</param>
        /// <returns>A <see cref="LogicNodeBase"/> node representing the parsed term.</returns>
        private LogicNodeBase ParseNotFactor(string input, ref int index)
        {
            ParserHelper.SkipWhitespace(input, ref index);
            if (index >= input.Length)
                throw new Exception($"Unexpected end of input after 'NOT' at position {index} after {input[index - 1]}, expected an operand.");

            // Recursion through ParseFactor allows stacked negation: "NOT NOT A" negates twice.
            var operand = ParseFactor(input, ref index);
            // Negate may return a different node (OperandNode wraps itself in a NotNode, NotNode
            // unwraps its child) or the same node with its operator flipped. A new NotNode takes the
            // operand's id and moves the operand to the next id, which is skipped here.
            var negated = operand.Negate();
            if (negated is NotNode)
                idCounter++;
            return negated;
        }

        /// <summary>
        /// Identifies a simple statement or steps down a level and uses the <see cref="ParseExpression"/> method to evaluate a subtree 
        /// </summary>
        /// <param name="input">The input string for parsing.</param>
        /// <param name="index">The current position in the input string (passed by reference).</param>
        /// <returns>A <see cref="LogicNodeBase"/> node representing the parsed term.</returns>
        private LogicNodeBase ParsePrimary(string input, ref int index)
        {
            ParserHelper.SkipWhitespace(input, ref index);
            if (index >= input.Length)
                throw new Exception($"Unexpected end of input at position {index} after {input[index - 1]}, expected an operand or '(' .");

            // A bracket restarts at the lowest precedence level, so its content is grouped as a
            // unit.
            if (input[index] == ParserSymboles.BracketOpen)
            {
                index++;
                var node = ParseExpression(input, ref index);

                // Both ParseExpression and ParseTerm rewind unconsumed operators, so index points
                // to the first character that is not part of the inner expression; it must be ')'.
                if (index >= input.Length)
                    throw new Exception($"Expected closing '{ParserSymboles.BracketClose}' for '{ParserSymboles.BracketOpen}' at position {index - 1}, but reached end of input.");

                if (input[index] != ParserSymboles.BracketClose)
                    throw new Exception($"Expected closing '{ParserSymboles.BracketClose}' at position {index} after {input[index - 1]}, found '{input[index]}' instead.");

                index++;
                return node;
            }

            return ParseVariableOrConstant(input, ref index);
        }

        /// <summary>
        /// Identifies and builds nodes for simple statements - in this circumstance a operand-node with a unique id and given name.
        /// </summary>
        /// <param name="input">The input string for parsing.</param>
        /// <param name="index">The current position in the input string (passed by reference).</param>
        /// <returns>A <see cref="LogicNodeBase"/> node representing the parsed term.</returns>
        private LogicNodeBase ParseVariableOrConstant(string input, ref int index)
        {
            try
            {
                // The identifier runs until the next operator word or bracket, so names may
                // contain spaces, such as "Motor 1 running".
                string variableName = ParserHelper.ParseIdentifier(input, ref index);
                return new OperandNode(idCounter++, variableName);
            }
            catch (Exception ex)
            {
                throw new Exception($"Error parsing identifier at position {index} after {input[Math.Max(0, index - 1)..index]}: {ex.Message}", ex);
            }
        }
    }

}
