/*
 * Pairs a short label with its full form; either can be null.
 */
namespace Code_Visualisierer.Zeichner_Modul.Helpers
{
    public class LegendItem
    {
        public string? ShortLabel { get; set; }

        public string? FullLabel { get; set; }
    }
}
