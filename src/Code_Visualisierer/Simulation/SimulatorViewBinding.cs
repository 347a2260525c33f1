/*
 * Overlays a running logic simulation on diagrams already drawn on a canvas, then removes it
 * again. When it binds, it saves the original look of each traced visual as undo actions, adds
 * switches and value labels, and records update actions that recolour everything from the
 * session's values. Refresh runs all update actions against one shared evaluation function;
 * Restore runs the undo actions and clears both lists. A canvas holds at most one active binding
 * through an attached property, and creating a new binding stops the previous one. An optional
 * safety focus dims visuals outside the chosen safety function and blocks toggling its inputs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;
using System.Windows.Shapes;
using Code_Visualisierer.Helpers;
using LogicParser.Models;
using LogicParser.Models.Interfaces;

namespace Code_Visualisierer.Simulation;

internal sealed class SimulatorViewBinding
{
    /// <summary>
    /// Attached property on the owner canvas that points to its active binding; Active reads it and
    /// Stop clears it.
    /// </summary>
    private static readonly DependencyProperty ActiveProperty = DependencyProperty.RegisterAttached(
        "ActiveSimulator", typeof(SimulatorViewBinding), typeof(SimulatorViewBinding), new PropertyMetadata(null));
    private readonly Canvas _owner;
    private readonly Style _style;
    private readonly Action _changed;
    private readonly Action _sourceChanged;
    /// <summary>
    /// Undo stack filled during Bind with actions that put back original brushes, sizes, handlers
    /// and added children; Restore replays it newest first.
    /// </summary>
    private readonly List<Action> _restore = new();
    /// <summary>
    /// Per-refresh actions, each given a function (node, diagram index, use previous values) that
    /// returns the node's logic level.
    /// </summary>
    private readonly List<Action<Func<LogicNodeBase, int, bool, bool>>> _update = new();
    public SimulatorSession Session { get; }
    public bool Enabled { get; set; } = true;
    /// <summary>
    /// Inputs that may be toggled while a safety focus is set; this set is only consulted when
    /// _safetyFocus is not null.
    /// </summary>
    private readonly HashSet<SimulatorInput> _focusInputs = new();
    private string? _safetyFocus;
    internal bool IsInputRelevant(SimulatorInput input)
    {
        // With no focus every input is relevant; with a focus only the inputs collected by
        // SetSafetyFocus are.
        return _safetyFocus == null || _focusInputs.Contains(input);
    }
    internal void SetSafetyFocus(string? id)
    {
        // A null id clears the focus and leaves the set empty, so every input becomes relevant
        // again.
        _safetyFocus = id;
        _focusInputs.Clear();
        var safety = GateController.SafetyContext(_owner);
        if (id != null && safety != null)
        {
            for (int c = 0; c < Session.Expressions.Count; c++)
            {
                string expression = Session.Expressions[c];
                // Each expression is parsed again with a source map so that every operand node can
                // be matched to its text range, which is what the safety context uses to look up
                // membership.
                var parsed = new LogicParser.ParserTeil.Parser().ParseWithSourceMap(expression);
                foreach (var sourceRange in parsed.SourceRanges)
                {
                    if (sourceRange.Key is not IOperandNode operand) continue;
                    var membership = safety.Membership(expression, sourceRange.Value);
                    // With shared inputs all circuits use index -1, so one key covers the same
                    // variable in every expression; this must match the key that Toggle builds.
                    if (membership.Contains(id)) _focusInputs.Add(new SimulatorInput(Session.SharedInputs ? -1 : c, operand.VariableName));
                }
            }
        }
        // Refresh reruns the update actions so that dimming and switch enabling follow the new
        // focus without a rebind.
        Refresh();
    }

    public SimulatorViewBinding(Canvas canvas, SimulatorSession session, Style style, Action changed, Action sourceChanged)
    {
        // Stopping the previous binding first restores its changes, so the originals captured by
        // Bind below are the real undecorated values.
        Active(canvas)?.Stop();
        _owner = canvas;
        Session = session;
        _style = style;
        _changed = changed;
        _sourceChanged = sourceChanged;
        canvas.SetValue(ActiveProperty, this);
        Bind();
    }

    public static SimulatorViewBinding? Active(Canvas canvas) =>
        canvas.GetValue(ActiveProperty) as SimulatorViewBinding;

    public static void BindIfRunning(Canvas canvas)
    {
        var binding = Active(canvas);
        if (binding == null) return;
        // If the canvas now shows different expressions, the session is out of date and the owner
        // is notified through the callback; otherwise only the visuals are bound again, for
        // example after a redraw.
        if (!GateController.SimulationExpressions(canvas).SequenceEqual(binding.Session.Expressions))
            binding._sourceChanged();
        else binding.Bind();
    }

    public void Stop()
    {
        Restore();
        // The property is cleared only if it still points to this instance, because a newer
        // binding may have replaced it already.
        if (Active(_owner) == this) _owner.ClearValue(ActiveProperty);
    }

    private void Restore()
    {
        // Running in reverse means that when several undo actions touch the same property, the
        // first one registered, which holds the value from before binding, runs last and wins.
        for (int c = _restore.Count - 1; c >= 0; c--) _restore[c]();
        _restore.Clear();
        _update.Clear();
    }

    private static bool Switchable(LogicNodeBase node)
    {
        // Constant nodes are operands but have a fixed value, so they never get a switch or a
        // clickable label.
        return node is IOperandNode && node is not BooleanConstantNode;
    }

    public void Toggle(int circuit, string name)
    {
        // The relevance key uses -1 under shared inputs, matching the keys built in
        // SetSafetyFocus.
        if (!Enabled || !IsInputRelevant(new SimulatorInput(Session.SharedInputs ? -1 : circuit, name)))
            return;
        // The session changes first, then every visual is recoloured, and only then is the owner
        // told about the change.
        Session.Toggle(circuit, name); Refresh(); _changed();
    }

    /// <summary>
    /// Adds a view-owned decoration (an input switch or value label) to a rendered diagram.
    /// The visual is tracked and removed again by Restore.
    /// </summary>
    private void AddDecoration(Canvas diagram, UIElement visual, double x, double y)
    {
        // The decoration goes on the diagram canvas itself at z-index 20 so that it sits above the
        // wires and gates; the matching undo action removes it again.
        Canvas.SetLeft(visual, x);
        Canvas.SetTop(visual, y);
        Panel.SetZIndex(visual, 20);
        diagram.Children.Add(visual);
        _restore.Add(() => diagram.Children.Remove(visual));
    }

    private void Bind()
    {
        // Clearing the old closures first keeps visuals from being decorated twice and keeps stale
        // update actions from running.
        Restore();
        int index = 0;
        foreach (Canvas field in _owner.Children.OfType<Canvas>())
        {
            // Only children whose second child is a canvas count as diagrams, and index counts
            // only those, so a skipped child does not shift the circuit numbers.
            if (field.Children.Count < 2 || field.Children[1] is not Canvas canvas) continue;
            var currentIndex = index++;
            var membership = SafetyDrawing.Get(canvas);
            bool Relevant(LogicNodeBase node)
            {
                // While a focus is set, a diagram without a membership map treats every node as
                // unrelated.
                return _safetyFocus is null || (membership is not null && membership.TryGetValue(node, out var ids)
                    && ids.Contains(_safetyFocus));
            }
            void Reveal(FrameworkElement visual, LogicNodeBase node)
            {
                double opacity = visual.Opacity;
                _restore.Add(() => visual.Opacity = opacity);
                var originalStroke = (visual as Shape)?.Stroke;
                var originalShape = visual as Shape;
                // Each Reveal also registers an undo action for the stroke of any shape, so stroke
                // dimming is undone even on shapes whose own handler does not save it.
                if (originalShape != null) _restore.Add(() => ThemeManager.RestoreBrush(originalShape, Shape.StrokeProperty, originalStroke));
                if (visual is Border secondaryBorder)
                {
                    var originalBorder = secondaryBorder.BorderBrush;
                    var originalBackground = secondaryBorder.Background;
                    var originalInk = (secondaryBorder.Child as TextBlock)?.Foreground;
                    void RestoreBorder()
                    {
                        ThemeManager.RestoreBrush(secondaryBorder, Border.BorderBrushProperty, originalBorder);
                        ThemeManager.RestoreBrush(secondaryBorder, Border.BackgroundProperty, originalBackground);
                        if (secondaryBorder.Child is TextBlock childText) ThemeManager.RestoreBrush(childText, TextBlock.ForegroundProperty, originalInk);
                    }
                    _restore.Add(RestoreBorder);
                    // The border is reset to its originals on every refresh before the dimming
                    // action runs, so a node that becomes related again loses its muted colours.
                    _update.Add(value => RestoreBorder());
                }
                _update.Add(value =>
                {
                    bool related = Relevant(node);
                    // Unrelated visuals keep 38 percent of their saved opacity; for example 1.0
                    // becomes 0.38.
                    visual.Opacity = related ? opacity : opacity * 0.38;
                    if (related)
                    {
                        // Wires and text get their colour again from their own update actions, but
                        // a rectangle's stroke is only ever muted here, so it has to be restored
                        // explicitly.
                        if (visual is Rectangle rectangle)
                            ThemeManager.RestoreBrush(rectangle, Shape.StrokeProperty, originalStroke);
                    }
                    else
                    {
                        if (visual is Shape shape)
                        {
                            shape.Stroke = ThemeManager.Brush("Muted");
                            // This runs after the gate's own fill action, because Reveal is called
                            // last for each visual, so the muted fill overrides the high or low
                            // fill.
                            if (shape is Rectangle) shape.Fill = ThemeManager.Brush("Control");
                        }
                        if (visual is TextBlock text)
                            text.Foreground = ThemeManager.Brush("Muted");
                        if (visual is ToggleButton input)
                        {
                            input.Background = ThemeManager.Brush("Control");
                            input.Foreground = ThemeManager.Brush("Muted");
                            input.BorderBrush = ThemeManager.Brush("Muted");
                        }
                        if (visual is Border border)
                        {
                            border.BorderBrush = ThemeManager.Brush("Muted");
                            if (border.Background != null)
                                border.Background = ThemeManager.Brush("Control");
                            if (border.Child is TextBlock childText)
                                childText.Foreground = ThemeManager.Brush("Muted");
                        }
                    }
                });
            }
            // A copy is taken because AddDecoration adds children to this same canvas, and
            // changing the collection while iterating over it would throw.
            foreach (var visual in canvas.Children.OfType<FrameworkElement>().ToArray())
            {
                if (SimulationDrawing.Get(visual) is not { } trace) continue;
                if (visual is Line wire)
                {
                    var (stroke, thickness, dash, start, end) = (wire.Stroke, wire.StrokeThickness, wire.StrokeDashArray, wire.StrokeStartLineCap, wire.StrokeEndLineCap);
                    _restore.Add(() =>
                    {
                        ThemeManager.RestoreBrush(wire, Shape.StrokeProperty, stroke);
                        wire.StrokeThickness = thickness;
                        wire.StrokeDashArray = dash;
                        wire.StrokeStartLineCap = start;
                        wire.StrokeEndLineCap = end;
                    });
                    _update.Add(value =>
                    {
                        bool high = value(trace.Node, currentIndex, false);
                        // A wire counts as transient when previous values exist and its level
                        // differs from them; it is then drawn at 3.5 instead of 2.0.
                        bool transient = Session.PreviousValues != null && high != value(trace.Node, currentIndex, true);
                        wire.Stroke = high ? SimulatorPalette.High : SimulatorPalette.Low;
                        wire.StrokeThickness = transient ? 3.5 : 2.0;
                        wire.StrokeDashArray = null;
                        wire.StrokeStartLineCap = PenLineCap.Round;
                        wire.StrokeEndLineCap = PenLineCap.Round;
                    });
                    // Switches go only on horizontal input wires at least 22 units long, which
                    // leaves room for a 20-unit button.
                    if (Math.Abs(wire.Y1 - wire.Y2) < 0.01 && Math.Abs(wire.X2 - wire.X1) >= 22 &&
                        trace.Kind == SimulatorVisualKind.Input && Switchable(trace.Node))
                    {
                        var input = new ToggleButton { Style = _style, Width = 20, Height = 20,
                            Padding = new Thickness(0), FontSize = 10, ToolTip = ((IOperandNode)trace.Node).VariableName };
                        input.Click += (_, _) => Toggle(currentIndex, ((IOperandNode)trace.Node).VariableName);
                        // The button is centred on the given switch position or on the wire's
                        // midpoint; for example X1=40 and X2=100 give a left edge of 60 and a top
                        // 10 above the wire.
                        AddDecoration(canvas, input, (trace.InputSwitchX ?? (wire.X1 + wire.X2) / 2) - 10, wire.Y1 - 10);
                        _update.Add(value =>
                        {
                            bool high = value(trace.Node, currentIndex, false);
                            SimulatorPalette.State(input, high); input.Content = high ? "1" : "0";
                            // A disabled binding or an input outside the focus disables the
                            // button, which adds to the check in Toggle.
                            input.IsEnabled = Enabled && Relevant(trace.Node);
                        });
                        Reveal(input, trace.Node);
                    }
                    else if (Math.Abs(wire.Y1 - wire.Y2) < 0.01 && Math.Abs(wire.X2 - wire.X1) >= 22)
                    {
                        var label = new TextBlock
                        {
                            FontSize = 10, Width = 14, TextAlignment = TextAlignment.Center
                        };
                        ThemeManager.Bind(label, TextBlock.BackgroundProperty, "Diagram");
                        var plate = new Border { Child = label, IsHitTestVisible = false };
                        // The plate is not hit-testable, so it never takes clicks meant for the
                        // diagram below; the offset of 7 centres the 14-unit label.
                        AddDecoration(canvas, plate, (wire.X1 + wire.X2) / 2 - 7, wire.Y1 - 7);
                        _update.Add(value =>
                        {
                            bool high = value(trace.Node, currentIndex, false);
                            label.Text = high ? "1" : "0";
                            label.Foreground = high ? SimulatorPalette.High : SimulatorPalette.Low;
                        });
                        // Reveal is given the inner label and not the plate, so dimming works on
                        // the text and its saved opacity.
                        Reveal(label, trace.Node);
                    }
                }
                else if (visual is Rectangle gate)
                {
                    var fill = gate.Fill; _restore.Add(() => ThemeManager.RestoreBrush(gate, Shape.FillProperty, fill));
                    _update.Add(value => gate.Fill = value(trace.Node, currentIndex, false)
                        ? SimulatorPalette.HighFill : SimulatorPalette.LowFill);
                }
                else if (visual is Ellipse inversion)
                {
                    var stroke = inversion.Stroke;
                    _restore.Add(() => ThemeManager.RestoreBrush(inversion, Shape.StrokeProperty, stroke));
                    _update.Add(value => inversion.Stroke = value(trace.Node, currentIndex, false)
                        ? SimulatorPalette.High : SimulatorPalette.Low);
                }
                else if (visual is TextBlock text)
                {
                    var foreground = text.Foreground;
                    var cursor = text.Cursor;
                    _restore.Add(() =>
                    {
                        ThemeManager.RestoreBrush(text, TextBlock.ForegroundProperty, foreground);
                        text.Cursor = cursor;
                    });
                    _update.Add(value =>
                    {
                        // Decoration text keeps its original colour and is never tied to a logic
                        // level.
                        if (trace.Kind == SimulatorVisualKind.Decoration)
                        {
                            ThemeManager.RestoreBrush(text, TextBlock.ForegroundProperty, foreground);
                            return;
                        }
                        bool high = value(trace.Node, currentIndex, false);
                        text.Foreground = high
                            ? SimulatorPalette.High : SimulatorPalette.Low;
                    });
                    if (trace.Kind == SimulatorVisualKind.InputLabel && Switchable(trace.Node))
                    {
                        text.Cursor = System.Windows.Input.Cursors.Hand;
                        var click = new System.Windows.Input.MouseButtonEventHandler((_, e) =>
                        {
                            // Marking the event handled keeps the click from reaching parent
                            // elements as well.
                            e.Handled = true;
                            if (Relevant(trace.Node)) Toggle(currentIndex, ((IOperandNode)trace.Node).VariableName);
                        });
                        text.MouseLeftButtonDown += click;
                        // The handler is detached on restore, so rebinding does not stack a second
                        // toggle on the same label.
                        _restore.Add(() => text.MouseLeftButtonDown -= click);
                    }
                }
                Reveal(visual, trace.Node);
            }
        }
        Refresh();
    }

    public void Refresh()
    {
        // Each refresh starts with empty caches, kept apart for current and previous values and
        // for each diagram index, so results computed for one node are reused by the other visuals
        // of that refresh.
        var current = new Dictionary<int, Dictionary<LogicNodeBase, bool>>();
        var previous = new Dictionary<int, Dictionary<LogicNodeBase, bool>>();
        bool Value(LogicNodeBase node, int index, bool old)
        {
            var source = old ? previous : current;
            if (!source.TryGetValue(index, out var cache)) source[index] = cache = new Dictionary<LogicNodeBase, bool>();
            // With old set, the previous values are passed, which may be null.
            return Session.EvaluateCached(node, index, old ? Session.PreviousValues : Session.Values, cache);
        }
        foreach (var update in _update) update(Value);
    }
}
