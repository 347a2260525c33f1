/*
 * Draws every non-inline child of a gate to the left of the parent and wires each child's output
 * to the matching parent input. DrawChildGates uses the Layout property when set, or computes one
 * from the node and Config. For each child it creates a separate LogicDrawer at the child's layout
 * position, then draws a connection line traced to that child. X and Y give the parent gate's left
 * edge and top; child positions and input heights are offsets from Y.
 */
using System.Diagnostics;
using System.Linq;
using System.Windows.Controls;
using System.Windows.Media;
using Code_Visualisierer;
using Code_Visualisierer.Simulation;
using LogicParser.Models;
using LogicParser.Models.Interfaces;
using LogicZeichner.Config;

public class ChildGatesHandler
{
    public double X { get; set; }
    public double Y { get; set; }

    public Canvas Canvas { get; }
    public DrawConfig Config { get; }
    public LogicDrawer LogicDrawer { get; }
    public GateLayout? Layout { get; set; }

    public ChildGatesHandler(Canvas canvas, DrawConfig config, LogicDrawer logicDrawer)
    {
        Canvas = canvas;
        Config = config;
        LogicDrawer = logicDrawer;
    }

    public void DrawChildGates(LogicNodeBase node, Gate gate, double gateHeight)
    {
        // A preset Layout takes precedence; only when it is null is the layout calculated here.
        GateLayout layout = Layout ?? GateLayoutCalculator.Calculate(node, Config);
        // Converts the layout's relative input offsets into absolute canvas heights, indexed by
        // child position just like layout.Children and ChildTopOffsets.
        double[] inputYPositions = [.. layout.InputOffsets.Select(offset => Y + offset)];

        for (int i = 0; i < node.Children.Count; i++)
        {
            LogicNodeBase child = node.Children[i];
            // Inline inputs get neither a child gate nor a connection line from this handler.
            if (GateLayoutCalculator.IsInlineInput(child)) continue;

            GateLayout childLayout = layout.Children[i];
            double childHeight = childLayout.Height;
            double childYPosition = Y + layout.ChildTopOffsets[i];
            // Every child column sits a fixed distance to the left of the parent's X.
            double childGateX = X - Config.Spacing.ChildXOffset;
            IOperatorNode? childOperatorNode = child as IOperatorNode;

            // Kindtypen: (NAND, NOR, OR, AND, NOT, Variable, Konstante)
            DrawChildGate(child, childGateX, childYPosition, childLayout);

            double childCenterY = childYPosition + childHeight / 2;
            double parentInputY = inputYPositions[i];
            double childOutputX = childGateX + Config.Visual.GateWidth;
            // NAND and NOR carry an inversion circle after the gate body, so the wire starts past
            // it; e.g. GateWidth 60 and Diameter 10 start the line at childGateX + 70.
            if (childOperatorNode?.OperationName == "NAND" || childOperatorNode?.OperationName == "NOR")
            {
                childOutputX += Config.Circle.Diameter;
            }
            ConnectChildGate(childOutputX, childCenterY, X, parentInputY, child);
        }
    }
    private void DrawChildGate(LogicNodeBase child, double childGateX, double childYPosition, GateLayout layout)
    {
        // The child drawer shares the canvas, config and simplification annotations, but is not a
        // root and gets no output label.
        LogicDrawer childDrawer = new LogicDrawer(Canvas, Config)
        {
            X = childGateX,
            Y = childYPosition,
            IsRoot = false,
            OutputLabel = null,
            Simplifications = LogicDrawer.Simplifications
        };
        childDrawer.DrawLogic(child, layout);
    }

    private void ConnectChildGate(double childOutputX, double childCenterY, double parentX, double parentInputY, LogicNodeBase child)
    {
        // The line runs from the child's vertical centre to the parent input and is tagged with a
        // Signal trace of the child node for the simulator.
        LineDrawer connectionDrawer = new(Canvas, Config)
        {
            X1 = childOutputX,
            Y1 = childCenterY,
            X2 = parentX,
            Y2 = parentInputY,
            Trace = new SimulatorTrace(child, SimulatorVisualKind.Signal)
        };
        connectionDrawer.DrawConnection();
    }
}
