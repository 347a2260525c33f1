/*
 * Parses boolean expressions and lays each out as a DiagramSection: the source text on top,
 * wrapped to a width, with the gate diagram below. DrawLogicExpressions stores the sources on the
 * canvas and resets the selection, children and legend. It then stacks the sections vertically and
 * sizes the canvas around them. AddDiagramSection draws the diagram, optionally simplified, into
 * its own canvas, measures it and links clickable gates to text ranges through a source map.
 * DrawLogicExpression builds that map by reparsing the text and matching it against a given tree.
 */
using System;
using System.Linq;
using LogicParser.Models;
using LogicParser.Models.Interfaces;
using LogicParser.ParserTeil;
using Code_Visualisierer.Helpers;
using LogicZeichner.Config;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Data;
using System.Text.RegularExpressions;
using Code_Visualisierer.Simulation;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

/// <summary>
/// Controls and creates the main Gate Logic with Texts.
/// </summary>
public partial class GateController
{
    /// <summary>
    /// Margin around all content, used for the first section's top, its left edge and below the
    /// last section.
    /// </summary>
    private const double ContentPadding = 10;
    /// <summary>
    /// Gap between text and diagram, also added to the canvas width on the right.
    /// </summary>
    private const double TextDiagramSpacing = 20;
    private const double SectionSpacing = 40;

    /// <summary>
    /// Draws all logic expressions from the upper-left starting position.
    /// </summary>
    /// <param name="logicExpressions">The logic expressions to draw.</param>
    /// <param name="canvas">The target canvas.</param>
    public void DrawLogicExpressions(Canvas canvas, IEnumerable<string> logicExpressions)
    {
        ArgumentNullException.ThrowIfNull(canvas, nameof(canvas));
        ArgumentNullException.ThrowIfNull(logicExpressions, nameof(logicExpressions));
        ThemeManager.Bind(canvas, Panel.BackgroundProperty, "Diagram");
        // Every expression is parsed before anything is cleared, so a parser exception leaves the
        // existing canvas untouched.
        List<(string Source, string OutputName, LogicNodeBase Node, IReadOnlyDictionary<LogicNodeBase, SourceRange> Ranges)> parsedExpressions = [.. logicExpressions.Select(expression =>
        {
            ParsedLogicExpression parsed = _parser.ParseWithSourceMap(expression);
            return (expression, parsed.OutputName, parsed.RootNode, parsed.SourceRanges);
        })];
        // The stored sources let SetSimplified redraw and let the simulator read the exact
        // expressions shown.
        canvas.SetValue(SourceExpressionsProperty, parsedExpressions.Select(item => item.Source).ToArray());
        Selection(canvas).Reset();
        canvas.Children.Clear();
        // The legend is cleared so it lists only labels drawn in this pass.
        LabelDrawer.LabelLegend.Clear();
        canvas.HorizontalAlignment = HorizontalAlignment.Left;
        canvas.VerticalAlignment = VerticalAlignment.Top;

        double nextTop = ContentPadding;
        double maximumRight = 0;
        double bottom = ContentPadding;

        // Sections stack downward; with heights 50 and 30, the first starts at 10 and ends at 60,
        // the second starts at 100 and ends at 130, and the canvas height becomes 140.
        foreach (var item in parsedExpressions)
        {
            Canvas section = AddDiagramSection(item.Source, item.Node, item.OutputName, canvas, ContentPadding, nextTop, item.Ranges);
            maximumRight = Math.Max(maximumRight, section.Width);
            bottom = nextTop + section.Height;
            nextTop = bottom + SectionSpacing;
        }

        canvas.Width = maximumRight + TextDiagramSpacing;
        canvas.Height = bottom + ContentPadding;
        // With alignment on, a reflow shifts the diagrams so their output labels line up.
        if (GetOutputAlignment(canvas) && canvas.Children.Count > 0)
            ReflowExpressionText(canvas, canvas.Width);
        SimulatorViewBinding.BindIfRunning(canvas);
    }

