using System.Windows.Media;

namespace Code_Visualisierer.Zeichner_Modul.Config.Interfaces
{
    /// <summary>
    /// Konfigurationsinterface für die Linien, die in der Darstellung der Gatter verwendet werden.
    /// </summary>
    public interface ILineConfig
    {
        /// <summary>
        /// Horizontal gap between the gate body and where its input lines begin.
        /// </summary>
        double InputLineOffset { get; }
        Brush LineColor { get; }
        double LineThickness { get; }
        double OutputLineThickness { get; }
        /// <summary>
        /// WPF dash pattern, given in multiples of the line thickness.
        /// </summary>
        DoubleCollection DashedLinePattern { get; }
        double OutputLineLength { get; }
    }
}
