using System.Windows.Media;

namespace Code_Visualisierer.Zeichner_Modul.Config.Interfaces
{
    /// <summary>
    /// Konfigurationsinterface für die Darstellung von Gate-Elementen, 
    /// einschließlich Breite, Mindesthöhe, Rahmenfarbe und Rahmenstärke.
    /// </summary>
    public interface IGateVisualConfig
    {
        /// <summary>
        /// GateMinHeight is a lower bound; a gate with many inputs may be drawn taller than this.
        /// </summary>
        double GateWidth { get; }
        Brush GateFillColor { get; }
        double GateMinHeight { get; }
        Brush GateStrokeColor { get; }
        double GateStrokeThickness { get; }
    }
}
