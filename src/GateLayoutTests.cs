/*
 * Checks GateLayoutCalculator's geometry and LogicDrawer's output against rules derived from the
 * parsed tree. Signature serialises a tree before and after work to show that neither layout nor
 * drawing alters it. ValidateLayout walks the layout recursively, checking port order, alignment
 * and spacing, while ExpectedGates and ExpectedCircles count from the tree the rectangles and
 * ellipses a drawing must contain. The routing tests draw single LineDrawer connections and check
 * the chain of segments.
 */
using System.Linq;
using System.Windows.Controls;
using System.Windows.Shapes;
using NUnit.Framework;
using Code_Visualisierer;
using LogicParser.Models;
using LogicParser.ParserTeil;
using LogicZeichner.Config;

[TestFixture, Apartment(System.Threading.ApartmentState.STA)]
public class GateLayoutTests
{
    /// <summary>
    /// Builds Id:name(children) recursively, using the variable name for operands and the operation
    /// name for operators; any change to ids, names, child order or structure changes the string.
    /// </summary>
    static string Signature(LogicNodeBase node) =>
        $"{node.Id}:{(node is LogicParser.Models.Interfaces.IOperandNode leaf ? leaf.VariableName : ((LogicParser.Models.Interfaces.IOperatorNode)node).OperationName)}" +
        $"({string.Join(",", node.Children.Select(Signature))})";

    /// <summary>
    /// For each child: the layout child must wrap the same node object at the same index, and input
    /// offsets must strictly increase within 0..Height. For children not drawn inline, the child's
    /// vertical centre must sit on its port, each child gate must start at least VerticalSpacing
    /// below the previous gate's bottom, and it must end inside the parent.
    /// </summary>
    static void ValidateLayout(GateLayout layout, DrawConfig config)
    {
        // Negative infinity lets the first child pass the ordering and spacing checks whatever its
        // offset.
        double lastInput = double.NegativeInfinity;
        double lastGateBottom = double.NegativeInfinity;
        for (int i = 0; i < layout.Children.Count; i++)
        {
            Assert.That(layout.Children[i].Node, Is.SameAs(layout.Node.Children[i]));
            Assert.That(layout.InputOffsets[i], Is.GreaterThan(lastInput));
            Assert.That(layout.InputOffsets[i], Is.InRange(0, layout.Height));
            lastInput = layout.InputOffsets[i];

            if (!GateLayoutCalculator.IsInlineInput(layout.Children[i].Node))
            {
                Assert.That(layout.ChildTopOffsets[i] + layout.Children[i].Height / 2,
                    Is.EqualTo(layout.InputOffsets[i]).Within(0.000001));
                Assert.That(layout.ChildTopOffsets[i], Is.GreaterThanOrEqualTo(lastGateBottom + config.Spacing.VerticalSpacing));
                Assert.That(layout.ChildTopOffsets[i] + layout.Children[i].Height, Is.LessThanOrEqualTo(layout.Height + 0.000001));
                lastGateBottom = layout.ChildTopOffsets[i] + layout.Children[i].Height;
            }
            ValidateLayout(layout.Children[i], config);
        }
    }

    [TestCase("QS_M1 := (IS_SG1_1 NAND NOT (IS_SG1_2 OR IS_SG2_1)) AND ((S_DOOR_SG1_OK) AND (S_DOOR_SG2_OK OR S_DOOR_SG3_OK) AND (B1: Automatik))")]
    [TestCase("Q := (A OR B) AND C")]
    [TestCase("Q := A AND (B OR (C NAND (D OR E)))")]
    [TestCase("Q := NOT A OR ((B AND C) NOR (D AND E))")]
    public void SubtreesAlignWithTheirPortsWithoutOverlapping(string expression)
    {
        var parsed = new Parser().Parse(expression);
        string before = Signature(parsed.Root);
        var config = new DrawConfig();

        // The signature is rechecked after Calculate, so computing the layout must leave the
        // parsed tree untouched.
        ValidateLayout(GateLayoutCalculator.Calculate(parsed.Root, config), config);
        Assert.That(Signature(parsed.Root), Is.EqualTo(before));
    }

    /// <summary>
    /// An operator counts one rectangle plus those of its non-inline children, and operands count
    /// none; for (A OR B) AND C this gives 2 if the OR is not inline.
    /// </summary>
    static int ExpectedGates(LogicNodeBase node) => node is LogicParser.Models.Interfaces.IOperandNode
        ? 0
        : 1 + node.Children.Where(child => !GateLayoutCalculator.IsInlineInput(child)).Sum(ExpectedGates);

    /// <summary>
    /// Counts one circle for a NAND or NOR gate itself and one for each NOT child whatever its
    /// inlining, recursing only into other non-inline children; NOT children are counted but not
    /// descended into.
    /// </summary>
    static int ExpectedCircles(LogicNodeBase node)
    {
        if (node is LogicParser.Models.Interfaces.IOperandNode) return 0;
        return (((LogicParser.Models.Interfaces.IOperatorNode)node).OperationName is "NAND" or "NOR" ? 1 : 0)
            + node.Children.Sum(child => child is LogicParser.Nodes.NotNode ? 1
                : GateLayoutCalculator.IsInlineInput(child) ? 0 : ExpectedCircles(child));
    }

