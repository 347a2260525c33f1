using System.Windows.Media;
using Code_Visualisierer.Zeichner_Modul.Config.Interfaces;

namespace Code_Visualisierer.Zeichner_Modul.Config.Implementations
{
    public class SymbolConfig : ISymbolConfig
    {
        public double SymbolVerticalOffset { get; set; } = 20; // Vertical offset for negation symbol.
        public double SymbolFontScale { get; set; } = 1.5;     // Scale factor for negation symbol font size.
        public double GateSymbolFontSize { get; set; } = 24;      // Font size for gate symbol.
        public Brush SymbolFontColor { get; set; } = Brushes.Black; // Color for negation symbol font.
        /// <summary>
        /// Symbol texts are drawn as given; "≥1" marks an OR gate, true when at least one input is
        /// true.
        /// </summary>
        public string AndGateSymbol { get; set; } = "&";
        public string OrGateSymbol { get; set; } = "≥1";
        public string NotGateSymbol { get; set; } = "NOT";
    }
}
