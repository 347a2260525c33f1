/*
 * Read-only symbol settings: the negation offset and font scale, gate symbol font size and color,
 * and the text shown for AND, OR and NOT gates.
 */
using System.Windows.Media;

namespace Code_Visualisierer.Zeichner_Modul.Config.Interfaces
{
    public interface ISymbolConfig
    {
        double SymbolVerticalOffset { get; }
        double SymbolFontScale { get; }
        double GateSymbolFontSize { get; }
        Brush SymbolFontColor { get; }
        string AndGateSymbol { get; }
        string OrGateSymbol { get; }
        string NotGateSymbol { get; }
    }
}
