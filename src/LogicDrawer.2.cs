using LogicParser.Models.Interfaces;
using LogicParser.Models;
using LogicZeichner.Config;
using System.Windows.Controls;
using System.Windows.Media;
using LogicZeichner.VisualElements;
using System;
using Code_Visualisierer.Zeichner_Modul.GateBase;



// main drawing logic class
public class LogicDrawer
{
    public Canvas Canvas { get; set; }
    public bool IsTemp { get; set; }
    public double X { get; set; }
    public double Y { get; set; }
    public DrawConfig Config { get; }
    public bool IsRoot { get; set; } // whether the node is the root
    public string OutputLabel { get; set; } // output name when root

    // constructor for temporary size calculations
    public LogicDrawer(DrawConfig config)
    {
        Canvas = new Canvas();
        IsTemp = true;
        Config = config;
    }

    // normal constructor
    public LogicDrawer(Canvas canvas, DrawConfig config)
    {
        Canvas = canvas;
        IsTemp = false;
        Config = config;
    }

    // DrawLogic: if root is operand, draw connection; 
    // otherwise create gate and draw inputs and output line
    public void DrawLogic(LogicNodeBase node)
    {
        // A root needs an output name; child drawers reset OutputLabel to null and clear IsRoot
        // together.
        if (IsRoot && OutputLabel == null)
            throw new ArgumentNullException(nameof(OutputLabel), "OutputLabel cannot be null when IsRoot is true.");

        // A bare operand gets no gate, only a dashed line from input name to output name.
        if (node is IOperandNode operandNode)
        {
            var directDrawer = new DirectConnectionDrawer(Canvas, Config)
            {
                X = X,
                Y = Y,
                InputLabel = operandNode.VariableName,
                OutputLabel = OutputLabel
            };

            directDrawer.DrawDirectConnection();
            return;
        }

        string gateOutputLabel;
        // For non-root nodes the factory returns an empty output label.
        Gate gate = GateFactory.CreateGate(node, IsRoot, OutputLabel, out gateOutputLabel);

        double gateHeight = GateHeightCalculator.CalculateGateHeight(node, Config);
        gate.SetGateHeight(gateHeight);

        gate.Canvas = Canvas;
        gate.X = X;
        gate.Y = Y;
        gate.Config = Config;

        string[] inputLabels;
        bool[] isNegated;
        GateInputPreparer.PrepareGateInputs(node, out inputLabels, out isNegated);

        gate.InputLabels = inputLabels;
        gate.IsNegated = isNegated;

        // if root -> draw output line and label (skip GetNewOutputLabel)
        if (IsRoot)
        {
            // A negated gate starts its output line at the centre of the negation circle instead
            // of the gate edge.
            double outputLineStartX = X + Config.Visual.GateWidth;
            double outputY = Y + gateHeight / 2;

            var outputDrawer = new OutputDrawer(Canvas, Config)
            {
                X = gate.IsGateNegated
                    ? outputLineStartX + Config.Circle.Diameter / 2
                    : outputLineStartX, // end of gate
                Y = outputY,
                OutputLabel = gateOutputLabel // use root output name
            };
            outputDrawer.DrawOutput();
        }

        // draw gate input lines and labels
        gate.DrawInputLinesAndLabels();

        // draw gate rectangle and symbol
        gate.Draw();
        // This same drawer is passed on and its X, Y, IsRoot and OutputLabel are overwritten for
        // each child, so none of them can be relied on after this call.
        var childGatesHandler = new ChildGatesHandler
            (Canvas, Config, this)
        {
            X = X,
            Y = Y
        };

        childGatesHandler.DrawChildGates(node, gate, gateHeight);

    }
}
