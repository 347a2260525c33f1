/*
 * Builds a simplification notice for one node from its annotation plus those of its inline-drawn
 * children, then draws a badge showing the operator counts before and after, and a frame around
 * the gate when a height is given. The returned notice text is also set as the tooltip on both
 * visuals. Nothing is drawn and null is returned when the node has no annotation or no rule
 * applies.
 */
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Code_Visualisierer;
using Code_Visualisierer.Simulation;
using LogicParser.Models;
using LogicParser.Nodes;
using Code_Visualisierer.Helpers;

/// <summary>
/// Zeichnet Vereinfachungshinweise nativ auf dem bestehenden Canvas.
/// </summary>
public static class SimplificationBadges
{
    /// <summary>
    /// One shared marker instance set as the badge's Tag, so badges can be recognised among canvas
    /// children by reference.
    /// </summary>
    internal static readonly object BadgeTag = new();

    /// <summary>
    /// Zeigt die angewandten Regeln sowie die Operatorzahlen vorher und nachher für einen Knoten
    /// und seine inline zusammengelegten Children als Badge an. Bei einer Höhe größer null wird
    /// zusätzlich ein Rahmen um das Gatter gezeichnet.
    /// </summary>
    /// <returns>Der Tooltip-Text oder <c>null</c>, wenn keine Vereinfachung vorliegt.</returns>
    public static string? Draw(
        Canvas canvas,
        LogicNodeBase node,
        IReadOnlyDictionary<LogicNodeBase, SimplificationInfo>? annotations,
        double x,
        double y,
        double width,
        double height)
    {
        // The lookup uses the dictionary's key comparison on the node object itself, so an
        // equal-looking but different node finds nothing.
        if (annotations == null ||
            !annotations.TryGetValue(node, out var info))
            return null;
        // Sets remove duplicates: an operator id reported by both the node and an inline child
        // counts once in the "before" number.
        var operatorIds = info.SourceOperatorIds.ToHashSet();
        var rules = info.Rules.ToHashSet(StringComparer.Ordinal);
        int resultCount = info.ResultOperatorCount;
        // Only children drawn inline into this gate are merged; annotated children lacking rules
        // add nothing. Example: node ids {1,2} with result 1, child ids {2,3} with result 1 gives
        // the badge text "3 → 2".
        foreach (var child in node.Children.Where(GateLayoutCalculator.IsInlineInput))
        {
            if (!annotations.TryGetValue(child, out var childInfo) ||
                childInfo.Rules.Count == 0)
                continue;
            operatorIds.UnionWith(childInfo.SourceOperatorIds);
            rules.UnionWith(childInfo.Rules);
            // Result counts are summed, not deduplicated like the ids.
            resultCount += childInfo.ResultOperatorCount;
        }
        // A node with no rules of its own still gets a badge when an inline child contributed
        // rules.
        if (rules.Count == 0) return null;
        string? notice = LanguageHelper.GetStringFromTranslation("SimplificationBadgeTitle") + "\n"
            + string.Format(System.Globalization.CultureInfo.CurrentCulture, LanguageHelper.GetStringFromTranslation("SimplificationBadgeCounts"),
                operatorIds.Count, resultCount)
            + "\n" + string.Join("\n", rules.OrderBy(rule => rule, StringComparer.Ordinal)
                .Select(rule => LanguageHelper.GetStringFromTranslation("SimplificationRule" + rule)));
        var ink = new SolidColorBrush(Color.FromRgb(0, 105, 98));
        if (height > 0)
        {
            // A gate frame belongs to the drawn (possibly inlined) region,
            // including the frame thickness, while child labels remain outside.
            var frame = new Border
            {
                Width = width + 2,
                Height = height + 2,
                BorderBrush = ink,
                BorderThickness = new Thickness(2),
                CornerRadius = new CornerRadius(2),
                ToolTip = notice
            };
            // The frame is 2 larger and shifted by 1 on each side, so it encloses the gate
            // outline.
            Canvas.SetLeft(frame, x - 1);
            Canvas.SetTop(frame, y - 1);
            canvas.Children.Add(frame);
            ThemeManager.Bind(frame, Border.BorderBrushProperty, "BadgeInk");
            SimulationDrawing.Attach(frame, new SimulatorTrace(node, SimulatorVisualKind.Decoration));
        }
        var badge = new Border
        {
            Tag = BadgeTag,
            Background = new SolidColorBrush(Color.FromRgb(220, 244, 239)),
            BorderBrush = ink,
            BorderThickness = new Thickness(1),
            CornerRadius = new CornerRadius(9),
            Padding = new Thickness(7, 1, 7, 1),
            Child = new TextBlock
            {
                Text = $"{operatorIds.Count} → {resultCount}",
                FontSize = 11,
                FontWeight = FontWeights.SemiBold,
                Foreground = ink
            },
            ToolTip = notice
        };
        ThemeManager.Bind(badge, Border.BackgroundProperty, "BadgeFill");
        ThemeManager.Bind(badge, Border.BorderBrushProperty, "BadgeInk");
        ThemeManager.Bind((TextBlock)badge.Child, TextBlock.ForegroundProperty, "BadgeInk");
        // Measuring first gives a DesiredSize before layout, which the placement below needs.
        badge.Measure(new Size(double.PositiveInfinity, double.PositiveInfinity));
        // A framed badge aligns with the gate's right edge; without a frame, as for a direct
        // input-to-output line, it sits 40 to the right of x.
        Canvas.SetLeft(badge, height > 0 ? x + width - badge.DesiredSize.Width : x + 40);
        Canvas.SetTop(badge, y - badge.DesiredSize.Height - 5);
        canvas.Children.Add(badge);
        SimulationDrawing.Attach(badge, new SimulatorTrace(node, SimulatorVisualKind.Decoration));
        return notice;
    }
}
