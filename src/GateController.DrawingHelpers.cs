using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Code_Visualisierer.Helpers;
using Code_Visualisierer.Simulation;
using LogicParser.Models;
using static System.Math;

public partial class GateController
{
    /// <summary>
    /// Per-canvas state is kept in attached properties, so these static helpers work on any canvas.
    /// Both flags default to false.
    /// </summary>
    private static readonly DependencyProperty AlignOutputsProperty =
        DependencyProperty.RegisterAttached("AlignOutputs", typeof(bool), typeof(GateController), new(false));
    private static readonly DependencyProperty SimplifiedProperty =
        DependencyProperty.RegisterAttached("Simplified", typeof(bool), typeof(GateController), new(false));
    private static readonly DependencyProperty SourceExpressionsProperty =
        DependencyProperty.RegisterAttached("SourceExpressions", typeof(string[]), typeof(GateController));
    private static readonly DependencyProperty SelectionProperty =
        DependencyProperty.RegisterAttached("Selection", typeof(GateTextSelection), typeof(GateController));
    private static readonly DependencyProperty SafetyContextProperty =
        DependencyProperty.RegisterAttached("SafetyContext", typeof(ProjectSafetyContext), typeof(GateController));
    internal static ProjectSafetyContext SafetyContext(Canvas canvas)
    {
        // Returns null if no context was ever set on this canvas.
        return (ProjectSafetyContext)canvas.GetValue(SafetyContextProperty);
    }

    internal static void SetSafetyContext(Canvas canvas, ProjectSafetyContext context)
    {
        canvas.SetValue(SafetyContextProperty, context);
    }

    /// <summary>
    /// Gives the simulator access to the exact parsed expressions that produced the visible diagram.
    /// </summary>
    internal static IReadOnlyList<string> SimulationExpressions(Canvas canvas)
    {
        // Returns a copy, or an empty list if nothing has been drawn on this canvas yet.
        return ((string[])canvas.GetValue(SourceExpressionsProperty) ?? []).ToArray();
    }

    /// <summary>
    /// Removes a text-box selection that belongs to a canvas from another window layout.
    /// </summary>
    public static bool ClearSelection(Canvas canvas) => canvas.GetValue(SelectionProperty) is GateTextSelection selection && selection.Clear();

    /// <summary>
    /// Connects every generated diagram tag with its parent-expression character range.
    /// </summary>
    internal static GateTextSelection Selection(Canvas canvas)
    {
        // Each canvas has one selection, created on first use and reused afterwards.
        if (canvas.GetValue(SelectionProperty) is GateTextSelection selection) return selection;
        // The callback reflows all sections using the widest current text width.
        GateTextSelection result = new(canvas, () =>
        {
            var sections = canvas.Children.OfType<DiagramSection>().ToList();
            if (sections.Count > 0) ReflowExpressionText(canvas, sections.Max(section => section.TextWidth) + TextDiagramSpacing);
        });
        canvas.SetValue(SelectionProperty, result);
        return result;
    }

    public static bool GetSimplified(Canvas canvas)
    {
        return (bool)canvas.GetValue(SimplifiedProperty);
    }

    /// <summary>
    /// Switches every existing text box between its original parse tree and its logic-preserving simplified tree.
    /// </summary>
    public static void SetSimplified(Canvas canvas, bool simplified)
    {
        ArgumentNullException.ThrowIfNull(canvas, nameof(canvas));
        // Nothing is redrawn when the flag does not change.
        if (GetSimplified(canvas) == simplified) return;
        List<DiagramSection> sections = [.. canvas.Children.OfType<DiagramSection>()];
        // The wrap width is read before the redraw replaces the sections, so the current text
        // width survives the switch.
        double width = sections.Count == 0 ? 0 : sections.Max(section => section.TextWidth) + TextDiagramSpacing;
        string[] expressions = (string[])canvas.GetValue(SourceExpressionsProperty);
        // The flag is set before redrawing, because AddDiagramSection reads it.
        canvas.SetValue(SimplifiedProperty, simplified);
        // If nothing has been drawn yet, only the flag is stored.
        if (expressions is null) return;
        new GateController().DrawLogicExpressions(canvas, expressions);
        if (width > 0) ReflowExpressionText(canvas, width);
    }

    public static bool GetOutputAlignment(Canvas canvas)
    {
        return (bool)canvas.GetValue(AlignOutputsProperty);
    }

    /// <summary>
    /// Selects vertical output alignment, or independent text/diagram widths, then rearranges
    /// the sections and resizes the canvas to the resulting bounds.
    /// </summary>
    public static void SetOutputAlignment(Canvas canvas, bool alignOutputs)
    {
        ArgumentNullException.ThrowIfNull(canvas, nameof(canvas));
        canvas.SetValue(AlignOutputsProperty, alignOutputs);
        List<DiagramSection> sections = [.. canvas.Children.OfType<DiagramSection>()];
        if (sections.Count > 0)
            ReflowExpressionText(canvas, sections.Max(section => section.TextWidth) + TextDiagramSpacing);
    }

    /// <summary>
    /// Calculates the width that the settings popup should request for the current diagram.
    /// </summary>
    public static double GetNaturalDiagramWidth(Canvas canvas)
    {
        var sections = canvas.Children.OfType<DiagramSection>().ToList();
        // An unset WPF Width is NaN, so 0 is returned instead.
        if (sections.Count == 0) return double.IsFinite(canvas.Width) ? canvas.Width : 0;
        return sections.Max(section => section.AlignedWidth) + TextDiagramSpacing;
    }

    /// <summary>
    /// Recreates positions and text wraps from the cached section sizes for one viewport width.
    /// </summary>
    public static bool ReflowExpressionText(Canvas canvas, double viewportWidth)
    {
        // NaN, infinite, zero and negative widths leave the layout unchanged.
        if (!double.IsFinite(viewportWidth) || viewportWidth <= 0) return false;

        List<DiagramSection> sections = [.. canvas.Children.OfType<DiagramSection>()];
        if (sections.Count == 0) return false;

        // Example: a viewport of 500 wraps the text at 480.
        double textWidth = Math.Max(1, viewportWidth - TextDiagramSpacing);
        double top = ContentPadding;
        double maximumRight = 0;
        double bottom = ContentPadding;
        bool changed = false;
        // Each section is shifted right by its gap to the largest OutputOffset. Example: offsets
        // of 200 and 260 shift the first section by 60, so both outputs line up vertically.
        double maximumOutputOffset = GetOutputAlignment(canvas) ? sections.Max(section => section.OutputOffset) : 0;

        foreach (DiagramSection section in sections)
        {
            changed |= section.SetDiagramOffset(GetOutputAlignment(canvas) ? maximumOutputOffset - section.OutputOffset : 0);
            changed |= section.SetTextWidth(textWidth);
            Canvas.SetLeft(section, ContentPadding);
            Canvas.SetTop(section, top);
            maximumRight = Math.Max(maximumRight, section.Width);
            bottom = top + section.Height;
            top = bottom + SectionSpacing;
        }

        double canvasWidth = maximumRight + TextDiagramSpacing;
        double canvasHeight = bottom + ContentPadding;
        // The result also counts as changed when only the canvas size differs, or was never set
        // (NaN).
        changed |= !(Math.Abs(canvas.Width - canvasWidth) <= 0.01) || !(Math.Abs(canvas.Height - canvasHeight) <= 0.01);
        canvas.Width = canvasWidth;
        canvas.Height = canvasHeight;
        return changed;
    }
}