    /// <summary>
    /// Draws a single logic expression.
    ///</summary>
    /// <param name="logicExpression">The logic expression to draw.</param>
    /// <param name="rootNode">The root node of the logic expression.</param>
    /// <param name="outputName">The name of the output variable.</param>
    /// <param name="canvas">The target canvas.</param>
    /// <param name="startX">The X-coordinate.</param>
    /// <param name="startY">The Y-coordinate.</param>
    public void DrawLogicExpression(string logicExpression, LogicNodeBase rootNode, string outputName, Canvas canvas, double startX, double startY)
    {
        // The map stays null when parsing fails or the trees differ; the section is then drawn
        // without text selection links.
        IReadOnlyDictionary<LogicNodeBase, SourceRange>? sourceMap = null;
        try
        {
            ParsedLogicExpression parsed = _parser.ParseWithSourceMap(logicExpression);
            Dictionary<LogicNodeBase, SourceRange> matched = [];
            // Walks both trees in parallel and fails on any constant, differing child count,
            // variable name or operator name. Entries recorded before a failure are discarded
            // because matched is then never used.
            bool Match(LogicNodeBase actual, LogicNodeBase source)
            {
                if (actual is BooleanConstantNode || actual.Children.Count != source.Children.Count)
                    return false;
                if (actual is IOperandNode actualOperand && source is IOperandNode sourceOperand)
                {
                    if (actualOperand.VariableName != sourceOperand.VariableName) return false;
                }
                else if (!(actual is IOperatorNode actualOperator && source is IOperatorNode sourceOperator && actualOperator.OperationName == sourceOperator.OperationName))
                    return false;
                matched[actual] = parsed.SourceRanges[source];
                for (int index = 0; index < actual.Children.Count; index++)
                    if (!Match(actual.Children[index], source.Children[index])) return false;
                return true;
            }
            // Any exception, such as a missing source range, lands in the catch, and the section
            // is drawn without a source map.
            if (Match(rootNode, parsed.RootNode)) sourceMap = matched;
        }
        catch (Exception)
        {
        }
        AddDiagramSection(logicExpression, rootNode, outputName, canvas, startX, startY, sourceMap);
    }

    /// <summary>
    /// Creates a complete selectable TextBox/Output diagram and reports measurements for canvas layout.
    /// </summary>
    private Canvas AddDiagramSection(string logicExpression, LogicNodeBase rootNode, string outputName, Canvas canvas, double left, double top, IReadOnlyDictionary<LogicNodeBase, SourceRange>? sourceMap = null)
    {
        // Yields the node itself followed by all of its descendants in depth-first order.
        static IEnumerable<LogicNodeBase> Descendants(LogicNodeBase node) => [node, .. node.Children.SelectMany(Descendants)];
        SimplificationResult? simplification = GetSimplified(canvas) ? BooleanSimplifier.Simplify(rootNode) : null;
        /* Das Diagramm wird in einem unabhängigen Canvas gemessen und erst nach dem Textabmaß verschoben. */
        Canvas diagram = new();
        // The simplified root is drawn when one exists, together with its annotations.
        new LogicDrawer(diagram, _drawConfig) { X = 0, Y = 0, IsRoot = true, OutputLabel = outputName, Simplifications = simplification?.Annotations }
            .DrawLogic(simplification?.Root ?? rootNode);
        SafetyDrawing.Attach(
            diagram,
            logicExpression,
            rootNode,
            sourceMap,
            simplification,
            SafetyContext(canvas));
        // Child gates are drawn at negative X, so the unbounded measure and the descendant bounds
        // capture everything, including a negative Left or Top.
        diagram.Measure(new Size(double.PositiveInfinity, double.PositiveInfinity));
        diagram.Arrange(new Rect(0, 0, 0, 0));
        diagram.UpdateLayout();
        Rect bounds = VisualTreeHelper.GetDescendantBounds(diagram);
        TextBlock text = new()
        {
            Text = logicExpression,
            FontSize = 16,
            Foreground = Brushes.Black,
            TextWrapping = TextWrapping.Wrap
        };
        ThemeManager.Bind(text, TextBlock.ForegroundProperty, "Text");
        if (sourceMap != null)
        {
            foreach (GateVisualTarget target in diagram.Children.OfType<Border>().Select(border => border.Tag).OfType<GateVisualTarget>())
            {
                // With simplification, a gate links to every original node recorded in the
                // annotations of its subtree; otherwise it links only to its own node.
                IEnumerable<LogicNodeBase> nodes = simplification is null
                    ? [target.Node]
                    : Descendants(target.Node).SelectMany(node => simplification.Annotations[node].SourceNodes);
                // Nodes missing from the source map are skipped, so only ranges that are known get
                // registered.
                Selection(canvas).Register(
                    target,
                    text,
                    nodes.Where(sourceMap.ContainsKey).Select(node => sourceMap[node]));
            }
        }
        // Requires exactly one TextBlock tagged as the output label; its X becomes the alignment
        // reference.
        TextBlock outputText = diagram.Children.OfType<TextBlock>().Single(text => text.Tag == LabelDrawer.OutputLabelTag);
        DiagramSection section = new(text, diagram, bounds, Canvas.GetLeft(outputText));
        Canvas.SetLeft(section, left);
        Canvas.SetTop(section, top);
        canvas.Children.Add(section);
        return section;
    }

