using System.Windows.Media;

namespace Code_Visualisierer.Zeichner_Modul.Config.Interfaces
{
    /// <summary>
    /// Read-only to consumers; LineConfig leaves several of these values at 0 by default.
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
