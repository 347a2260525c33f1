using System.Windows.Media;
using Code_Visualisierer.Zeichner_Modul.Config.Interfaces;

namespace Code_Visualisierer.Zeichner_Modul.Config.Implementations
{
    public class LineConfig : ILineConfig
    {
        /// <summary>
        /// The offset defaults to 0, so input lines take their gate's minimum length.
        /// </summary>
        public double InputLineOffset { get; set; }
        public Brush LineColor { get; set; } = Brushes.DarkSlateGray;
        public double LineThickness { get; set; } = 2;
        public double OutputLineThickness { get; set; } = 2;
        /// <summary>
        /// A single value repeats as dash and gap, each 2 stroke thicknesses long.
        /// </summary>
        public DoubleCollection DashedLinePattern { get; set; } = [2];
        public double OutputLineLength { get; set; } = 60;
    }
}
