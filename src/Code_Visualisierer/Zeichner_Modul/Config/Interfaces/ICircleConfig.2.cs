using System.Windows.Media;

namespace Code_Visualisierer.Zeichner_Modul.Config.Interfaces
{

    /// <summary>
    /// Interface für Kreis-Konfigurationen, die sowohl für den Container- als auch für den Operator-Kreis verwendet werden.
    /// </summary>
    public interface ICircleConfig
    {
        /// <summary>
        /// Width of the circle in drawing units, used for both container and operator circles.
        /// </summary>
        double Diameter { get; }
        Brush StrokeColor { get; }
        double StrokeThickness { get; }
        /// <summary>
        /// Fill and StrokeColor are WPF brushes, so one brush instance may be shared by many
        /// shapes.
        /// </summary>
        Brush Fill { get; }
    }
}
