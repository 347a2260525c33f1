using LogicParser.Models;
using LogicParser.Models.Interfaces;
using Code_Visualisierer;

/// <summary>
/// Erzeugt das passende Gatter für einen Operator-Knoten.
/// </summary>
public static class GateFactory
{
    /// <summary>
    /// Erzeugt ein Gatter zum angegebenen Knoten.
    /// </summary>
    /// <param name="node">Der Operator-Knoten.</param>
    /// <param name="isRoot">Gibt an, ob der Knoten die Wurzel des Ausdrucks ist.</param>
    /// <param name="outputLabel">Das Label des Ausgangs.</param>
    /// <param name="gateOutputLabel">Das Ausgangslabel des Gatters, leer bei inneren Knoten.</param>
    /// <returns>Das erzeugte Gatter.</returns>
    public static Gate CreateGate(LogicNodeBase node, bool isRoot, string outputLabel, out string gateOutputLabel)
    {
        // Inner nodes get an empty output label.
        gateOutputLabel = isRoot ? outputLabel : "";

        if (node is IOperatorNode operatorNode)
        {
            // The gate is built with a fresh default config. LogicDrawer replaces gate.Config with
            // its own before drawing.
            var config = new LogicZeichner.Config.DrawConfig();

            // Names are matched exactly and case-sensitively. NAND and NOR are AND and OR gates
            // with a negated output.
            switch (operatorNode.OperationName)
            {
                case "NAND":
                    return new AndGate(node.Children.Count, new string[node.Children.Count], config, true);
                case "NOR":
                    return new OrGate(node.Children.Count, new string[node.Children.Count], config, true);
                case "AND":
                    return new AndGate(node.Children.Count, new string[node.Children.Count], config, false);
                case "OR":
                    return new OrGate(node.Children.Count, new string[node.Children.Count], config, false);
                case "NOT":
                    // A NOT gate always has one input, whatever the child count.
                    return new NotGate(1, new string[1], config);
                default:
                    throw new Exception("Unbekannter Operator " + operatorNode.OperationName);
            }
        }

        // Operand nodes must be handled before this call; LogicDrawer draws them as direct
        // connections.
        throw new Exception("Unbekannter Node-Typ");
    }
}
