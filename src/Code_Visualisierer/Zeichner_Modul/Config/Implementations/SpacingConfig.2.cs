/*
 * Provides settable spacing defaults through ISpacingConfig: 290 for the child X offset, 30 for
 * vertical spacing, 10 between inputs, and 30 for the output X offset.
 */
using Code_Visualisierer.Zeichner_Modul.Config.Interfaces;

namespace Code_Visualisierer.Zeichner_Modul.Config.Implementations
{
    public class SpacingConfig : ISpacingConfig
    {
        public double ChildXOffset { get; set; } = 290;
        public double VerticalSpacing { get; set; } = 30;
        public double InputVerticalSpacing { get; set; } = 10;
        public double OutputXOffset { get; set; } = 30;
    }
}
