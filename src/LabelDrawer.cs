using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using Code_Visualisierer.Helpers;
using LogicParser.Models;
using LogicParser.Models.Interfaces;
using LogicParser.Nodes;

using Code_Visualisierer.Simulation;
using Code_Visualisierer.Zeichner_Modul.Helpers;

/// <summary>
/// Zeichnet Labels für Inputs, Outputs und Gattern auf einem Canvas-Steuerelement.
/// </summary>
public class LabelDrawer
{
    /// <summary>
    /// This is a shared marker object compared by reference, so output labels can be told apart
    /// from other TextBlocks on the canvas.
    /// </summary>
    internal static readonly object OutputLabelTag = new();

    /// <summary>
    /// Referenz auf das Canvas, auf das gezeichnet wird.
    /// </summary>
    public Canvas Canvas { get; }

    /// <summary>
    /// Die X-Position des auszugebenden Labels.
    /// </summary>
    public double X { get; set; }

    /// <summary>
    /// Die Y-Position des auszugebenden Labels.
    /// </summary>
    public double Y { get; set; }

    /// <summary>
    /// Die Draw Konfigurationsdatei.
    /// </summary>
    public LogicZeichner.Config.DrawConfig Config { get; }

    /// <summary>
    /// Der zu zeichnende Label.
    /// </summary>
    public required string Label { get; set; }

    /// <summary>
    /// Die Höhe eines Gatters, auf dem das Gattersymbol platziert wird.
    /// </summary>
    public double Height { get; set; }

    /// <summary>
    /// Optionale Simulationszuordnung.
    /// </summary>
    public SimulatorTrace? Trace { get; set; }

    /// <summary>
    /// Legende für alle gekürzten Variablennamen der Datei.
    /// </summary>
    public static List<LegendItem> LabelLegend { get; } = [];

    /// <summary>
    /// Initialisiert eine neue Instanz des <see cref="LabelDrawer"/>.
    /// </summary>
    /// <param name="canvas">Das Canvas, auf dem die Labels gezeichnet werden sollen.</param>
    /// <param name="config">Konfigurationsdaten</param>
    public LabelDrawer(Canvas canvas, LogicZeichner.Config.DrawConfig config)
    {
        Canvas = canvas;
        Config = config;
    }

    /// <summary>
    /// Zeichnet das Input-Label, rechtsbündig vor dem Startpunkt.
    /// </summary>
    public void DrawInputLabel()
    {
        string displayedLabel = Label;

        // Long labels keep half the limit plus "...". With MaxLabelLength 10, a 14-character label
        // becomes its first 5 characters plus "...".
        if (Label.Length > Config.Text.MaxLabelLength)
        {
            displayedLabel = Label.Substring(
                0,
                Config.Text.MaxLabelLength / 2) + "...";

            // The legend is static and is never cleared here. Every truncated draw adds an entry,
            // even when the same label is drawn again.
            LabelLegend.Add(new LegendItem
            {
                ShortLabel = displayedLabel,
                FullLabel = Label
            });
        }

        TextBlock inputLabelText = new TextBlock
        {
            Text = displayedLabel,
            FontSize = Config.Text.InputLabelFontSize,
            Foreground = Config.Text.TextFontColor
        };

        // The tooltip uses the same condition as the truncation, so only shortened labels show the
        // full name.
        if (Label.Length > Config.Text.MaxLabelLength)
        {
            inputLabelText.ToolTip = new ToolTip { Content = Label };
        }

        // Breite des Textes ermitteln
        inputLabelText.Measure(new System.Windows.Size(
            double.PositiveInfinity,
            double.PositiveInfinity));
        // Measuring with infinite space gives the text's natural width before layout, which the
        // right alignment below needs.
        double textWidth = inputLabelText.DesiredSize.Width;

        // Rechtsbündig platzieren:
        Canvas.SetLeft(inputLabelText, X - textWidth - 5);
        // The label is lifted by 10 px so the text sits roughly centred on the line drawn at Y.
        Canvas.SetTop(inputLabelText, Y - 10);

        Canvas.Children.Add(inputLabelText);
        ThemeManager.BindDefault(
            inputLabelText,
            TextBlock.ForegroundProperty,
            "Text");
        SimulationDrawing.Attach(inputLabelText, Trace);
    }

    /// <summary>
    /// Zeichnet das Gatter-Symbol, zentriert auf der angegebenen Höhe.
    /// </summary>
    /// <param name="gateSymbol">Das zu zeichnende Symbol.</param>
    public void DrawGateSymbol(string gateSymbol)
    {
        TextBlock gateSymbolText = new TextBlock
        {
            Text = gateSymbol,
            FontSize = Config.Symbols.GateSymbolFontSize,
            Foreground = Config.Symbols.SymbolFontColor
        };

        // The symbol starts at GateWidth / 2.7 from the left edge. With GateWidth 60 that is about
        // 22 px.
        double symbolX = X + (Config.Visual.GateWidth / 2.7);
        // The symbol is centred vertically by half the font size. With Height 80 and font size 20
        // its top is at Y + 30.
        double symbolY = Y + (Height / 2) - (Config.Symbols.GateSymbolFontSize / 2);

        Canvas.SetLeft(gateSymbolText, symbolX);
        Canvas.SetTop(gateSymbolText, symbolY);

        Canvas.Children.Add(gateSymbolText);
        ThemeManager.BindDefault(
            gateSymbolText,
            TextBlock.ForegroundProperty,
            "Text");
    }

    /// <summary>
    /// Zeichnet das Output-Label, leicht versetzt nach rechts.
    /// </summary>
    public void DrawOutputLabel()
    {
        // Output labels are never shortened and are never added to the legend.
        TextBlock outputLabelText = new TextBlock
        {
            Tag = OutputLabelTag,
            Text = Label,
            FontSize = Config.Text.OutputLabelFontSize,
            Foreground = Config.Text.TextFontColor
        };

        // Linksbündig, um (X+5, Y)
        Canvas.SetLeft(outputLabelText, X + 5);
        Canvas.SetTop(outputLabelText, Y);

        Canvas.Children.Add(outputLabelText);
        ThemeManager.BindDefault(
            outputLabelText,
            TextBlock.ForegroundProperty,
            "Text");
        SimulationDrawing.Attach(outputLabelText, Trace);
    }
}
