/*
 * Read-only layout distances: horizontal offsets for children and output, and vertical spacing in
 * general and between inputs.
 */
namespace Code_Visualisierer.Zeichner_Modul.Config.Interfaces
{
    public interface ISpacingConfig
    {
        public double ChildXOffset { get; }
        double VerticalSpacing { get; }
        double InputVerticalSpacing { get; }
        double OutputXOffset { get; }
    }
}
