/*
 * Supplies settable label defaults through ITextConfig: font size 16 for input and output labels,
 * black text, and a maximum label length of 19.
 */
using System.Windows.Media;
using Code_Visualisierer.Zeichner_Modul.Config.Interfaces;

namespace Code_Visualisierer.Zeichner_Modul.Config.Implementations
{
    public class TextConfig : ITextConfig
    {
        public double InputLabelFontSize { get; set; } = 16;
        public double OutputLabelFontSize { get; set; } = 16;
        public Brush TextFontColor { get; set; } = Brushes.Black;
        public int MaxLabelLength { get; set; } = 19;
    }
}
