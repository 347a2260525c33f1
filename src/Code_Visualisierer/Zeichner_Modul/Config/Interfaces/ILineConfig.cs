using System.Windows.Media;

namespace Code_Visualisierer.Zeichner_Modul.Config.Interfaces
{
    /// <summary>
    /// Read-only to consumers; LineConfig gives every value a working default.
    /// </summary>
    public interface ILineConfig
    {
        double InputLineOffset { get; }   // Offset for "virtual input lines" from input symbols
        Brush LineColor { get; }
        double LineThickness { get; }
        double OutputLineThickness { get; }
        DoubleCollection DashedLinePattern { get; }
        double OutputLineLength { get; }   // Horizontal extent of the output signal line
    }
}
