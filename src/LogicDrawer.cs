using LogicParser.Helpers;
using LogicParser.Models;
using LogicParser.Models.Interfaces;
using System.Windows.Controls;
using Code_Visualisierer.Helpers;
using Code_Visualisierer;
using Code_Visualisierer.Simulation;

/// <summary>
/// Zeichnet die Logikgatter und Verbindungen auf einem Canvas basierend auf den übergebenen Daten.
/// </summary>
public class LogicDrawer
{
    /// <summary>
    /// Der Canvas, auf den die Logikgatter und Verbindungen gezeichnet werden.
    /// </summary>
    public Canvas Canvas { get; set; }

    /// <summary>
    /// Gibt an, ob der Canvas temporär ist und nicht gespeichert werden soll.
    /// </summary>
    public bool IsTemp { get; set; }

    /// <summary>
    /// Die Position des Gatters oder der Verbindung (X-Koordinate).
    /// </summary>
    public double X { get; set; }

    /// <summary>
    /// Die Position des Gatters oder der Verbindung (Y-Koordinate).
    /// </summary>
    public double Y { get; set; }

    /// <summary>
    /// Die Draw Konfigurationsdatei.
    /// </summary>
    public LogicZeichner.Config.DrawConfig Config { get; }

    /// <summary>
    /// Gibt an, ob das Gatter oder die Verbindung der Kernel des logischen Ausdrucks ist.
    /// </summary>
    public bool IsRoot { get; set; }

    /// <summary>
    /// Das Label des Ausgangs.
    /// </summary>
    public string? OutputLabel { get; set; }

    /// <summary>
    /// Read-only simplification annotations keyed by semantic node reference
    /// identity. Missing values draw the original diagram unchanged.
    /// </summary>
    public IReadOnlyDictionary<LogicNodeBase, SimplificationInfo>? Simplifications { get; set; }

    /// <summary>
    /// Initialisiert eine neue Instanz der <see cref="LogicDrawer"/> Klasse mit einem temporären Canvas.
    /// </summary>
    /// <param name="config">Konfigurationsdateien</param>
    public LogicDrawer(LogicZeichner.Config.DrawConfig config)
    {
        // This constructor draws onto a new Canvas of its own, marked as temporary.
        Canvas = new Canvas();
        IsTemp = true;
        Config = config;
    }

    /// <summary>
    /// Initialisiert eine neue Instanz der <see cref="LogicDrawer"/> Klasse.
    /// </summary>
    /// <param name="canvas">Das Canvas, auf dem die Logikgatter und Verbindungen gezeichnet werden sollen.</param>
    /// <param name="config">Konfigurationsdateien</param>
    public LogicDrawer(Canvas canvas, LogicZeichner.Config.DrawConfig config)
    {
        Canvas = canvas;
        IsTemp = false;
        Config = config;
    }

    /// <summary>
    /// Zeichnet das logische Gatter oder die Verbindung, abhängig von den Eingangsparametern.
    /// </summary>
    /// <param name="node">Logik Node das gezeichnet werden soll</param>
    public void DrawLogic(LogicNodeBase node)
    {
        // The layout is computed once here for the whole subtree. The internal overload takes a
        // layout that has already been computed.
        DrawLogic(
            node,
            GateLayoutCalculator.Calculate(node, Config));
    }

    internal void DrawLogic(LogicNodeBase node, GateLayout layout)
    {
        // Überprüfung, ob OutputLabel null ist und IsRoot true ist
        if (IsRoot && OutputLabel == null)
        {
            // This check runs before the leaf branch, so a root operand without an output label
            // also throws.
            throw new ArgumentNullException(
                nameof(OutputLabel),
                "OutputLabel cannot be null when IsRoot is true.");
        }

        // Bei einem Blattknoten direkt ein Input-Label und die Linie zum Output-Label ziehen
        if (node is IOperandNode operandNode)
        {
            DirectConnectionDrawer connectionDrawer = new DirectConnectionDrawer(Canvas, Config)
            {
                X = X,
                Y = Y,
                InputLabel = operandNode.VariableName,
                OutputLabel = OutputLabel,
                SimulationNode = node
            };

            connectionDrawer.DrawDirectConnection();
            // The width of 200 matches DirectConnectionDrawer's line length. A height of 0 draws
            // only the badge, with no frame.
            SimplificationBadges.Draw(
                Canvas,
                node,
                Simplifications,
                X,
                Y,
                200,
                0);
            return;
        }

        // Für komplexere Ausdrücke: Gatter erzeugen und zeichnen.
        Gate gate = GateFactory.CreateGate(node, IsRoot, OutputLabel!, out string gateOutputLabel);
        double gateHeight = layout.Height;

        gate.SetGateHeight(gateHeight);
        gate.Canvas = Canvas;
        gate.X = X;
        gate.Y = Y;
        gate.Config = Config;
        gate.SimulationNode = node;
        GateInputPreparer.PrepareGateInputs(
            node,
            out string[] inputLabels,
            out bool[] isNegated);
        gate.InputLabels = inputLabels;
        gate.IsNegated = isNegated;
        gate.InputYOffsets = layout.InputOffsets;
        // True marks children drawn as gates of their own. Inline inputs stay false and get their
        // line and label from the gate. The array has one entry per child.
        gate.ConnectedInputs = node.Children
            .Select(child => !GateLayoutCalculator.IsInlineInput(child))
            .ToArray();

        // Only the root draws the output line. For a negated gate it starts one diameter further
        // right: X 100, GateWidth 60 and diameter 10 give 170.
        if (IsRoot)
        {
            // Berechnung der X-Koordinate der horizontalen Ausgangslinie
            // und Zeichnung der Ausgangslinie und dem Ausgangslabel
            double xCoordinateOutputLine = X + Config.Visual.GateWidth;

            // Berechnung der Y-Koordinate der horizontalen Ausgangslinie
            double yCoordinateOutputLine = Y + (gateHeight / 2);
            OutputDrawer outputDrawer = new OutputDrawer(
                Canvas,
                Config)
            {
                X = gate.IsGateNegated
                    ? xCoordinateOutputLine + Config.Circle.Diameter
                    : xCoordinateOutputLine,
                Y = yCoordinateOutputLine,
                OutputLabel = gateOutputLabel,
                Trace = new SimulatorTrace(node, SimulatorVisualKind.Signal)
            };

            outputDrawer.DrawOutput();
        }

        // Zeichnen der Input-Linien und der Input-Labels
        gate.DrawInputLinesAndLabels();
        // Zeichnen des Gatters
        gate.Draw();
        // The returned notice also becomes the tooltip of the target area, which lies on top of
        // the frame and badge.
        string? simplificationDiagnostic = SimplificationBadges.Draw(
            Canvas,
            node,
            Simplifications,
            X,
            Y,
            Config.Visual.GateWidth,
            gateHeight);

        // Unsichtbaren Zielbereich über dem Gatter anlegen
        GateVisualTarget.Add(
            Canvas,
            node,
            X,
            Y,
            Config.Visual.GateWidth,
            gateHeight,
            simplificationDiagnostic);

        // This drawer is passed on, so child gates are drawn with the same canvas, config and
        // simplifications.
        ChildGatesHandler childGatesHandler = new ChildGatesHandler(
            Canvas,
            Config,
            this)
        {
            X = X,
            Y = Y,
            Layout = layout
        };
        childGatesHandler.DrawChildGates(
            node,
            gate,
            gateHeight);
    }
}
