/*
 * Carries line settings through ILineConfig with no initial values. The numbers start at 0, and
 * LineColor and DashedLinePattern start as null until a caller assigns them.
 */
using System.Windows.Media;
using Code_Visualisierer.Zeichner_Modul.Config.Interfaces;

namespace Code_Visualisierer.Zeichner_Modul.Config.Implementations
{
    public class LineConfig : ILineConfig
    {
        public double InputLineOffset      { get; set; }
        public Brush  LineColor            { get; set; }
        public double LineThickness        { get; set; }
        public double OutputLineThickness  { get; set; }
        public DoubleCollection DashedLinePattern { get; set; }
        public double OutputLineLength     { get; set; }
    }
}
