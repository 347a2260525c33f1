/*
 * Read-only gate box settings: width, minimum height, fill brush, outline brush and outline
 * thickness.
 */
using System.Windows.Media;

namespace Code_Visualisierer.Zeichner_Modul.Config.Interfaces
{
    public interface IGateVisualConfig
    {
        double GateWidth { get; }
        Brush GateFillColor { get; }
        double GateMinHeight { get; }
        Brush GateStrokeColor { get; }
        double GateStrokeThickness { get; }
    }
}
