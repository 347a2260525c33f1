using System.Windows.Media;
using Code_Visualisierer.Zeichner_Modul.Config.Interfaces;

namespace Code_Visualisierer.Zeichner_Modul.Config.Implementations
{
    public class LineConfig : ILineConfig
    {
        /// <summary>
        /// The offset, thicknesses and length default to 0 unless assigned.
        /// </summary>
        public double InputLineOffset { get; set; }
        public Brush LineColor { get; set; } = Brushes.DarkSlateGray;
        public double LineThickness { get; set; }
        public double OutputLineThickness { get; set; }
        /// <summary>
        /// A single value repeats as dash and gap, each 2 stroke thicknesses long.
        /// </summary>
        public DoubleCollection DashedLinePattern { get; set; } = [2];
        public double OutputLineLength { get; set; }
    }
}
