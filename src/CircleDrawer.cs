/*
 * Draws one inversion circle on the canvas, sized and styled from Config.Circle, then binds its
 * stroke and fill to the theme keys Negation and Diagram.
 */
using System.Windows.Controls;
using LogicZeichner.Config;
using System.Windows.Media;
using Code_Visualisierer.Helpers;
using System.Windows.Shapes;

/// <summary>
/// Draws the default stroked/colored circle outline used for physical inversion.
/// </summary>
public class CircleDrawer
{
    public Canvas Canvas { get; }
    public DrawConfig Config { get; }

    public CircleDrawer(Canvas canvas, DrawConfig config)
    {
        Canvas = canvas;
        Config = config;
    }

    public void Draw(double centerX, double centerY, double offsetX = 0)
    {
        double diameter = Config.Circle.Diameter;

        Ellipse circle = new()
        {
            Width = diameter,
            Height = diameter,
            Stroke = Config.Circle.StrokeColor,
            StrokeThickness = Config.Circle.StrokeThickness,
            Fill = Config.Circle.Fill,
            IsHitTestVisible = false // Nur dekorativ
        };

        // centerX marks the circle's right edge, shifted by offsetX; with diameter 10 and centerX
        // 100 the circle spans 90 to 100, centred vertically on centerY.
        Canvas.SetLeft(circle, centerX - diameter + offsetX);
        Canvas.SetTop(circle, centerY - diameter / 2);
        // Z-index 30 lifts the circle above siblings with a lower Z-index.
        Panel.SetZIndex(circle, 30);

        Canvas.Children.Add(circle);
        ThemeManager.BindDefault(circle, Shape.StrokeProperty, "Negation");
        ThemeManager.BindDefault(circle, Shape.FillProperty, "Diagram");
    }
}
