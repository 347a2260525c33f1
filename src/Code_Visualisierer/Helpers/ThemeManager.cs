/*
 * Keeps one light and one dark brush palette under the same string keys and pushes the active one
 * onto registered elements and windows. Bind records which palette key each dependency property
 * uses, so SetDark can reapply every binding when the theme flips. Attach gives each window its
 * palette resources, system color overrides and title-bar setting. All tracking goes through weak
 * references, so themed elements can still be collected. LoadPreference reads the saved choice
 * from the current user's registry. SetDark with persist left true writes the choice back through
 * the replaceable StorePreference delegate.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;
using System.Security;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interop;
using System.Windows.Media;
using Microsoft.Win32;

namespace Code_Visualisierer.Helpers;

/// <summary>
/// Keeps the small, explicit theme palette in one module: resource values are mapped
/// to theme and system brush keys, raw code-behind brushes are bound as dependency
/// properties, and window title bars follow the theme through the DWM API.
/// </summary>
internal static class ThemeManager
{
    /// <summary>
    /// Registry subkey under HKEY_CURRENT_USER holding the DWORD value DarkMode, read by
    /// LoadPreference and written by WritePreference.
    /// </summary>
    private const string PreferencePath = @"Software\EVNOVIK\CodeVisualisierer";
    /// <summary>
    /// Per-element map from themed property to palette key; if it is present, the element is
    /// already in Elements, so Bind registers it only once.
    /// </summary>
    private static readonly DependencyProperty BindingsProperty =
        DependencyProperty.RegisterAttached("ThemeBindings", typeof(Dictionary<DependencyProperty, string>), typeof(ThemeManager));
    /// <summary>
    /// Optional per-window action, run at the end of every ApplyWindow after the window's resources
    /// are updated.
    /// </summary>
    private static readonly DependencyProperty CallbackProperty =
        DependencyProperty.RegisterAttached("ThemeCallback", typeof(Action), typeof(ThemeManager));
    /// <summary>
    /// Pruned in SetDark and at every 256th new element in Bind; Windows is pruned only in SetDark.
    /// </summary>
    private static readonly List<WeakReference<FrameworkElement>> Elements = new();
    private static readonly List<WeakReference<Window>> Windows = new();
    private static readonly IReadOnlyDictionary<string, Brush> Light = Palette(false);
    private static readonly IReadOnlyDictionary<string, Brush> Dark = Palette(true);

    /// <summary>
    /// Starts false, so the light palette is used until SetDark or LoadPreference runs.
    /// </summary>
    internal static bool IsDark { get; private set; }

    /// <summary>
    /// Both palettes have the same keys, because the dark one overwrites entries in a copy of the
    /// light map; an unknown key throws KeyNotFoundException.
    /// </summary>
    internal static Brush Brush(string key) => (IsDark ? Dark : Light)[key];

    private static Brush Colour(string hex)
    {
        var brush = new SolidColorBrush((Color)ColorConverter.ConvertFromString(hex));
        // A frozen brush cannot be changed, so one instance can be shared by every element and
        // window.
        brush.Freeze();
        return brush;
    }

    private static IReadOnlyDictionary<string, Brush> Palette(bool dark)
    {
        var brushes = new Dictionary<string, Brush>
        {
            ["Window"] = Colour("#F0F0F0"),
            ["Main"] = Brushes.LightGray,
            ["Surface"] = Brushes.White,
            ["Control"] = Colour("#F5F6F7"),
            ["Hover"] = Colour("#E7EBEF"),
            ["Text"] = Brushes.Black,
            ["Muted"] = Brushes.DimGray,
            ["Border"] = Colour("#9EB5CA"),
            ["Brand"] = Colour("#044A95"),
            ["Diagram"] = Brushes.White,
            ["Wire"] = Brushes.DarkSlateGray,
            ["GateFill"] = Brushes.LightSteelBlue,
            ["GateStroke"] = Brushes.Black,
            ["Negation"] = Brushes.DarkSlateGray,
            ["High"] = Colour("#16704A"),
            ["Low"] = Colour("#B72D3C"),
            ["HighFill"] = Colour("#E4F5ED"),
            ["LowFill"] = Colour("#FCE8EA"),
            ["AccentFill"] = Colour("#DBEDFA"),
            ["AccentInk"] = Colour("#174D7D"),
            ["Selection"] = Colour("#CFE8FF"),
            ["SelectionInk"] = Colour("#1269BC"),
            ["GateSelection"] = Colour("#232485D0"),
            ["BadgeFill"] = Colour("#DCF4EF"),
            ["BadgeInk"] = Colour("#006962"),
            ["Warning"] = Brushes.DarkGoldenrod,
            ["Disclaimer"] = Brushes.LightYellow,
            ["Error"] = Colour("#F60E0E"),
        };
        // The dark palette starts from the light entries and overwrites them by position: keys[i]
        // gets hex[i], e.g. "Window" gets "#161D27". Both arrays must stay the same length and
        // order. A hex list that is too short throws, and a key left out keeps its light brush.
        // Eight-digit codes put alpha first.
        if (!dark) return brushes;
        string[] keys =
        {
            "Window", "Main", "Surface", "Control", "Hover", "Text", "Muted", "Border", "Brand", "Diagram",
            "Wire", "GateFill", "GateStroke", "Negation", "High", "Low", "HighFill", "LowFill", "AccentFill",
            "AccentInk", "Selection", "SelectionInk", "GateSelection", "BadgeFill", "BadgeInk", "Warning", "Disclaimer",
            "Error",
        };
        string[] hex =
        {
            "#161D27", "#161D27", "#202A37", "#2A3646", "#344559", "#E6EDF5", "#A9B7C7", "#586B80", "#91C5FF",
            "#121821", "#CBD8E6", "#2D4560", "#B8CDE4", "#F0F6FF", "#76E6AE", "#FF9FA8", "#14382B", "#46232C",
            "#223F59", "#AAD5FF", "#284B6C", "#78BDFF", "#64387EB0", "#193C36", "#8DE6CE", "#F2CD74", "#302B1C",
            "#FFABB3",
        };
        for (int index = 0; index < keys.Length; index++) brushes[keys[index]] = Colour(hex[index]);
        return brushes;
    }

    /// <summary>
    /// Stores the key so that later theme switches re-resolve it, then applies the current palette
    /// brush at once. Binding the same property again replaces its key.
    /// </summary>
    internal static void Bind(FrameworkElement element, DependencyProperty property, string key)
    {
        if (element.GetValue(BindingsProperty) is not Dictionary<DependencyProperty, string> bindings)
        {
            bindings = new();
            element.SetValue(BindingsProperty, bindings);
            Elements.Add(new WeakReference<FrameworkElement>(element));
            // Prunes dead references when the count reaches a multiple of 256, e.g. at 256 and
            // 512; pruning can lower the count, which moves the next prune.
            if (Elements.Count % 256 == 0)
                Elements.RemoveAll(reference => !reference.TryGetTarget(out _));
        }

        bindings[property] = key;
        element.SetValue(property, Brush(key));
    }

    /// <summary>
    /// Binds only when the current value is a solid brush whose color equals the light palette
    /// entry for the key. Elements given any other color are left unthemed, even while dark is
    /// active.
    /// </summary>
    internal static void BindDefault(FrameworkElement element, DependencyProperty property, string key)
    {
        if (element.GetValue(property) is not SolidColorBrush actual) return;
        if (Light[key] is not SolidColorBrush lightBrush || actual.Color != lightBrush.Color) return;
        Bind(element, property, key);
    }

    /// <summary>
    /// If the property has a theme binding, the current palette brush wins over the passed
    /// original.
    /// </summary>
    internal static void RestoreBrush(FrameworkElement element, DependencyProperty property, Brush original)
    {
        element.SetValue(property, element.GetValue(BindingsProperty) is Dictionary<DependencyProperty, string> bindings &&
                                   bindings.TryGetValue(property, out string? key)
            ? Brush(key)
            : original);
    }

    /// <summary>
    /// The window handle does not exist before SourceInitialized, so ApplyTitleBar returns early
    /// here and runs again from that handler. A null callback is allowed.
    /// </summary>
    internal static void Attach(Window window, Action? changed = null)
    {
        Windows.Add(new WeakReference<Window>(window));
        window.SetValue(CallbackProperty, changed);
        window.SourceInitialized += (_, _) => ApplyTitleBar(window);
        ApplyWindow(window);
    }

    private static void ApplyWindow(Window window)
    {
        // Each palette entry becomes a resource named "Theme." plus its key, e.g. "Theme.Brand";
        // the system color keys are overridden so standard controls in that window follow the
        // palette.
        foreach (var pair in IsDark ? Dark : Light)
            window.Resources[$"Theme.{pair.Key}"] = pair.Value;
        window.Resources[SystemColors.WindowBrushKey] = Brush("Surface");
        window.Resources[SystemColors.WindowTextBrushKey] = Brush("Text");
        window.Resources[SystemColors.ControlBrushKey] = Brush("Control");
        window.Resources[SystemColors.ControlTextBrushKey] = Brush("Text");
        window.Resources[SystemColors.HighlightBrushKey] = Brush("Selection");
        window.Resources[SystemColors.HighlightTextBrushKey] = Brush("Text");
        window.Resources[SystemColors.GrayTextBrushKey] = Brush("Muted");
        window.Background = Brush("Window");
        window.Foreground = Brush("Text");
        ApplyTitleBar(window);
        (window.GetValue(CallbackProperty) as Action)?.Invoke();
    }

    /// <summary>
    /// Elements and windows owned by another dispatcher thread are skipped and keep their old
    /// brushes. The loops run over ToArray snapshots, so a window callback that calls Bind or
    /// Attach does not change a list while it is being enumerated.
    /// </summary>
    internal static void SetDark(bool dark, bool persist = true)
    {
        IsDark = dark;
        Elements.RemoveAll(reference => !reference.TryGetTarget(out _));
        Windows.RemoveAll(reference => !reference.TryGetTarget(out _));

        foreach (var reference in Elements.ToArray())
        {
            if (!reference.TryGetTarget(out var element) || !element.Dispatcher.CheckAccess()) continue;
            if (element.GetValue(BindingsProperty) is not Dictionary<DependencyProperty, string> bindings) continue;
            foreach (var pair in bindings) element.SetValue(pair.Key, Brush(pair.Value));
        }

        foreach (var reference in Windows.ToArray())
        {
            if (reference.TryGetTarget(out var window) && window.Dispatcher.CheckAccess()) ApplyWindow(window);
        }

        if (persist) StorePreference(dark);
    }

    /// <summary>
    /// Called by SetDark only when persist is true. It can be replaced, and WritePreference is the
    /// default.
    /// </summary>
    internal static Action<bool> StorePreference { get; set; } = WritePreference;

    /// <summary>
    /// Only a boxed int equal to 1 means dark; null, 0, other numbers and non-int values mean
    /// light.
    /// </summary>
    internal static bool ParsePreference(object? value) => value is int mode && mode == 1;

    internal static void LoadPreference()
    {
        // Loading never writes back. Access or I/O errors fall back to light.
        try { SetDark(ParsePreference(Registry.GetValue($@"HKEY_CURRENT_USER\{PreferencePath}", "DarkMode", 0)), persist: false); }
        catch (Exception exception) when (exception is UnauthorizedAccessException or SecurityException or IOException) { SetDark(false, persist: false); }
    }

    private static void WritePreference(bool dark)
    {
        try
        {
            // Opens or creates the subkey and stores 1 or 0 as a DWORD, matching ParsePreference.
            // Errors are swallowed, so the in-memory switch still completes.
            using var key = Registry.CurrentUser.CreateSubKey(PreferencePath);
            key?.SetValue("DarkMode", dark ? 1 : 0, RegistryValueKind.DWord);
        }
        catch (Exception exception) when (exception is UnauthorizedAccessException or SecurityException or IOException) { }
    }

    [DllImport("dwmapi.dll", EntryPoint = "DwmSetWindowAttribute")]
    private static extern int DwmSetWindowAttribute(IntPtr handle, int attribute, ref int value, int size);

    private static void ApplyTitleBar(Window window)
    {
        var handle = new WindowInteropHelper(window).Handle;
        // A window without a handle is skipped. Attribute 20 is passed 1 when dark and 0 when
        // light, and a missing dwmapi.dll or entry point is ignored.
        if (handle == IntPtr.Zero) return;
        int value = IsDark ? 1 : 0;
        try { DwmSetWindowAttribute(handle, 20, ref value, sizeof(int)); }
        catch (Exception exception) when (exception is DllNotFoundException or EntryPointNotFoundException) { }
    }
}