    [TestCase("QS_M1 := (IS_SG1_1 NAND NOT (IS_SG1_2 OR IS_SG2_1)) AND ((S_DOOR_SG1_OK) AND (S_DOOR_SG2_OK OR S_DOOR_SG3_OK) AND (B1: Automatik))")]
    [TestCase("Q := NOT A OR (B NAND C)")]
    [TestCase("Q := NOT A")]
    public void RenderingPreservesTheTreeGateCountAndAllNegations(string expression)
    {
        var parsed = new Parser().Parse(expression);
        string before = Signature(parsed.Root);
        int expectedGates = ExpectedGates(parsed.Root);
        int expectedCircles = ExpectedCircles(parsed.Root);
        var canvas = new Canvas();

        new LogicDrawer(canvas, new DrawConfig())
        {
            X = 0,
            Y = 0,
            IsRoot = true,
            OutputLabel = parsed.OutputVar,
        }.DrawLogic(parsed.Root);

        Assert.That(Signature(parsed.Root), Is.EqualTo(before));
        // Gate bodies are expected as Rectangles and negation marks as Ellipses, one per counted
        // gate and circle.
        Assert.That(canvas.Children.OfType<Rectangle>().Count(), Is.EqualTo(expectedGates));
        Assert.That(canvas.Children.OfType<Ellipse>().Count(), Is.EqualTo(expectedCircles));
    }

    /// <summary>
    /// A diagonal offset needs three segments, a vertical-only offset needs one, and the reversed
    /// diagonal needs three again.
    /// </summary>
    [TestCase(10, 20, 200, 80, 3)]
    [TestCase(10, 20, 10, 80, 1)]
    [TestCase(200, 80, 10, 20, 3)]
    public void NecessaryOffsetRoutesAreOrthogonalAndHaveNoRedundantSegments(double x1, double y1, double x2, double y2, int count)
    {
        var canvas = new Canvas();
        new LineDrawer(canvas, new DrawConfig()) { X1 = x1, Y1 = y1, X2 = x2, Y2 = y2 }.DrawConnection();
        var lines = canvas.Children.OfType<Line>().ToArray();

        Assert.That(lines.Length, Is.EqualTo(count));
        // The chain must start at (x1,y1) and end at (x2,y2); ^1 selects the last line.
        Assert.That(new[] { lines[0].X1, lines[0].Y1, lines[^1].X2, lines[^1].Y2 }, Is.EqualTo(new[] { x1, y1, x2, y2 }));
        for (int i = 0; i < lines.Length; i++)
        {
            var line = lines[i];
            // Each segment is axis-aligned and non-zero in length, and each one begins where the
            // previous one ended.
            Assert.That(line.X1 == line.X2 || line.Y1 == line.Y2, Is.True);
            Assert.That(line.X1 != line.X2 || line.Y1 != line.Y2, Is.True);
            if (i > 0) Assert.That(new[] { line.X1, line.Y1 }, Is.EqualTo(new[] { lines[i - 1].X2, lines[i - 1].Y2 }));
        }
    }

    [Test]
    public void RenderingChildrenDoesNotMutateTheParentDrawerPositionOrRole()
    {
        var parsed = new Parser().Parse("QS_M1 := (IS_SG1_1 NAND NOT (IS_SG1_2 OR IS_SG2_1)) AND ((S_DOOR_SG1_OK) AND (S_DOOR_SG2_OK OR S_DOOR_SG3_OK) AND (B1: Automatik))");
        var drawer = new LogicDrawer(new Canvas(), new DrawConfig()) { X = 10, Y = 20, IsRoot = true, OutputLabel = parsed.OutputVar };
        drawer.DrawLogic(parsed.Root);

        // After drawing the whole tree, the drawer's own X, Y, IsRoot and OutputLabel must still
        // hold their initial values.
        Assert.That(drawer.X, Is.EqualTo(10));
        Assert.That(drawer.Y, Is.EqualTo(20));
        Assert.That(drawer.IsRoot, Is.True);
        Assert.That(drawer.OutputLabel, Is.EqualTo(parsed.OutputVar));
    }

    [TestCase("Q := A AND B")]
    [TestCase("Q := A OR B OR C")]
    [TestCase("Q := NOT A")]
    public void LeafOnlyGatesKeepTheirExistingProportions(string expression)
    {
        var parsed = new Parser().Parse(expression);
        var config = new DrawConfig();
        var layout = GateLayoutCalculator.Calculate(parsed.Root, config);

        // For trees whose children are all leaves, the layout must match the standalone
        // calculators: height from GateHeightCalculator and ports from InputPositionCalculator
        // spread over 0..Height.
        Assert.That(layout.Height, Is.EqualTo(GateHeightCalculator.CalculateGateHeight(parsed.Root, config)));
        Assert.That(layout.InputOffsets, Is.EqualTo(InputPositionCalculator.CalculateInputYPositions(parsed.Root.Children.Count, 0, layout.Height)));
    }
}
