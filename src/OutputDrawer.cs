using LogicParser.Models;
using System.Windows.Controls;
using Code_Visualisierer.Simulation;

/// <summary>
/// Zeichnet die Ausgangslinie und das Ausgangslabel eines Knotens.
/// </summary>
public class OutputDrawer
{
    /// <summary>
    /// Referenz auf das Canvas, auf dem gezeichnet wird.
    /// </summary>
    public Canvas? Canvas { get; set; }

    /// <summary>
    /// Startposition (X) der horizontalen Output-Linie.
    /// </summary>
    public double X { get; set; }

    /// <summary>
    /// Startposition (Y) der horizontalen Output-Linie.
    /// </summary>
    public double Y { get; set; }

    /// <summary>
    /// Das Label des Outputs.
    /// </summary>
    public string? OutputLabel { get; set; }

    /// <summary>
    /// Zeichen-Konfiguration.
    /// </summary>
    public LogicZeichner.Config.DrawConfig Config { get; set; }

    /// <summary>
    /// Optionale Simulationszuordnung.
    /// </summary>
    public SimulatorTrace? Trace { get; set; }

    /// <summary>
    /// Initialisiert den OutputDrawer.
    /// </summary>
    public OutputDrawer(Canvas canvas, LogicZeichner.Config.DrawConfig config)
    {
        Canvas = canvas;
        Config = config;
    }

    /// <summary>
    /// Zeichnet die horizontale Output-Linie und das Output-Label am rechten Ende der Linie.
    /// </summary>
    public void DrawOutput()
    {
        // Zeichnen der horizontalen Ausgangslinie
        new LineDrawer(Canvas!, Config)
        {
            // DrawOutputLine computes X2 and Y2 itself from X1, Y1 and OutputLineLength.
            X1 = X,
            Y1 = Y,
            Trace = Trace
        }.DrawOutputLine();

        // Zeichnen des Ausgangslabels am rechten Ende der Linie
        LabelDrawer outputLabelDrawer = new LabelDrawer(Canvas!, Config)
        {
            X = X + Config.Lines.OutputLineLength,
            Y = Y - 10,
            Label = OutputLabel!
        };
        // The label gets a new trace of kind OutputLabel for the same node, while the line keeps
        // the Signal trace.
        if (Trace != null)
            outputLabelDrawer.Trace = new SimulatorTrace(
                Trace.Node,
                SimulatorVisualKind.OutputLabel);
        outputLabelDrawer.DrawOutputLabel();
    }
}
