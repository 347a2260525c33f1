using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using Code_Visualisierer.Helpers;
using LogicParser.Models;

/// <summary>
/// Links each drawn gate of one canvas to the characters of its source expression. Clicking a
/// gate or a character selects one gate; the gate and its text ranges are highlighted together.
/// </summary>
public sealed class GateTextSelection
{
    private sealed record Entry(GateVisualTarget Target, TextBlock Text, IReadOnlyList<SourceRange> Ranges);

    private readonly Action _reflow;
    private readonly List<Entry> _entries = [];
    private Entry? _selected;

    /// <summary>
    /// One selection serves one canvas, which keeps it; <paramref name="reflow"/> re-lays out that
    /// canvas after the highlighted text changed.
    /// </summary>
    public GateTextSelection(Canvas canvas, Action reflow)
    {
        _reflow = reflow;
    }

    /// <summary>
    /// Registers a gate with its ranges, which are offsets into <c>text.Text</c> and may overlap.
    /// </summary>
    public void Register(GateVisualTarget target, TextBlock text, IEnumerable<SourceRange> ranges)
    {
        // A text holds several gates; its click handler is added with its first gate only.
        if (!_entries.Any(other => other.Text == text))
            text.MouseLeftButtonDown += (_, args) => SelectAt(text, args);
        Entry entry = new(target, text, [.. ranges]);
        _entries.Add(entry);
        // The canvas captures the mouse on button-down for panning, so selection happens there too.
        target.Visual.MouseLeftButtonDown += (_, _) => Select(entry);
    }

    /// <summary>
    /// Removes the highlight and reflows the text; returns whether anything was selected.
    /// </summary>
    public bool Clear()
    {
        if (_selected is null) return false;
        Unhighlight();
        _reflow();
        return true;
    }

    /// <summary>
    /// Forgets all registrations and the selection, because the canvas is about to be cleared.
    /// </summary>
    public void Reset()
    {
        Unhighlight();
        _entries.Clear();
    }

    /// <summary>
    /// Re-applies the theme brushes to the current highlight.
    /// </summary>
    public void RefreshTheme()
    {
        if (_selected is null) return;
        Highlight(_selected);
    }

    private void SelectAt(TextBlock text, MouseButtonEventArgs args)
    {
        TextPointer? pointer = text.GetPositionFromPoint(args.GetPosition(text), false);
        if (pointer is null) return;
        // On a character's trailing half the pointer stands after it and faces backward, so the
        // clicked character is the one before it.
        int index = new TextRange(text.ContentStart, pointer).Text.Length
            - (pointer.LogicalDirection == LogicalDirection.Backward ? 1 : 0);
        // The innermost gate is the one whose range around the character is the shortest.
        Entry? innermost = _entries
            .Where(entry => entry.Text == text)
            .SelectMany(entry => entry.Ranges.Where(range => range.Start <= index && index < range.End)
                .Select(range => (entry, range.Length)))
            .OrderBy(candidate => candidate.Length)
            .Select(candidate => candidate.entry)
            .FirstOrDefault();
        if (innermost != null) Select(innermost);
    }

    private void Select(Entry entry)
    {
        Unhighlight();
        _selected = entry;
        Highlight(entry);
        _reflow();
    }

    private void Highlight(Entry entry)
    {
        entry.Target.Visual.Background = ThemeManager.Brush("GateSelection");
        entry.Target.Visual.BorderBrush = ThemeManager.Brush("SelectionInk");
        // The text is rebuilt from runs of the same string, so text.Text stays unchanged.
        string source = entry.Text.Text;
        Brush selection = ThemeManager.Brush("Selection");
        entry.Text.Inlines.Clear();
        int cursor = 0;
        foreach (SourceRange range in SourceRange.Merge(entry.Ranges))
        {
            int start = Math.Clamp(range.Start, cursor, source.Length);
            int end = Math.Clamp(range.End, start, source.Length);
            if (start > cursor) entry.Text.Inlines.Add(new Run(source[cursor..start]));
            if (end > start) entry.Text.Inlines.Add(new Run(source[start..end]) { Background = selection });
            cursor = end;
        }
        if (cursor < source.Length) entry.Text.Inlines.Add(new Run(source[cursor..]));
    }

    private void Unhighlight()
    {
        if (_selected is null) return;
        _selected.Target.Visual.Background = Brushes.Transparent;
        _selected.Target.Visual.BorderBrush = Brushes.Transparent;
        // The highlighted runs are replaced with one plain run of the same string.
        string source = _selected.Text.Text;
        _selected.Text.Inlines.Clear();
        _selected.Text.Inlines.Add(new Run(source));
        _selected = null;
    }
}
