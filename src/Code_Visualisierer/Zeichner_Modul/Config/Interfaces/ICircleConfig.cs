/*
 * Read-only circle settings: diameter, outline brush, outline thickness and fill brush.
 */
using System.Windows.Media;

namespace Code_Visualisierer.Zeichner_Modul.Config.Interfaces
{
    public interface ICircleConfig
    {
        double Diameter { get; }
        Brush StrokeColor { get; }
        double StrokeThickness { get; }
        Brush Fill { get; }
    }
}
