/*
 * Supplies settable defaults through ISymbolConfig for gate symbols: the text drawn for AND, OR
 * and NOT gates ("≥1" for OR), size 24, a 1.5 scale factor, black color and a vertical offset of
 * 20.
 */
using System.Windows.Media;
using Code_Visualisierer.Zeichner_Modul.Config.Interfaces;

namespace Code_Visualisierer.Zeichner_Modul.Config.Implementations
{
    public class SymbolConfig : ISymbolConfig
    {
        public double SymbolVerticalOffset { get; set; } = 20;
        public double SymbolFontScale { get; set; } = 1.5;
        public double GateSymbolFontSize { get; set; } = 24;
        public Brush SymbolFontColor { get; set; } = Brushes.Black;
        public string AndGateSymbol { get; set; } = "&";
        public string OrGateSymbol { get; set; } = "≥1";
        public string NotGateSymbol { get; set; } = "NOT";
    }
}
