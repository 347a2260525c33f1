/*
 * A text span given by start and length. Merge turns any set of spans into sorted spans that do
 * not overlap.
 */
namespace LogicParser.Models;

public readonly record struct SourceRange(int Start, int Length)
{
    public int End => Start + Length;

    public static IReadOnlyList<SourceRange> Merge(IEnumerable<SourceRange> ranges)
    {
        var merged = new List<SourceRange>();
        foreach (var range in ranges.Where(range => range.Length > 0).OrderBy(range => range.Start).ThenBy(range => range.End))
        {
            // Touching spans join as well as overlapping ones, so (0,3) and (3,2) become (0,5).
            // Zero-length spans were dropped by the filter above.
            if (merged.Count > 0 && range.Start <= merged[^1].End)
            {
                var previous = merged[^1];
                merged[^1] = new SourceRange(previous.Start, Math.Max(previous.End, range.End) - previous.Start);
                continue;
            }

            merged.Add(range);
        }

        return merged;
    }
}
