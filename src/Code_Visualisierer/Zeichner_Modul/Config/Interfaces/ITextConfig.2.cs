using System.Windows.Media;

namespace Code_Visualisierer.Zeichner_Modul.Config.Interfaces
{
    /// <summary>
    /// Konfigurationsinterface für Textelemente, die in der Darstellung verwendet werden.
    /// </summary>
    public interface ITextConfig
    {
        double InputLabelFontSize { get; }
        double OutputLabelFontSize { get; }
        Brush TextFontColor { get; }
        /// <summary>
        /// Labels longer than this count of characters are meant to be shortened.
        /// </summary>
        int MaxLabelLength { get; }
    }
}
