/*
 * Result of a source-mapped parse: the output name, the root of the tree, and a read-only view of
 * a map from each node to its span in the original text.
 */
using System.Collections.ObjectModel;

namespace LogicParser.Models;

public sealed class ParsedLogicExpression
{
    internal ParsedLogicExpression(string outputName, LogicNodeBase root, Dictionary<LogicNodeBase, SourceRange> ranges)
    {
        OutputName = outputName;
        RootNode = root;
        SourceRanges = new ReadOnlyDictionary<LogicNodeBase, SourceRange>(ranges);
    }

    public string OutputName { get; }
    public LogicNodeBase RootNode { get; }
    public IReadOnlyDictionary<LogicNodeBase, SourceRange> SourceRanges { get; }
}
