/*
 * Holds settable defaults for a circle's look through ICircleConfig: a diameter of 10, a red
 * outline 2 units thick, and a black fill.
 */
using Code_Visualisierer.Zeichner_Modul.Config.Interfaces;
using System.Windows.Media;

namespace Code_Visualisierer.Zeichner_Modul.Config.Implementations
{
    public class CircleConfig : ICircleConfig
    {
        public double Diameter { get; set; } = 10;
        public Brush StrokeColor { get; set; } = Brushes.Red;
        public double StrokeThickness { get; set; } = 2;
        public Brush Fill { get; set; } = Brushes.Black;
    }
}
