using System.Windows.Controls;
using System.Windows.Shapes;
using LogicParser.Models;
using LogicParser.Nodes;
using Code_Visualisierer.Simulation;

/// <summary>
/// Beschreibt ein allgemeines Logikgatter, das Gatter-eigenschaften wie Eingänge, Ausgang, Labels und Zeichnungsparameter definiert.
/// </summary>
public abstract class Gate
{
    /// <summary>
    /// Gibt das Symbol des Gatters an, das aus der Konfigurationsdatei abgerufen wird.
    /// </summary>
    /// <returns>Das Symbol des Gatters als <see cref="string"/>.</returns>
    protected abstract string GetSymbolFromConfig();

    /// <summary>
    /// Gibt die Anzahl der Eingänge am Gatter an. 
    /// </summary>
    public int NumberOfInputs { get; }

    /// <summary>
    /// Speichert die Labels für die Eingänge eines Gatters.
    /// </summary>
    public string[] InputLabels { get; set; }

    /// <summary>
    /// Bestimmt, ob der Eingang negiert ist, was bei der Darstellung der Negation (z.B. mit einem Kreis) berücksichtigt wird.
    /// </summary>
    public bool[] IsNegated { get; set; }

    /// <summary>
    /// Die Höhe des Gatters.
    /// </summary>
    public double GateHeight { get; set; }

    /// <summary>
    /// Gibt an, ob das Gatter negiert ist, was bei der Darstellung der Negation (z.B. mit einem Kreis) berücksichtigt wird.
    /// </summary>
    public bool IsGateNegated { get; set; }

    /// <summary>
    /// X-Koordinate des Gatters
    /// </summary>
    public double X { get; set; }

    /// <summary>
    /// Y-Koordinate des Gatters
    /// </summary>
    public double Y { get; set; }

    /// <summary>
    /// Die Draw Konfigurationsdatei.
    /// </summary>
    public LogicZeichner.Config.DrawConfig Config { get; set; }

    /// <summary>
    /// The canvas must be set before Draw or DrawInputLinesAndLabels is called.
    /// </summary>
    public Canvas? Canvas
    {
        get; set;
    }

    /// <summary>
    /// These offsets are relative to Y. When null, the input positions come from
    /// InputPositionCalculator.
    /// </summary>
    public double[]? InputYOffsets
    {
        get; set;
    }

    /// <summary>
    /// True entries are skipped when drawing inputs. When null, every input gets a line and a
    /// label.
    /// </summary>
    public bool[]? ConnectedInputs
    {
        get; set;
    }

    /// <summary>
    /// Optionale Simulationszuordnung.
    /// </summary>
    public LogicParser.Models.LogicNodeBase? SimulationNode { get; set; }

    /// <summary>
    /// Initialisiert eine neue Instanz des <see cref="Gate"/> Klasse.
    /// </summary>
    /// <param name="numberOfInputs">Anzahl der Eingänge am Gatter.</param>
    /// <param name="inputLabels">Die Labels der Eingänge.</param>
    /// <param name="config">Zeichnen Konfigurationsdatei</param>
    protected Gate(int numberOfInputs, string[] inputLabels, LogicZeichner.Config.DrawConfig config, bool isGateNegated = false)
    {
        NumberOfInputs = numberOfInputs;
        InputLabels = inputLabels;
        // Every input starts out not negated; callers replace the array as a whole.
        this.IsNegated = new bool[numberOfInputs];
        Config = config;
        IsGateNegated = isGateNegated;
    }

    private string GetGateSymbolFromConfig()
    {
        return GetSymbolFromConfig();
    }

    /// <summary>
    /// Zeichnet das Logikgatter auf dem angegebenen Canvas.
    /// </summary>
    protected internal void Draw()
    {
        // The rectangle goes first so the symbol is drawn on top of it.
        DrawGateRectangle();

        // Zeichnen des Gattersymbols (AND, OR, NOT, etc.)
        var gateLabelDrawer = new LabelDrawer(Canvas!, Config)
        {
            X = X,
            Y = Y,
            Label = GetGateSymbolFromConfig(),
            Height = GateHeight
        };
        // DrawGateSymbol draws its argument, not the Label property.
        gateLabelDrawer.DrawGateSymbol(GetGateSymbolFromConfig());
        // Children[^1] is the symbol TextBlock just added by DrawGateSymbol.
        if (SimulationNode != null)
            SimulationDrawing.Attach(
                Canvas!.Children[^1],
                new SimulatorTrace(
                    SimulationNode,
                    SimulatorVisualKind.Decoration));
    }

