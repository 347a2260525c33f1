using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using LogicParser.Models;

/// <summary>
/// Unsichtbarer Zielbereich über einem Gatter im Canvas, für Auswahl und Tooltip.
/// </summary>
public sealed class GateVisualTarget
{
    /// <summary>
    /// Der Knoten, für den das Gatter gezeichnet wurde.
    /// </summary>
    public LogicNodeBase Node { get; }
    /// <summary>
    /// Der unsichtbare Bereich im Canvas; sein Tag ist dieses Objekt.
    /// </summary>
    public Border Visual { get; }

    private GateVisualTarget(LogicNodeBase node, Border visual)
    {
        Node = node;
        Visual = visual;
    }

    /// <summary>
    /// Legt einen unsichtbaren, rechteckigen Zielbereich über dem Gatter an.
    /// </summary>
    public static void Add(
        Canvas canvas,
        LogicNodeBase node,
        double x,
        double y,
        double width,
        double height,
        string? tooltip)
    {
        // A Transparent brush, unlike a null brush, takes part in WPF hit testing, so the
        // invisible area still receives the pointer and shows the tooltip.
        var target = new Border
        {
            Width = width,
            Height = height,
            Background = Brushes.Transparent,
            BorderBrush = Brushes.Transparent,
            BorderThickness = new Thickness(3),
            CornerRadius = new CornerRadius(1),
            Focusable = true,
            ToolTip = tooltip
        };

        // The Tag holds the wrapper, so code that finds this Border on the canvas can get back to
        // the node.
        target.Tag = new GateVisualTarget(node, target);
        Canvas.SetLeft(target, x);
        Canvas.SetTop(target, y);
        // A ZIndex of 10 keeps the area above gate, symbol and frame, which keep the default of 0.
        Panel.SetZIndex(target, 10);
        canvas.Children.Add(target);
    }
}
