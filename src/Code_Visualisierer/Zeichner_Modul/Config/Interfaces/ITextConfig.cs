/*
 * Read-only label settings: input and output font sizes, the text brush and the maximum label
 * length.
 */
using System.Windows.Media;

namespace Code_Visualisierer.Zeichner_Modul.Config.Interfaces
{
    public interface ITextConfig
    {
        public double InputLabelFontSize { get; }
        public double OutputLabelFontSize { get; }
        public Brush TextFontColor { get; }
        public int MaxLabelLength { get; }
    }
}