    /// <summary>
    /// Zeichnet das Rechteck des Gatters.
    /// </summary>
    protected void DrawGateRectangle()
    {
        Rectangle gateRect = new Rectangle
        {
            Width = Config.Visual.GateWidth,
            Height = GateHeight,
            Stroke = Config.Visual.GateStrokeColor,
            StrokeThickness = Config.Visual.GateStrokeThickness,
            Fill = Config.Visual.GateFillColor
        };

        Canvas.SetLeft(gateRect, X);
        Canvas.SetTop(gateRect, Y);
        Canvas!.Children.Add(gateRect);
        Code_Visualisierer.Helpers.ThemeManager.BindDefault(
            gateRect,
            Rectangle.FillProperty,
            "GateFill");
        Code_Visualisierer.Helpers.ThemeManager.BindDefault(
            gateRect,
            Rectangle.StrokeProperty,
            "GateStroke");
        if (SimulationNode != null)
            SimulationDrawing.Attach(
                gateRect,
                new SimulatorTrace(
                    SimulationNode,
                    SimulatorVisualKind.Gate));

        // Falls das Gatter negiert ist, Kreis am Ende zeichnen
        if (IsGateNegated)
        {
            // This is the same x at which LogicDrawer starts the output line of a negated root
            // gate.
            double xCoordinateNegation = X + Config.Visual.GateWidth + Config.Circle.Diameter;
            double yCoordinateNegation = Y + GateHeight / 2;
            CircleDrawer circleDrawer = new CircleDrawer(Canvas!, Config);
            circleDrawer.Draw(xCoordinateNegation, yCoordinateNegation);
            if (SimulationNode != null)
                SimulationDrawing.Attach(
                    Canvas!.Children[^1],
                    new SimulatorTrace(
                        SimulationNode,
                        SimulatorVisualKind.Inversion));
        }
    }

    /// <summary>
    /// Zeichnet Linien und Labels für die Eingänge des Gatters.
    /// </summary>
    public void DrawInputLinesAndLabels()
    {
        // Dynamische Berechnung der Eingangs-Positionen
        double[] inputYPositions = InputYOffsets is null ? InputPositionCalculator.CalculateInputYPositions(NumberOfInputs, Y, GateHeight) : InputYOffsets.Select(offset => Y + offset).ToArray();

        // Zeichnen der Linien für die Eingänge
        for (int i = 0; i < NumberOfInputs; i++)
        {
            if (ConnectedInputs is null || !ConnectedInputs[i])
            {
                var inputLabelDrawer = new LabelDrawer(
                    Canvas!,
                    Config)
                {
                    X = X - Math.Max(
                        Config.Lines.InputLineOffset,
                        Config.Circle.Diameter + 32),
                    Y = inputYPositions[i],
                    Label = InputLabels[i]
                };

                var lineDrawer = new LineDrawer(Canvas!, Config)
                {
                    X1 = X - Math.Max(
                        Config.Lines.InputLineOffset,
                        Config.Circle.Diameter + 32),
                    Y1 = inputYPositions[i],
                    X2 = X,
                    Y2 = inputYPositions[i],
                    IsNegated = IsNegated[i]
                };
                // SimulationNode.Children is indexed by input, so it must have at least
                // NumberOfInputs entries.
                var child = SimulationNode?.Children[i];
                // For a NOT child the trace targets its operand. The NOT node is passed as the
                // inverted node only when the input is drawn negated.
                var source = child is NotNode ? child.Children[0] : child;
                if (source is not null)
                    lineDrawer.Trace = new SimulatorTrace(
                        source,
                        SimulatorVisualKind.Input,
                        IsNegated[i] ? child : null);

                // Linie zeichnen (inkl. optionaler Negation)
                lineDrawer.DrawInputLine();

                // Input-Label (Anschlussnamen links der Linie)
                if (source is not null)
                    inputLabelDrawer.Trace = new SimulatorTrace(
                        source,
                        SimulatorVisualKind.InputLabel);
                inputLabelDrawer.DrawInputLabel();
            }
        }
    }

    /// <summary>
    /// Setzt die Höhe des Gatters.
    /// </summary>
    /// <param name="height">Die Höhe, die dem Gatter zugewiesen werden soll.</param>
    public void SetGateHeight(double height)
    {
        GateHeight = height;
    }
}
