/*
 * Checks the layout of the section canvases GateController builds, one per expression: each
 * section holds the expression TextBlock at child 0 and the diagram canvas at child 1. Draw lays
 * the result out at the canvas's own size. DiagramBounds maps the diagram's drawn extent into
 * section coordinates, so tests can compare it with the label's left edge. The tests cover text
 * and diagram alignment, vertical spacing, fitting of deep or long content, clearing on redraw,
 * empty input, and placement inside a ScrollViewer. One test checks that placement inside a
 * section leaves the primitives LogicDrawer produces unchanged, and a final test exports a PNG.
 */
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using LogicParser.Models;
using LogicParser.ParserTeil;
using LogicZeichner.Config;
using NUnit.Framework;
using Parser = LogicParser.ParserTeil.Parser;

namespace Code_Visualisierer.Tests;

[TestFixture]
[Apartment(System.Threading.ApartmentState.STA)]
public class DiagramLayoutTests
{
    /// <summary>
    /// Absorbs floating-point rounding in layout coordinates.
    /// </summary>
    private const double Tolerance = 0.01;

    private static readonly string[] ExampleExpressions =
    {
        "QS_M1 := (IS_SG1_1 NAND NOT (IS_SG1_2 OR IS_SG2_1)) AND ((S_DOOR_SG1_OK) AND (S_DOOR_SG2_OK OR S_DOOR_SG3_OK) AND (B1: Automatik))",
        "QS_M2_STO := (S_ESTOP_S1_OK) AND ((S_DOOR_SG2_OK AND S_EN_SLS_OK) AND (B1: Automatik) OR (NOT S_EN_SLS_OK) AND (B2: Einrichtbetrieb))",
        "QS_M2_SLS := (S_EN_SLS_OK) AND (B2: Einrichtbetrieb)",
        "QS_M3 := (S_ESTOP_S1_OK) AND ((IS_SL_SG2) AND (B1: Automatik))"
    };

    private static Canvas Draw(params string[] expressions)
    {
        var canvas = new Canvas { Background = Brushes.White };
        new GateController().DrawLogicExpressions(canvas, expressions);
        canvas.Measure(new Size(canvas.Width, canvas.Height));
        canvas.Arrange(new Rect(0, 0, canvas.Width, canvas.Height));
        canvas.UpdateLayout();
        return canvas;
    }

    /// <summary>
    /// Relies on the diagram canvas being child 1 of its section.
    /// </summary>
    private static Canvas Diagram(Canvas section) => (Canvas)section.Children[1];

    /// <summary>
    /// GetDescendantBounds is expressed in the diagram's own coordinates. TransformBounds adds the
    /// diagram's offset inside the section, so the result can be compared with the label's
    /// Canvas.Left.
    /// </summary>
    private static Rect DiagramBounds(Canvas section)
    {
        Canvas diagram = Diagram(section);
        return diagram.TransformToAncestor(section)
            .TransformBounds(VisualTreeHelper.GetDescendantBounds(diagram));
    }

    [TestCase("Q := A AND B")]
    [TestCase("Q := A")]
    [TestCase("Q := NOT A")]
    [TestCase("Q := NOT (A OR B)")]
    [TestCase("Q := (A NAND (B OR C)) AND (D OR E)")]
    public void DiagramAndTextStartAtTheSameLeftEdge(string expression)
    {
        Canvas canvas = Draw(expression);
        var section = (Canvas)canvas.Children[0];
        var label = (TextBlock)section.Children[0];

        Rect bounds = DiagramBounds(section);
        Assert.That(bounds.Left, Is.EqualTo(Canvas.GetLeft(label)).Within(Tolerance));
        // The diagram must start at least 20 below the label's bottom; 19.99 allows for rounding.
        Assert.That(bounds.Top, Is.GreaterThanOrEqualTo(label.ActualHeight + 19.99));
        Assert.That(label.Text, Is.EqualTo(expression));
        // Top-left alignment keeps the canvas from being centred by whatever element hosts it.
        Assert.That(canvas.HorizontalAlignment, Is.EqualTo(HorizontalAlignment.Left));
        Assert.That(canvas.VerticalAlignment, Is.EqualTo(VerticalAlignment.Top));
    }