    /// <summary>
    /// Sets a section width and moves the diagram beneath the wrapped text.
    /// </summary>
    private sealed class DiagramSection : Canvas
    {
        private readonly TextBlock _text;
        private readonly Canvas _diagram;
        /// <summary>
        /// Bounds of the drawn content in the diagram's own coordinates.
        /// </summary>
        private readonly Rect _bounds;
        /// <summary>
        /// Horizontal shift applied only for output alignment.
        /// </summary>
        private double _diagramOffset;

        public double NaturalWidth => Math.Max(1, _bounds.Width);
        public double AlignedWidth => NaturalWidth + _diagramOffset;
        /// <summary>
        /// Output label X measured from the left edge of the content; a label at 150 with
        /// bounds.Left −80 gives 230.
        /// </summary>
        public double OutputOffset { get; }
        public double TextWidth => _text.Width;

        public DiagramSection(TextBlock text, Canvas diagram, Rect bounds, double outputX)
        {
            _text = text;
            _diagram = diagram;
            _bounds = bounds;
            OutputOffset = outputX - bounds.Left;
            Children.Add(text);
            Children.Add(diagram);
            SetLeft(text, 0);
            SetTop(text, 0);
            // The shift places the leftmost drawn content at the section's left edge.
            SetLeft(diagram, -bounds.Left);
            SetTextWidth(NaturalWidth);
        }

        public bool SetDiagramOffset(double offset)
        {
            // Changes below 0.01 report false, so a reflow only signals real movement.
            if (Math.Abs(_diagramOffset - offset) < 0.01) return false;
            _diagramOffset = offset;
            SetLeft(_diagram, offset - _bounds.Left);
            Width = Math.Max(AlignedWidth, TextWidth);
            return true;
        }

        public bool SetTextWidth(double width)
        {
            // The text is measured again only when the width changed or its measure became
            // invalid.
            if (Math.Abs(_text.Width - width) < 0.01 && _text.IsMeasureValid) return false;
            _text.Width = width;
            _text.Measure(new Size(width, double.PositiveInfinity));
            // The diagram's top goes 20 below the text, offset by bounds.Top; 40 of text height
            // with bounds.Top −5 places the canvas at 65, so drawing starts at 60.
            double diagramTop = _text.DesiredSize.Height + TextDiagramSpacing;
            SetTop(_diagram, diagramTop - _bounds.Top);
            Width = Math.Max(AlignedWidth, width);
            Height = diagramTop + _bounds.Height;
            return true;
        }
    }
}
