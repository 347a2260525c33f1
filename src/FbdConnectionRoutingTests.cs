/*
 * Exercises the wire drawing of the logic diagrams through the real drawing classes on WPF
 * canvases, asserting on the Line and Ellipse shapes they add. Each test either draws one
 * connection directly with LineDrawer or parses an expression and draws its whole tree via Draw,
 * then inspects canvas.Children geometrically with a 1e-6 tolerance. The fixture runs in an STA
 * apartment because WPF elements are created and rendered here. The last test only writes PNG
 * attachments for visual inspection and asserts nothing.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Shapes;
using NUnit.Framework;
using LogicParser.ParserTeil;
using LogicZeichner.Config;

[TestFixture, Apartment(ApartmentState.STA)]
public class FbdConnectionRoutingTests
{
    /// <summary>
    /// Internal so other fixtures can reuse it; it mixes NAND, NOT, OR, nested AND and a labelled
    /// operand, and its drawing is expected to need only horizontal lines.
    /// </summary>
    internal const string Example = "QS_M1 := (IS_SG1_1 NAND NOT (IS_SG1_2 OR IS_SG2_1)) AND ((S_DOOR_SG1_OK) AND (S_DOOR_SG2_OK OR S_DOOR_SG3_OK) AND (B1: Automatik))";

    /// <summary>
    /// Parses the expression and draws its root at (0,0), labelling the output with the parsed
    /// output variable; callers read the resulting shapes from the returned canvas.
    /// </summary>
    internal static Canvas Draw(string expression)
    {
        var parsed = new Parser().Parse(expression);
        var canvas = new Canvas();
        new LogicDrawer(canvas, new DrawConfig())
        {
            X = 0,
            Y = 0,
            IsRoot = true,
            OutputLabel = parsed.OutputVar,
        }.DrawLogic(parsed.Root);
        return canvas;
    }

    [Test]
    public void AlignedOutputsUseOneStraightSegment()
    {
        var canvas = new Canvas();
        new LineDrawer(canvas, new DrawConfig())
        {
            X1 = 10,
            Y1 = 20,
            X2 = 200,
            Y2 = 20,
        }.DrawConnection();

        // Both endpoints share Y=20, so exactly one Line from (10,20) to (200,20) is expected,
        // with no bends.
        Assert.That(canvas.Children.OfType<Line>().Count(), Is.EqualTo(1));
        var line = canvas.Children.OfType<Line>().Single();
        Assert.That(new[] { line.X1, line.Y1, line.X2, line.Y2 }, Is.EqualTo(new[] { 10.0, 20.0, 200.0, 20.0 }));
    }

    [Test]
    public void IdenticalEndpointsDoNotProduceZeroLengthOrReturningSegments()
    {
        var canvas = new Canvas();
        new LineDrawer(canvas, new DrawConfig())
        {
            X1 = 10,
            Y1 = 20,
            X2 = 10,
            Y2 = 20,
        }.DrawConnection();

        // Start equals end, so not even a zero-length Line may be added.
        Assert.That(canvas.Children.OfType<Line>(), Is.Empty);
    }

    [Test]
    public void ReportedExampleDoesNotContainUnnecessaryVerticalConnections()
    {
        var canvas = Draw(Example);
        // Every line must be horizontal, with Y1 and Y2 differing by less than 1e-6.
        Assert.That(canvas.Children.OfType<Line>().All(line => Math.Abs(line.Y2 - line.Y1) < 0.000001), Is.True);
    }

    [Test]
    public void ConnectedInputSegmentsAreNotDrawnTwice()
    {
        var canvas = Draw("Q := (A OR B) AND C");
        var lines = canvas.Children.OfType<Line>().ToArray();

        // Each unordered pair is compared once; only pairs of horizontal lines lying on the same Y
        // are checked, all others are skipped.
        for (int i = 0; i < lines.Length; i++)
        {
            for (int j = i + 1; j < lines.Length; j++)
            {
                var a = lines[i];
                var b = lines[j];
                if (Math.Abs(a.Y1 - a.Y2) > 0.000001 || Math.Abs(b.Y1 - b.Y2) > 0.000001 || Math.Abs(a.Y1 - b.Y1) > 0.000001)
                    continue;

                // Overlap is the smaller right end minus the larger left end, with ends normalised
                // because X1 may exceed X2; spans 0..40 and 40..90 give 0 and pass, while 0..50
                // and 40..90 give 10 and fail.
                double overlap = Math.Min(Math.Max(a.X1, a.X2), Math.Max(b.X1, b.X2))
                    - Math.Max(Math.Min(a.X1, a.X2), Math.Min(b.X1, b.X2));
                Assert.That(overlap, Is.LessThanOrEqualTo(0.000001), "Duplicate horizontal input/wire segments must not overlap.");
            }
        }
    }

    [Test]
    public void NegatedChildConnectionStartsAtTheOuterCircleEdge()
    {
        var canvas = Draw("Q := NOT (A AND B) OR C");
        // Single() requires exactly one circle, the one for the NOT over (A AND B); its right edge
        // is Left+Width and its vertical centre is Top+Height/2.
        var circle = canvas.Children.OfType<Ellipse>().Single();
        double right = Canvas.GetLeft(circle) + circle.Width;
        double centerY = Canvas.GetTop(circle) + circle.Height / 2;

        // Some line must start exactly at that right-edge point, so the wire leaves from the
        // outside of the circle.
        Assert.That(canvas.Children.OfType<Line>().Any(line =>
            Math.Abs(line.X1 - right) < 0.000001 && Math.Abs(line.Y1 - centerY) < 0.000001), Is.True);
    }

    [Test]
    public void RenderReportedExampleForVisualReview()
    {
        // Produces two images: the shared example alone, and three mixed expressions drawn
        // together.
        RenderReview([Example], "fbd-routing-example.png");
        RenderReview(
        [
            "Q := A AND (B OR (C NAND (D OR E)))",
            "QS_M2_SLS := (S_EN_SLS_OK) AND (B2: Einrichtbetrieb)",
            "Q3 := NOT A OR ((B AND C) NOR (D AND E))",
        ], "fbd-routing-mixed.png");
    }

    static void RenderReview(string[] expressions, string filename)
    {
        var display = new Canvas { Background = Brushes.White };
        var controller = new GateController();
        var canvas = display;
        controller.DrawLogicExpressions(canvas, expressions);
        // Reflows the expression text to a width of at least 1200, or the canvas width if that is
        // larger.
        GateController.ReflowExpressionText(canvas, Math.Max(1200, canvas.Width));
        ((UIElement)canvas).Measure(new Size(canvas.Width, canvas.Height));
        ((UIElement)canvas).Arrange(new Rect(0, 0, canvas.Width, canvas.Height));
        ((UIElement)canvas).UpdateLayout();

        // A detached canvas is never laid out by a window, so it is measured, arranged and updated
        // at its own size before rendering; the bitmap rounds that size up to whole pixels at 96
        // DPI, where one unit is one pixel.
        var bitmap = new RenderTargetBitmap(
            (int)Math.Ceiling(canvas.Width), (int)Math.Ceiling(canvas.Height), 96, 96, PixelFormats.Pbgra32);
        bitmap.Render((Visual)canvas);
        var encoder = new PngBitmapEncoder();
        encoder.Frames.Add(BitmapFrame.Create(bitmap));
        // Saved under the test work directory and attached to the test result so it can be viewed
        // afterwards.
        string path = System.IO.Path.Combine(TestContext.CurrentContext.WorkDirectory, filename);
        using (var stream = File.Create(path))
            encoder.Save(stream);
        TestContext.AddTestAttachment(path, "FBD layout rendered from the actual drawing code.");
    }
}
