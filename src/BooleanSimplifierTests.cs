/*
 * Tests for BooleanSimplifier.Simplify that check both the exact shape of the result and its
 * meaning. Format turns a tree into compact text such as AND(A,B) so shapes compare as strings,
 * while Evaluate and Equivalent compare truth tables over every assignment of the signal names.
 * Other tests check that the input tree and its ids stay unchanged, that annotations record merged
 * operators and rules, and that simplifying a result again changes nothing. TRUE, FALSE, 0 and 1
 * in parsed text are signal names, not constants.
 */
using System.Numerics;
using NUnit.Framework;
using Code_Visualisierer.Helpers;
using LogicParser.Models;
using LogicParser.Models.Interfaces;
using LogicParser.Nodes;
using LogicParser.ParserTeil;

[TestFixture]
public class BooleanSimplifierTests
{
    /// <summary>
    /// The parser takes an assignment, so a dummy target Q is prepended; Item2 of the returned
    /// tuple is the expression tree of the right-hand side.
    /// </summary>
    private static LogicNodeBase Parse(string expression)
    {
        return new Parser().Parse("Q := " + expression).Item2;
    }

    /// <summary>
    /// Yields the tree in pre-order: the root first, then each child subtree in order.
    /// </summary>
    internal static IEnumerable<LogicNodeBase> Nodes(LogicNodeBase node) =>
        new[] { node }.Concat(node.Children.SelectMany(Nodes));

    /// <summary>
    /// Constants print with a leading # so a simplifier-produced constant such as #TRUE cannot be
    /// mistaken for a signal named TRUE; any other non-operand node is cast to IOperatorNode and
    /// printed as name(children).
    /// </summary>
    internal static string Format(LogicNodeBase node)
    {
        if (node is BooleanConstantNode c) return c.Value ? "#TRUE" : "#FALSE";
        if (node is IOperandNode operand) return operand.VariableName;
        return ((IOperatorNode)node).OperationName + "(" +
               string.Join(",", node.Children.Select(Format)) + ")";
    }

    /// <summary>
    /// Operands are looked up by exact name, so a name missing from values throws; NOT expects
    /// exactly one child because of Single.
    /// </summary>
    internal static bool Evaluate(LogicNodeBase node, IReadOnlyDictionary<string, bool> values)
    {
        if (node is BooleanConstantNode constant) return constant.Value;
        if (node is IOperandNode operand) return values[operand.VariableName];
        return ((IOperatorNode)node).OperationName switch
        {
            "AND" => node.Children.All(child => Evaluate(child, values)),
            "OR" => node.Children.Any(child => Evaluate(child, values)),
            "NAND" => !node.Children.All(child => Evaluate(child, values)),
            "NOR" => !node.Children.Any(child => Evaluate(child, values)),
            "NOT" => !Evaluate(node.Children.Single(), values),
            _ => throw new InvalidOperationException("Unexpected test operator.")
        };
    }

    /// <summary>
    /// Each integer from 0 to 2^n-1 is one assignment, bit i giving the value of the i-th distinct
    /// name: for names [A,B], bits=2 sets A false and B true. Names come from the original only, so
    /// a name found only in the simplified tree makes Evaluate throw. The cap of 12 names keeps the
    /// loop at 4096 rows or fewer.
    /// </summary>
    internal static void Equivalent(LogicNodeBase original, LogicNodeBase simplified)
    {
        var names = Nodes(original).OfType<IOperandNode>().Select(input => input.VariableName)
            .Distinct(StringComparer.Ordinal).ToArray();
        Assert.That(names.Length, Is.LessThanOrEqualTo(12));
        for (var bits = 0; bits < 1 << names.Length; bits++)
        {
            var values = names.Select((variable, index) => (variable, (bits & (1 << index)) != 0))
                .ToDictionary(pair => pair.variable, pair => pair.Item2, StringComparer.Ordinal);
            Assert.That(Evaluate(simplified, values), Is.EqualTo(Evaluate(original, values)),
                () => "Different truth value: " + Format(original) + " -> " + Format(simplified) + "; assignment=" + bits);
        }
    }

