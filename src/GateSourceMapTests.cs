/*
 * Checks that ParseWithSourceMap returns the same output name and tree as Parse, and records a
 * span of the original text for each node reachable from the root. Each span is cut out and
 * reparsed, and it must give back exactly the subtree it is keyed by. Other cases fix the exact
 * spelling of parentheses and negation, separate spans for repeated operands, spans for
 * intermediate nodes made from mixed operators, and independence from later parses. A last case
 * checks range merging. Formatting and node walking come from BooleanSimplifierTests helpers.
 */
using NUnit.Framework;
using LogicParser.Models;
using LogicParser.Models.Interfaces;
using LogicParser.ParserTeil;

[TestFixture]
public class GateSourceMapTests
{
    [TestCase("Q := A AND B")]
    [TestCase("\r\n OUT := \r\n (A AND (B OR A)) AND NOT (C OR D)\r\n")]
    [TestCase("Q := A AND B NAND C OR D NOR E")]
    [TestCase("Q := NOT NOT (A OR B)")]
    [TestCase("Q := NOT A")]
    [TestCase("Q := NOT (A NAND B)")]
    [TestCase(" :=A:=B AND C")]
    [TestCase("Q := (🚪_Tür AND (Input.A OR B1: Automatik))")]
    public void DetailedParsingPreservesTheTreeAndMapsEveryReachableNode(string expression)
    {
        var simple = new Parser().Parse(expression);
        var mapped = new Parser().ParseWithSourceMap(expression);

        Assert.That(mapped.OutputName, Is.EqualTo(simple.Item1));
        Assert.That(BooleanSimplifierTests.Format(mapped.RootNode),
            Is.EqualTo(BooleanSimplifierTests.Format(simple.Item2)));

        var reachable = BooleanSimplifierTests.Nodes(mapped.RootNode).ToArray();
        // Equivalence fails both when a reachable node has no range and when the map holds a node
        // that is not in the tree.
        Assert.That(mapped.SourceRanges.Keys, Is.EquivalentTo(reachable));

        foreach (var node in reachable)
        {
            var range = mapped.SourceRanges[node];
            Assert.That(range.Start, Is.GreaterThanOrEqualTo(0));
            Assert.That(range.End, Is.LessThanOrEqualTo(expression.Length));

            // The cut text is wrapped as an assignment to a placeholder output, the form every
            // test expression uses, before it is reparsed.
            var source = expression.Substring(range.Start, range.Length);
            Assert.That(source, Is.Not.Empty);
            Assert.That(
                BooleanSimplifierTests.Format(new Parser().Parse("TMP := " + source).Item2),
                Is.EqualTo(BooleanSimplifierTests.Format(node)),
                "The marked source must reparse to the exact selected subtree.");
        }
    }

    [Test]
    public void NestedGroupsAndOutputNegationHaveExactOriginalSpellingAndParentheses()
    {
        const string expression = "\r\n OUT := \r\n (A AND (B OR A)) AND NOT (C OR D)\r\n";

        var parsed = new Parser().ParseWithSourceMap(expression);

        string Text(string shape)
        {
            // Single throws when no mapped node, or more than one, formats to the shape, so each
            // shape asked for here must be unique in this tree.
            var node = parsed.SourceRanges.Keys.Single(node => BooleanSimplifierTests.Format(node) == shape);
            var range = parsed.SourceRanges[node];
            return expression.Substring(range.Start, range.Length);
        }

        Assert.That(Text("OR(B,A)"), Is.EqualTo("(B OR A)"));
        Assert.That(Text("AND(A,OR(B,A))"), Is.EqualTo("(A AND (B OR A))"));
        // The NOT over an OR group is expected as one NOR node, and its span takes in the NOT
        // keyword and both parentheses.
        Assert.That(Text("NOR(C,D)"), Is.EqualTo("NOT (C OR D)"));

        // The root span leaves out the output assignment and the surrounding line breaks and
        // spaces.
        var root = parsed.SourceRanges[parsed.RootNode];
        Assert.That(expression.Substring(root.Start, root.Length),
            Is.EqualTo("(A AND (B OR A)) AND NOT (C OR D)"));
    }

    [Test]
    public void RepeatedIdenticalOperandsKeepDifferentPositionsAndDoNotMatchTheOutputName()
    {
        const string expression = "A := (A AND B) OR (C AND A)";
        var parsed = new Parser().ParseWithSourceMap(expression);

        var operands = parsed.SourceRanges
            .Where(pair => pair.Key is IOperandNode { VariableName: "A" })
            .Select(pair => pair.Value)
            .OrderBy(range => range.Start)
            .ToArray();

        Assert.That(operands, Has.Length.EqualTo(2));
        // "A := (" is six characters, so the first operand sits at index 6 and the second at 25.
        // The output name at index 0 is not counted.
        Assert.That(operands[0].Start, Is.EqualTo(6));
        Assert.That(operands[1].Start, Is.EqualTo(25));
        Assert.That(operands[0].Length, Is.EqualTo(1));
        Assert.That(operands[1].Length, Is.EqualTo(1));
    }

    [Test]
    public void MixedOperatorsAlsoMapIntermediateNodesCreatedByTheTreeBuilder()
    {
        const string expression = "Q := A AND B NAND C";
        var parsed = new Parser().ParseWithSourceMap(expression);

        // The span of the AND group built inside the NAND chain must stop before the NAND
        // operator.
        var groupedAnd = parsed.SourceRanges.Keys.Single(node => BooleanSimplifierTests.Format(node) == "AND(A,B)");
        var range = parsed.SourceRanges[groupedAnd];

        Assert.That(expression.Substring(range.Start, range.Length), Is.EqualTo("A AND B"));
    }

    [Test]
    public void ASecondParseDoesNotInvalidateTheFirstSourceMap()
    {
        var parser = new Parser();
        var first = parser.ParseWithSourceMap("Q := A AND (B OR C)");
        // The copy is a separate dictionary, so any later change to the first map would show up as
        // a difference.
        var snapshot = first.SourceRanges.ToDictionary(pair => pair.Key, pair => pair.Value);

        parser.ParseWithSourceMap("R := D OR E");
        parser.Parse("S := A");

        Assert.That(first.SourceRanges, Is.EquivalentTo(snapshot));
    }

    [Test]
    public void RangeMergingPreservesGapsAndRemovesDuplicateOverlappingAndAdjacentRanges()
    {
        // Ranges are (start, length). Sorted, [2,4) and its duplicate overlap [3,6), giving [2,6),
        // and adjacent [6,7) extends this to (2,5). [8,11) stays separate because index 7 is a
        // gap.
        var merged = SourceRange.Merge([
            new SourceRange(8, 3),
            new SourceRange(2, 2),
            new SourceRange(3, 3),
            new SourceRange(6, 1),
            new SourceRange(2, 2)
        ]);

        Assert.That(merged, Is.EqualTo(new[]
        {
            new SourceRange(2, 5),
            new SourceRange(8, 3)
        }));
    }
}
