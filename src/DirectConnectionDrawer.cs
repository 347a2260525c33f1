using System.Windows.Controls;
using LogicParser.Models;
using LogicParser.Models.Interfaces;
using Code_Visualisierer.Simulation;

/// <summary>
/// Übernimmt das Zeichnen, wenn ein Input direkt ohne Gatter mit einem Output verbunden ist.
/// </summary>
public class DirectConnectionDrawer
{
    /// <summary>
    /// Das XAML-Canvas, auf dem gezeichnet wird.
    /// </summary>
    public Canvas? Canvas { get; set; }

    /// <summary>
    /// Startposition X des direkten Signals.
    /// </summary>
    public double X { get; set; }

    /// <summary>
    /// Startposition Y des direkten Signals.
    /// </summary>
    public double Y { get; set; }

    /// <summary>
    /// Beschriftung des Eingangs.
    /// </summary>
    public string? InputLabel { get; set; }

    /// <summary>
    /// Beschriftung des Ausgangs.
    /// </summary>
    public string? OutputLabel { get; set; }

    /// <summary>
    /// Zeichen-Konfiguration.
    /// </summary>
    public LogicZeichner.Config.DrawConfig Config { get; set; }

    /// <summary>
    /// Optionaler LogicParser-Node für Simulationsupdates.
    /// </summary>
    public LogicNodeBase? SimulationNode { get; set; }

    /// <summary>
    /// Initialisiert den DirectConnectionDrawer.
    /// </summary>
    public DirectConnectionDrawer(Canvas canvas, LogicZeichner.Config.DrawConfig config)
    {
        Canvas = canvas;
        Config = config;
    }

    /// <summary>
    /// Zeichnet die direkte Verbindung vom Input zum Output.
    /// </summary>
    public void DrawDirectConnection()
    {
        // The 200 px length is also passed as the badge width for leaf nodes in LogicDrawer, so
        // both values must change together.
        double lineLength = 200;

        // 1. Input-Label
        var inputLabelDrawer = new LabelDrawer(Canvas!, Config)
        {
            X = X,
            Y = Y + 10,
            Label = InputLabel!
        };
        // A trace is attached only when a node is set; without one the label is drawn but is not
        // linked for simulation updates.
        if (SimulationNode != null)
            inputLabelDrawer.Trace = new SimulatorTrace(
                SimulationNode,
                SimulatorVisualKind.InputLabel);
        // The label is placed at Y + 10, and DrawInputLabel subtracts 10 again, so its top lands
        // at Y and its right edge 5 px left of X.
        inputLabelDrawer.DrawInputLabel();

        // 2. Input-Linie
        var inputLineDrawer = new LineDrawer(Canvas!, Config)
        {
            X1 = X + 20,
            Y1 = Y + 15,
            X2 = X + lineLength - 20,
            Y2 = Y + 15
        };
        if (SimulationNode != null)
            inputLineDrawer.Trace = new SimulatorTrace(
                SimulationNode,
                SimulatorVisualKind.Input);
        // The dashed line leaves 20 px at each end. For X = 100 it runs from 120 to 280, and the
        // output label starts at 305.
        inputLineDrawer.DrawLine();

        // 3. Output-Label
        var outputLabelDrawer = new LabelDrawer(Canvas!, Config)
        {
            X = X + lineLength,
            Y = Y + 5,
            Label = OutputLabel!
        };
        if (SimulationNode != null)
            outputLabelDrawer.Trace = new SimulatorTrace(
                SimulationNode,
                SimulatorVisualKind.OutputLabel);
        outputLabelDrawer.DrawOutputLabel();
    }
}
