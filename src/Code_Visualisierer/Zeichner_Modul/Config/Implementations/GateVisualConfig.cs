/*
 * IGateVisualConfig with settable defaults: a gate box 100 wide and at least 50 high, filled light
 * steel blue, with a black outline 4 thick.
 */
using System.Windows.Media;
using Code_Visualisierer.Zeichner_Modul.Config.Interfaces;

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
