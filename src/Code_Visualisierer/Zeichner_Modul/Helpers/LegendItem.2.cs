/*
 * Holds one legend row as a ShortLabel/FullLabel pair; PopupWindow.SetLegendItems treats entries
 * with equal pairs as duplicates.
 */
namespace Code_Visualisierer.Zeichner_Modul.Helpers
{
    public class LegendItem
    {
        public string ShortLabel { get; set; }
        public string FullLabel { get; set; }
    }
}
