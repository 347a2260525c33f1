/*
 * Tests the output-label alignment mode of diagrams that GateController draws. Each test builds a
 * canvas through Draw, which draws the expressions, reflows the text at width 1200 and runs a WPF
 * layout pass. The test then switches the mode with the static GateController.SetOutputAlignment
 * and reads back where each section's output label sits in root-canvas coordinates. The helpers
 * expect every top-level child to be a section canvas, with the expression TextBlock at child 0
 * and the diagram canvas at child 1. The STA apartment is needed because WPF elements must be
 * created and laid out on an STA thread.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using NUnit.Framework;

namespace Code_Visualisierer.Tests;

[TestFixture]
[Apartment(System.Threading.ApartmentState.STA)]
public class DiagramAlignmentTests
{
    /// <summary>
    /// The expressions differ in nesting depth and output-name length, so their left-aligned output
    /// labels land at different X positions; DefaultIsLeftAligned depends on that difference.
    /// </summary>
    internal static readonly string[] Expressions =
    {
        "QS_M1 := (IS_SG1_1 NAND NOT (IS_SG1_2 OR IS_SG2_1)) AND ((S_DOOR_SG1_OK) AND (S_DOOR_SG2_OK OR S_DOOR_SG3_OK) AND (B1: Automatik))",
        "QS_M2_STO := (S_ESTOP_S1_OK) AND ((S_DOOR_SG2_OK AND S_EN_SLS_OK) AND (B1: Automatik) OR (NOT S_EN_SLS_OK) AND (B2: Einrichtbetrieb))",
        "QS_M2_SLS := (S_EN_SLS_OK) AND (B2: Einrichtbetrieb)",
        "Long_Output_Name := NOT (A AND B)",
        "Q := A"
    };

    /// <summary>
    /// Layout runs last because the helpers read transforms, and those are only valid after
    /// arrange.
    /// </summary>
    internal static Canvas Draw()
    {
        var canvas = new Canvas { Background = Brushes.White };
        new GateController().DrawLogicExpressions(canvas, Expressions);
        GateController.ReflowExpressionText(canvas, 1200);
        Layout(canvas);
        return canvas;
    }

    /// <summary>
    /// Measures and arranges at the canvas's own Width and Height, then forces UpdateLayout so that
    /// TransformToAncestor returns current positions.
    /// </summary>
    internal static void Layout(Canvas canvas)
    {
        canvas.Measure(new Size(canvas.Width, canvas.Height));
        canvas.Arrange(new Rect(0, 0, canvas.Width, canvas.Height));
        canvas.UpdateLayout();
    }

    /// <summary>
    /// Returns one X per section, in child order. Single throws unless the diagram canvas holds
    /// exactly one TextBlock tagged with LabelDrawer.OutputLabelTag.
    /// </summary>
    internal static double[] OutputPositions(Canvas canvas)
    {
        return canvas.Children.OfType<Canvas>().Select(section =>
        {
            var label = ((Canvas)section.Children[1]).Children.OfType<TextBlock>()
                .Single(text => ReferenceEquals(text.Tag, LabelDrawer.OutputLabelTag));
            return label.TransformToAncestor(canvas).Transform(new Point()).X;
        }).ToArray();
    }

    [Test]
    public void DefaultIsLeftAligned()
    {
        Canvas canvas = Draw();
        Assert.That(GateController.GetOutputAlignment(canvas), Is.False);
        // More than one distinct X shows that left alignment does not pull the labels into a
        // common column.
        Assert.That(OutputPositions(canvas).Distinct().Count(), Is.GreaterThan(1));
    }

    [TestCase(480)]
    [TestCase(1600)]
    public void RightAlignmentKeepsOutputStartsTogetherAfterReflow(double viewportWidth)
    {
        // Reflow runs after the mode switch, at both a narrow and a wide viewport. Output labels
        // must share one X within 0.01, expression text must stay at X 10, and neither the drawn
        // bounds nor the natural diagram width may exceed the canvas.
        Canvas canvas = Draw();
        GateController.SetOutputAlignment(canvas, true);
        GateController.ReflowExpressionText(canvas, viewportWidth);
        Layout(canvas);

        double[] outputs = OutputPositions(canvas);
        Assert.That(outputs.All(x => Math.Abs(x - outputs[0]) < 0.01), Is.True);
        foreach (Canvas section in canvas.Children)
        {
            Assert.That(((TextBlock)section.Children[0])
                .TransformToAncestor(canvas).Transform(new Point()).X,
                Is.EqualTo(10).Within(0.01));
        }

        Rect bounds = VisualTreeHelper.GetDescendantBounds(canvas);
        Assert.That(bounds.Left, Is.GreaterThanOrEqualTo(0));
        Assert.That(bounds.Right, Is.LessThanOrEqualTo(canvas.Width + 0.01));
        Assert.That(bounds.Bottom, Is.LessThanOrEqualTo(canvas.Height + 0.01));
        Assert.That(GateController.GetNaturalDiagramWidth(canvas), Is.LessThanOrEqualTo(canvas.Width + 0.01));
    }

    [Test]
    public void SwitchingBackRestoresPositionsWithoutRebuildingAnyVisuals()
    {
        Canvas canvas = Draw();
        double[] originalPositions = OutputPositions(canvas);
        UIElement[] originalSections = canvas.Children.Cast<UIElement>().ToArray();
        Canvas[] originalDiagrams = originalSections.Cast<Canvas>()
            .Select(s => (Canvas)s.Children[1]).ToArray();
        double originalHeight = canvas.Height;

        // Toggling three times checks that repeated switching does not drift. The reference
        // comparisons below prove that sections and diagram canvases are reused, not rebuilt.
        for (int i = 0; i < 3; i++)
        {
            GateController.SetOutputAlignment(canvas, true);
            GateController.SetOutputAlignment(canvas, false);
        }
        Layout(canvas);

        Assert.That(OutputPositions(canvas), Is.EqualTo(originalPositions));
        Assert.That(canvas.Children.Cast<UIElement>(), Is.EqualTo(originalSections));
        Assert.That(canvas.Children.Cast<Canvas>().Select(s => (Canvas)s.Children[1]),
            Is.EqualTo(originalDiagrams));
        Assert.That(canvas.Height, Is.EqualTo(originalHeight));
        Assert.That(canvas.Children.Cast<Canvas>().Select(s => ((TextBlock)s.Children[0]).Text),
            Is.EqualTo(Expressions));
    }

    [Test]
    public void RedrawingPreservesTheSelectedMode()
    {
        Canvas canvas = Draw();
        GateController.SetOutputAlignment(canvas, true);
        // Redrawing the same canvas with fewer expressions must keep the right-aligned mode, which
        // is stored per canvas.
        new GateController().DrawLogicExpressions(canvas, Expressions.Take(3));
        Layout(canvas);

        double[] outputs = OutputPositions(canvas);
        Assert.That(outputs.All(x => Math.Abs(x - outputs[0]) < 0.01), Is.True);
    }

    [Test]
    public void AlignmentIsIndependentForEachCanvasAndEmptySelectionIsSafe()
    {
        Canvas first = Draw();
        Canvas second = Draw();
        GateController.SetOutputAlignment(first, true);

        Assert.That(GateController.GetOutputAlignment(second), Is.False);

        // A canvas with the mode set and nothing drawn must still get the 20 by 20 minimum size.
        var empty = new Canvas();
        GateController.SetOutputAlignment(empty, true);
        new GateController().DrawLogicExpressions(empty, System.Array.Empty<string>());
        Assert.That(empty.Width, Is.EqualTo(20));
        Assert.That(empty.Height, Is.EqualTo(20));
    }

    [Test]
    public void RenderBothModesForVisualReviewAndPngExport()
    {
        Canvas canvas = Draw();
        foreach (bool alignment in new[] { false, true })
        {
            GateController.SetOutputAlignment(canvas, alignment);
            Layout(canvas);

            // Sizes are rounded up so that no fractional edge is cut off. A PNG over 1000 bytes is
            // only a sanity check that something was rendered; the file is attached to the test
            // result.
            var image = new RenderTargetBitmap(
                (int)Math.Ceiling(canvas.Width), (int)Math.Ceiling(canvas.Height),
                96, 96, PixelFormats.Pbgra32);
            image.Render(canvas);
            var encoder = new PngBitmapEncoder();
            encoder.Frames.Add(BitmapFrame.Create(image));

            string path = Path.Combine(TestContext.CurrentContext.WorkDirectory,
                alignment ? "alignment-right.png" : "alignment-left.png");
            using (FileStream stream = File.Create(path)) encoder.Save(stream);
            TestContext.AddTestAttachment(path);
            Assert.That(new FileInfo(path).Length, Is.GreaterThan(1000));
        }
    }
}
