using System.Windows.Media;

namespace Code_Visualisierer.Zeichner_Modul.Config.Interfaces
{

    /// <summary>
    /// Konfigurationsinterface für die Symbole, die in der Darstellung verwendet werden.
    /// </summary>
    public interface ISymbolConfig
    {
        double SymbolVerticalOffset { get; }
        /// <summary>
        /// Scale factor for the symbol font, separate from the absolute GateSymbolFontSize.
        /// </summary>
        double SymbolFontScale { get; }
        double GateSymbolFontSize { get; }
        Brush SymbolFontColor { get; }
        /// <summary>
        /// The symbols are plain strings drawn inside the gates; NAND and NOR have no symbol of
        /// their own here.
        /// </summary>
        string AndGateSymbol { get; }
        string OrGateSymbol { get; }
        string NotGateSymbol { get; }
    }
}