    /// <summary>
    /// The last cases show that NAND and NOR nesting is kept, and that TRUE, FALSE, 0, 1 and
    /// lower-case a stay ordinary signals.
    /// </summary>
    [TestCase("A AND (B AND C)", "AND(A,B,C)")]
    [TestCase("A OR (B OR C)", "OR(A,B,C)")]
    [TestCase("A AND A AND B", "AND(A,B)")]
    [TestCase("A OR A OR B", "OR(A,B)")]
    [TestCase("A AND NOT A", "#FALSE")]
    [TestCase("A OR NOT A", "#TRUE")]
    [TestCase("(A OR NOT A) AND B", "B")]
    [TestCase("(A AND NOT A) OR B", "B")]
    [TestCase("(A AND NOT A) AND B", "#FALSE")]
    [TestCase("(A OR NOT A) OR B", "#TRUE")]
    [TestCase("A AND (A OR B)", "A")]
    [TestCase("A OR (A AND B)", "A")]
    [TestCase("(A AND B) OR (A AND B AND C)", "AND(A,B)")]
    [TestCase("(A OR B) AND (A OR B OR C)", "OR(A,B)")]
    [TestCase("(A AND B) OR (A AND NOT B)", "A")]
    [TestCase("(A OR B) AND (A OR NOT B)", "A")]
    [TestCase("NOT (NOT A AND NOT B)", "OR(A,B)")]
    [TestCase("NOT (NOT A OR NOT B)", "AND(A,B)")]
    [TestCase("(A AND B) OR (B AND A)", "AND(A,B)")]
    [TestCase("(A NAND B) NAND C", "NAND(NAND(A,B),C)")]
    [TestCase("(A NOR B) NOR C", "NOR(NOR(A,B),C)")]
    [TestCase("TRUE AND A", "AND(TRUE,A)")]
    [TestCase("FALSE OR A", "OR(FALSE,A)")]
    [TestCase("0 OR 1", "OR(0,1)")]
    [TestCase("A AND a", "AND(A,a)")]
    public void NamedIdentitiesHaveExpectedShapeAndEquivalentTruthTable(string input, string expected)
    {
        var original = Parse(input);
        var result = BooleanSimplifier.Simplify(original);
        Assert.That(Format(result.Root), Is.EqualTo(expected));
        Equivalent(original, result.Root);
    }

    [Test]
    public void OriginalIdsObjectsNamesAndNegationsRemainUntouched()
    {
        // The tree repeats a NAND block and uses operand names with a colon and a dot.
        var original = Parse("(A NAND B) AND (C AND (B1: Automatik OR X.A)) AND (A NAND B)");
        var nodes = Nodes(original).ToArray();
        var ids = nodes.Select(node => node.Id).ToArray();
        var originalText = Format(original);

        var result = BooleanSimplifier.Simplify(original);

        Assert.That(Format(original), Is.EqualTo(originalText));
        Assert.That(Nodes(original), Is.EqualTo(nodes));
        Assert.That(Nodes(original).Select(node => node.Id), Is.EqualTo(ids));
        // The result must be built only from new node objects, and its ids must be unique.
        Assert.That(Nodes(result.Root).Any(node => nodes.Contains(node)), Is.False);
        var resultIds = Nodes(result.Root).Select(node => node.Id).ToArray();
        Assert.That(resultIds.Distinct().Count(), Is.EqualTo(resultIds.Length));
        Equivalent(original, result.Root);
    }

    [Test]
    public void TwoAndBlocksRecordTwoOriginalOperatorsAndOneRemaining()
    {
        // Two nested ANDs flatten into one; the root annotation lists both source operator ids,
        // and operand annotations carry no rules.
        var result = BooleanSimplifier.Simplify(Parse("A AND (B AND C)"));
        var info = result.Annotations[result.Root];

        Assert.That(info.SourceOperatorIds.Count, Is.EqualTo(2));
        Assert.That(info.ResultOperatorCount, Is.EqualTo(1));
        Assert.That(info.Rules, Does.Contain("Associativity"));
        Assert.That(result.Annotations.Where(pair => pair.Key is IOperandNode)
            .All(pair => pair.Value.Rules.Count == 0), Is.True);
    }

