using System.Windows.Controls;
using LogicParser.Models;
using LogicParser.Models.Interfaces;
using LogicParser.Nodes;
using System.Windows.Shapes;
using System.Windows;
using Code_Visualisierer.Helpers;
using Code_Visualisierer.Simulation;

/// <summary>
///  Zeichnet einzelne Linien auf dem Canvas, inkl. der optionalen Negation für Inputs.
/// </summary>
public class LineDrawer
{
    /// <summary>
    /// Referenz auf das Canvas.
    /// </summary>
    public Canvas? Canvas { get; set; }

    /// <summary>
    /// Startpunkt der Linie (X).
    /// </summary>
    public double X1 { get; set; }

    /// <summary>
    /// Startpunkt der Linie (Y).
    /// </summary>
    public double Y1 { get; set; }

    /// <summary>
    /// Endpunkt der Linie (X).
    /// </summary>
    public double X2 { get; set; }

    /// <summary>
    /// Endpunkt der Linie (Y).
    /// </summary>
    public double Y2 { get; set; }

    /// <summary>
    /// Legt fest, ob der Input negiert ist (Kreis am Ende der Linie).
    /// </summary>
    public bool IsNegated { get; set; }

    /// <summary>
    /// Zeichen-Konfiguration.
    /// </summary>
    public LogicZeichner.Config.DrawConfig Config { get; set; }

    /// <summary>
    /// Optionale Simulationszuordnung.
    /// </summary>
    public SimulatorTrace? Trace { get; set; }

    /// <summary>
    /// Initialisiert den LineDrawer.
    /// </summary>
    public LineDrawer(Canvas canvas, LogicZeichner.Config.DrawConfig config)
    {
        Canvas = canvas;
        Config = config;
    }

    /// <summary>
    /// Zeichnet die Input-Linie, bei negierten Inputs wird die Linie verkürzt, und ein Kreis gezeichnet.
    /// </summary>
    public void DrawInputLine()
    {
        Line line = new Line
        {
            X1 = X1,
            Y1 = Y1,
            X2 = IsNegated ? X2 - Config.Circle.Diameter : X2, // Wenn negiert, verkürzen um den Kreis
            Y2 = Y2,
            Stroke = Config.Lines.LineColor,
            StrokeThickness = Config.Lines.LineThickness
        };
        Canvas!.Children.Add(line);
        ThemeManager.BindDefault(line, Line.StrokeProperty, "Wire");
        // The "with" expression hands over a changed copy of the trace. InputSwitchX lies midway
        // along the shortened span: with X1 = 0, X2 = 60 and diameter 10 it is 25.
        SimulationDrawing.Attach(
            line,
            Trace is not null
                ? Trace with
                {
                    InputSwitchX = (X1 + X2 - Config.Circle.Diameter) / 2
                }
                : null);

        // Falls negiert, Kreis am Ende zeichnen
        if (IsNegated)
        {
            CircleDrawer circleDrawer = new CircleDrawer(Canvas, Config);
            circleDrawer.Draw(X2, Y2);
            // Children[^1] assumes that CircleDrawer.Draw adds exactly one element and adds it
            // last.
            if (Trace?.InvertedNode != null)
                SimulationDrawing.Attach(
                    Canvas.Children[^1],
                    new SimulatorTrace(
                        Trace.InvertedNode,
                        SimulatorVisualKind.Inversion));
        }
    }

    /// <summary>
    /// Verbindet zwei Gatter mit einer orthogonalen, 90°-Grad-Linie oder einer direkten Linie.
    /// </summary>
    public void DrawConnection()
    {
        // Falls die Verbindung horizontal ist, zeichne eine gerade Linie
        if (Math.Abs(Y2 - Y1) < 0.000001)
        {
            // The tolerance of 1e-6 treats nearly equal coordinates as equal, so rounding noise
            // does not produce a three-part elbow.
            AddConnectionSegment(X1, Y1, X2, Y1);
            return;
        }

        // Falls die Verbindung vertikal ist, zeichne eine gerade Linie
        if (Math.Abs(X2 - X1) < 0.000001)
        {
            AddConnectionSegment(X1, Y1, X1, Y2);
            return;
        }

        // The elbow turns at the mid X. From (100,50) to (200,80) the segments are
        // (100,50)-(150,50), (150,50)-(150,80) and (150,80)-(200,80).
        double middleX = (X1 + X2) / 2;

        // Zeichnen der horizontalen Teile
        AddConnectionSegment(X1, Y1, middleX, Y1);
        AddConnectionSegment(middleX, Y1, middleX, Y2);
        AddConnectionSegment(middleX, Y2, X2, Y2);
    }

    private void AddConnectionSegment(double x1, double y1, double x2, double y2)
    {
        // Zero-length segments are skipped, so no invisible Line gets a simulation trace.
        if (Math.Abs(x2 - x1) < 0.000001 && Math.Abs(y2 - y1) < 0.000001)
            return;

        Line segment = new Line
        {
            X1 = x1,
            Y1 = y1,
            X2 = x2,
            Y2 = y2,
            Stroke = Config.Lines.LineColor,
            StrokeThickness = Config.Lines.LineThickness
        };
        Canvas!.Children.Add(segment);
        ThemeManager.BindDefault(segment, Line.StrokeProperty, "Wire");
        // All segments of one connection share the same trace, so they update together.
        SimulationDrawing.Attach(segment, Trace);
    }

    /// <summary>
    /// Zeichnet eine einfache, geneigte Verbindungslinie mit gestricheltem Stil.
    /// </summary>
    public void DrawLine()
    {
        Line line = new Line
        {
            X1 = X1,
            Y1 = Y1,
            X2 = X2,
            Y2 = Y2,
            Stroke = Config.Lines.LineColor,
            StrokeDashArray = Config.Lines.DashedLinePattern,
            StrokeThickness = Config.Lines.LineThickness
        };
        Canvas!.Children.Add(line);
        ThemeManager.BindDefault(line, Line.StrokeProperty, "Wire");
        SimulationDrawing.Attach(line, Trace);
    }

    /// <summary>
    /// Zeichnet horizontale Ausgangslinie
    /// </summary>
    public void DrawOutputLine()
    {
        // Berechnung der Endkoordinaten der horizontalen Linie
        X2 = X1 + Config.Lines.OutputLineLength;
        // Any earlier X2/Y2 values are overwritten, so the output line is always horizontal and
        // OutputLineLength long.
        Y2 = Y1;

        // Erstellen und Konfigurieren der Linie
        Line outputLine = new Line
        {
            X1 = X1,
            Y1 = Y1,
            X2 = X2,
            Y2 = Y2,
            Stroke = Config.Lines.LineColor,
            StrokeThickness = Config.Lines.OutputLineThickness
        };

        // Hinzufügen der Linie zum Canvas
        Canvas!.Children.Add(outputLine);
        ThemeManager.BindDefault(outputLine, Line.StrokeProperty, "Wire");
        SimulationDrawing.Attach(outputLine, Trace);
    }
}