    [Test]
    public void DifferentDiagramDepthsAreAlignedIndependently()
    {
        foreach (Canvas section in Draw(ExampleExpressions).Children)
        {
            // Whatever the tree depth, every section sits at left 10 and its diagram starts at 0
            // inside it.
            Assert.That(Canvas.GetLeft(section), Is.EqualTo(10));
            Assert.That(DiagramBounds(section).Left, Is.EqualTo(0).Within(Tolerance));
        }
    }

    [Test]
    public void SectionsAndTheirTextNeverOverlap()
    {
        Canvas canvas = Draw(ExampleExpressions);
        // Each section must start at least 40 below the bottom of the previous one (its Top plus
        // Height).
        for (int i = 1; i < canvas.Children.Count; i++)
        {
            var previous = (Canvas)canvas.Children[i - 1];
            Assert.That(Canvas.GetTop(canvas.Children[i]),
                Is.GreaterThanOrEqualTo(Canvas.GetTop(previous) + previous.Height + 39.99));
        }
    }

    [Test]
    public void DeepDiagramsAndLongTextFitTheCanvas()
    {
        string deep = "Q := A";
        // Wraps the previous right-hand side nine times, alternating OR and AND. Level 0 gives "Q
        // := (A) OR Input_0", and level 1 gives "Q := ((A) OR Input_0) AND Input_1".
        for (int level = 0; level < 9; level++)
            deep = "Q := (" + deep[5..] + ") " + (level % 2 == 0 ? "OR" : "AND") + " Input_" + level;
        // The 120-character operand forces a very wide drawing. Width above 2000 shows that the
        // canvas grows to hold it, and the bounds checks show that nothing spills outside.
        Canvas canvas = Draw(deep, "Long_Output_Signal_Name := " + new string('A', 120) + " AND B");

        Rect bounds = VisualTreeHelper.GetDescendantBounds(canvas);
        Assert.That(bounds.Left, Is.GreaterThanOrEqualTo(0));
        Assert.That(bounds.Top, Is.GreaterThanOrEqualTo(0));
        Assert.That(bounds.Right, Is.LessThanOrEqualTo(canvas.Width + Tolerance));
        Assert.That(bounds.Bottom, Is.LessThanOrEqualTo(canvas.Height + Tolerance));
        Assert.That(canvas.Width, Is.GreaterThan(2000));
    }

    [Test]
    public void RedrawingClearsThePreviousContentAndUnusedWidth()
    {
        Canvas canvas = Draw(ExampleExpressions);
        double previousWidth = canvas.Width;

        // Redrawing the same canvas must remove the old sections and shrink the width, not keep
        // the earlier maximum.
        new GateController().DrawLogicExpressions(canvas, new[] { "Q := A AND B" });

        Assert.That(canvas.Children.Count, Is.EqualTo(1));
        Assert.That(canvas.Width, Is.LessThan(previousWidth));
        Assert.That(canvas.Width, Is.LessThan(500));
    }

    [Test]
    public void EmptySelectionHasNoDiagramOrNegativeSize()
    {
        // Even with no sections the canvas keeps a 20 by 20 size, never zero or negative.
        Canvas canvas = Draw(System.Array.Empty<string>());
        Assert.That(canvas.Children, Is.Empty);
        Assert.That(canvas.Width, Is.EqualTo(20));
        Assert.That(canvas.Height, Is.EqualTo(20));
    }