    [Test]
    public void UnchangedBlocksHaveNoReductionMarker()
    {
        var result = BooleanSimplifier.Simplify(Parse("A AND (B OR C)"));
        Assert.That(result.Annotations.Values.All(info => info.Rules.Count == 0), Is.True);
    }

    [Test]
    public void ExplicitDoubleNotIsReducedWithoutMutatingTheInput()
    {
        var original = new NotNode(1);
        var inner = new NotNode(1);
        inner.AddChild(new OperandNode(1, "A"));
        original.AddChild(inner);

        var result = BooleanSimplifier.Simplify(original);

        Assert.That(Format(result.Root), Is.EqualTo("A"));
        Assert.That(result.Annotations[result.Root].SourceOperatorIds.Count, Is.EqualTo(2));
        Assert.That(Format(original), Is.EqualTo("NOT(NOT(A))"));
        Equivalent(original, result.Root);
    }

    [Test]
    public void ConstantsProducedByIdentitiesAreNotConfusedWithSameNamedSignals()
    {
        // A OR NOT A becomes #TRUE and drops out of the AND, leaving the signal FALSE; B AND NOT B
        // becomes #FALSE and drops out of the OR, leaving the two signals.
        var original = Parse("(A OR NOT A) AND FALSE OR (B AND NOT B) OR TRUE");
        var result = BooleanSimplifier.Simplify(original);
        Equivalent(original, result.Root);
        Assert.That(Format(result.Root), Is.EqualTo("OR(FALSE,TRUE)"));
    }

    [Test]
    public void GeneratedTreesHaveIdenticalCompleteTruthTablesAndReachAFixedPoint()
    {
        // A fixed seed makes the 1000 generated trees the same on every run, so a failure can be
        // reproduced.
        var random = new Random(9012026);
        var id = 0;
        var names = new[] { "A", "B", "a", "TRUE", "0" };
        // Builds a random tree of at most the given depth with fresh increasing ids; a branch
        // stops early with chance 1 in 4, kinds 2 and 3 make negated AND and OR, and kind 4 makes
        // a NOT with one child, others get two or three.
        LogicNodeBase Generate(int depth)
        {
            if (depth == 0 || random.Next(4) == 0) return new OperandNode(++id, names[random.Next(names.Length)]);
            var kind = random.Next(5);
            LogicNodeBase result = kind switch
            {
                0 => new AndNode(++id),
                1 => new OrNode(++id),
                2 => new AndNode(++id).Negate(),
                3 => new OrNode(++id).Negate(),
                _ => new NotNode(++id)
            };
            var children = kind == 4 ? 1 : random.Next(2, 4);
            for (var i = 0; i < children; i++) result.AddChild(Generate(depth - 1));
            return result;
        }

        for (var i = 0; i < 1000; i++)
        {
            var original = Generate(4);
            var text = Format(original);
            var once = BooleanSimplifier.Simplify(original);
            Equivalent(original, once.Root);
            Assert.That(Format(original), Is.EqualTo(text));
            // Simplifying again must give the same text, so one call already reaches a fixed
            // point.
            Assert.That(Format(BooleanSimplifier.Simplify(once.Root).Root), Is.EqualTo(Format(once.Root)));
        }
    }

    [Test]
    public void ReportedRealWorldExpressionIsEquivalentForEveryInputCombination()
    {
        var parser = new Parser();
        var original = parser.Parse("QS_M1 := (IS_SG1_1 NAND NOT (IS_SG1_2 OR IS_SG2_1)) AND " +
                                    "((S_DOOR_SG1_OK) AND (S_DOOR_SG2_OK OR S_DOOR_SG3_OK) AND (B1: Automatik))").Item2;
        Equivalent(original, BooleanSimplifier.Simplify(original).Root);
    }
}
