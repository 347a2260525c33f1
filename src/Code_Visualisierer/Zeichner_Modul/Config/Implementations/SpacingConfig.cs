using Code_Visualisierer.Zeichner_Modul.Config.Interfaces;

namespace Code_Visualisierer.Zeichner_Modul.Config.Implementations
{
    /// <summary>
    /// Plain defaults; nothing here rejects zero or negative spacing.
    /// </summary>
    public class SpacingConfig : ISpacingConfig
    {
        public double ChildXOffset { get; set; } = 290; // Horizontal spacing for child nodes
        public double VerticalSpacing { get; set; } = 30; // Vertical spacing for horizontal layout
        public double InputVerticalSpacing { get; set; } = 10; // Vertical spacing between input nodes
        public double OutputXOffset { get; set; } = 30; // Horizontal offset for output signal
    }
}