    [TestCase(400)]
    [TestCase(1600)]
    public void ShortDiagramsRemainLeftAlignedInWideViewports(double viewportWidth)
    {
        Canvas canvas = Draw("Q := A AND B");
        // Inside a ScrollViewer at a narrow and a wide viewport, the canvas must stay within 2
        // pixels of the left edge, neither centred nor scrolled.
        var viewer = new ScrollViewer
        {
            Content = canvas,
            HorizontalScrollBarVisibility = ScrollBarVisibility.Auto,
            VerticalScrollBarVisibility = ScrollBarVisibility.Auto
        };
        viewer.Measure(new Size(viewportWidth, 600));
        viewer.Arrange(new Rect(0, 0, viewportWidth, 600));
        viewer.UpdateLayout();

        double screenLeft = canvas.TranslatePoint(new Point(), viewer).X;
        Assert.That(screenLeft, Is.LessThanOrEqualTo(2));
        Assert.That(viewer.HorizontalOffset, Is.EqualTo(0));
    }

    [Test]
    public void RepositioningPreservesEveryPrimitiveAndItsRelativePosition()
    {
        // Draws the same parsed expression directly with LogicDrawer at the origin as a root with
        // an output label. The GateController diagram is then compared with it child by child, in
        // order. Exact equality of Left, Top, text and line endpoints means any shift
        // GateController applies must sit on the diagram canvas, not on its primitives.
        var config = new DrawConfig();
        (string output, LogicNodeBase node) = new Parser().Parse(ExampleExpressions[0]);
        var standAlone = new Canvas();
        new LogicDrawer(standAlone, config) { X = 0, Y = 0, IsRoot = true, OutputLabel = output }.DrawLogic(node);

        Canvas section = Diagram((Canvas)Draw(ExampleExpressions[0]).Children[0]);
        Assert.That(section.Children.Count, Is.EqualTo(standAlone.Children.Count));

        for (int i = 0; i < standAlone.Children.Count; i++)
        {
            UIElement expected = standAlone.Children[i];
            UIElement actual = section.Children[i];
            Assert.That(actual.GetType(), Is.EqualTo(expected.GetType()));
            Assert.That(Canvas.GetLeft(actual), Is.EqualTo(Canvas.GetLeft(expected)));
            Assert.That(Canvas.GetTop(actual), Is.EqualTo(Canvas.GetTop(expected)));

            if (expected is TextBlock expectedText)
                Assert.That(((TextBlock)actual).Text, Is.EqualTo(expectedText.Text));
            if (expected is System.Windows.Shapes.Line expectedLine)
            {
                var actualLine = (System.Windows.Shapes.Line)actual;
                Assert.That(new[] { actualLine.X1, actualLine.Y1, actualLine.X2, actualLine.Y2 },
                    Is.EqualTo(new[] { expectedLine.X1, expectedLine.Y1, expectedLine.X2, expectedLine.Y2 }));
            }
        }
    }

    [Test]
    public void RenderedPngContainsTheCompleteLeftAlignedExamples()
    {
        Canvas canvas = Draw(ExampleExpressions);
        // Renders off-screen at 96 DPI, so no window is needed. Sizes are rounded up so that
        // partial pixels at the edges are kept.
        var image = new RenderTargetBitmap(
            (int)System.Math.Ceiling(canvas.Width),
            (int)System.Math.Ceiling(canvas.Height),
            96,
            96,
            PixelFormats.Pbgra32);
        image.Render(canvas);

        var encoder = new PngBitmapEncoder();
        encoder.Frames.Add(BitmapFrame.Create(image));
        string path = Path.Combine(TestContext.CurrentContext.WorkDirectory,
            "left-aligned-fbd.png");
        using (FileStream stream = File.Create(path)) encoder.Save(stream);

        TestContext.AddTestAttachment(path, "Rendered four-diagram layout without opening a window.");
        // A file over 1000 bytes only shows that the four diagrams produced real image content.
        Assert.That(new FileInfo(path).Length, Is.GreaterThan(1000));
    }
}
