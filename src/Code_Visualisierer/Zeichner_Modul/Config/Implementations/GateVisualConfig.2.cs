/*
 * Supplies settable defaults through IGateVisualConfig for a gate box's look: 100 units wide, at
 * least 50 high, light steel blue fill, and a black outline 4 units thick.
 */
using Code_Visualisierer.Zeichner_Modul.Config.Interfaces;
using System.Windows.Media;

namespace Code_Visualisierer.Zeichner_Modul.Config.Implementations
{
    public class GateVisualConfig : IGateVisualConfig
    {
        public double GateWidth { get; set; } = 100;
        public Brush GateFillColor { get; set; } = Brushes.LightSteelBlue;
        public double GateMinHeight { get; set; } = 50;
        public Brush GateStrokeColor { get; set; } = Brushes.Black;
        public double GateStrokeThickness { get; set; } = 4;
    }
}
