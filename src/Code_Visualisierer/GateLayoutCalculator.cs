/*
 * Computes a gate diagram's vertical layout bottom-up: each node's layout is built after its
 * children's and holds its height, each input pin's y offset and each child block's top offset,
 * all relative to the node's top. Operands and NOT nodes count as inline inputs rather than
 * stacked sub-blocks.
 */
using LogicParser.Models;
using LogicParser.Models.Interfaces;
using LogicParser.Nodes;
using LogicZeichner.Config;
using System.Linq;

namespace Code_Visualisierer;

public static class GateLayoutCalculator
{
    public static bool IsInlineInput(LogicNodeBase node) =>
        node is IOperandNode || node is NotNode;

    public static GateLayout Calculate(LogicNodeBase node, DrawConfig config)
    {
        var children = node.Children.Select(child => Calculate(child, config)).ToArray();
        var inputOffsets = new double[children.Length];
        var childTopOffsets = new double[children.Length];
        double minGateHeight = config.Visual.GateMinHeight;
        double height;

        // Also taken with no children. Height grows by the minimum per input and pins split it
        // evenly: with minimum 40 and two inputs, height 80 and pins at 26.7 and 53.3, each child
        // centred on its pin.
        if (node.Children.All(IsInlineInput))
        {
            height = Math.Max(minGateHeight, minGateHeight * children.Length);
            for (int i = 0; i < children.Length; i++)
            {
                inputOffsets[i] = (i + 1) * height / (children.Length + 1);
                childTopOffsets[i] = inputOffsets[i] - children[i].Height / 2;
            }
        }
        else
        {
            double spacing = config.Spacing.VerticalSpacing;
            double inlineHeight = Math.Max(minGateHeight / 2,
                config.Text.InputLabelFontSize + config.Spacing.InputVerticalSpacing);
            height = Math.Max(minGateHeight,
                children.Sum(child => IsInlineInput(child.Node) ? inlineHeight : child.Height) +
                Math.Max(0, children.Length - 1) * spacing);

            // Children stack from the top with spacing between, inline ones taking the reduced
            // height, and each pin sits at its child's centre: a 40-high child, an inline child of
            // 20 and spacing 10 give tops 0 and 50 and pins 20 and 60.
            double currentTop = 0;
            for (int i = 0; i < children.Length; i++)
            {
                double childHeight = IsInlineInput(children[i].Node) ? inlineHeight : children[i].Height;
                childTopOffsets[i] = currentTop;
                inputOffsets[i] = currentTop + childHeight / 2;
                currentTop += childHeight + spacing;
            }
        }

        return new GateLayout(node, height, children, inputOffsets, childTopOffsets);
    }
}

public sealed class GateLayout
{
    public LogicNodeBase Node { get; }
    public double Height { get; }
    public IReadOnlyList<GateLayout> Children { get; }
    public double[] InputOffsets { get; }
    public double[] ChildTopOffsets { get; }

    internal GateLayout(LogicNodeBase node, double height, GateLayout[] children,
        double[] inputOffsets, double[] childTopOffsets)
    {
        Node = node;
        Height = height;
        Children = children;
        InputOffsets = inputOffsets;
        ChildTopOffsets = childTopOffsets;
    }
}
