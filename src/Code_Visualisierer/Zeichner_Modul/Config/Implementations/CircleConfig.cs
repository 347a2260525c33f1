/*
 * ICircleConfig with settable defaults: a circle 16 across with a dark slate gray outline 3 thick
 * and a white fill.
 */
using System.Windows.Media;
using Code_Visualisierer.Zeichner_Modul.Config.Interfaces;

namespace Code_Visualisierer.Zeichner_Modul.Config.Implementations
{
    public class CircleConfig : ICircleConfig
    {
        public double Diameter { get; set; } = 16;
        public Brush StrokeColor { get; set; } = Brushes.DarkSlateGray;
        public double StrokeThickness { get; set; } = 3;
        public Brush Fill { get; set; } = Brushes.White;
    }
}
