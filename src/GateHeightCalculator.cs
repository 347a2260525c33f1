/*
 * Leaves get the minimum height; other nodes the sum of their children's, at least the minimum, so
 * three operands at minimum 40 give 120.
 */
using LogicParser.Models;
using LogicZeichner.Config;

public static class GateHeightCalculator
{
    public static double CalculateGateHeight(LogicNodeBase node, DrawConfig config)
    {
        double sumOfChildHeights = 0;

        foreach (var child in node.Children)
        {
            sumOfChildHeights += CalculateGateHeight(child, config);
        }

        return Math.Max(sumOfChildHeights, config.Visual.GateMinHeight);
    }
}
