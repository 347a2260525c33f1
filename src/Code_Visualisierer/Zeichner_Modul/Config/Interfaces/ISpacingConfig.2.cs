namespace Code_Visualisierer.Zeichner_Modul.Config.Interfaces
{

    /// <summary>
    /// Interface für alle Abstands-bezogenen Konfigurationen.
    /// </summary>
    public interface ISpacingConfig
    {
        /// <summary>
        /// Horizontal distance from a parent node to its child nodes in the diagram.
        /// </summary>
        double ChildXOffset { get; }
        double VerticalSpacing { get; }
        /// <summary>
        /// Gap between neighbouring input lines, kept apart from VerticalSpacing, which separates
        /// nodes.
        /// </summary>
        double InputVerticalSpacing { get; }
        double OutputXOffset { get; }
    }
}
