/*
 * Holds an output name with its logic text, operating mode and priority; all required.
 */
namespace Parser_Zeichner.Models
{
    public class DataModel
    {
        public required string OutputName { get; set; }
        public required string LogicLink { get; set; }
        public required string OperatingMode { get; set; }
        public required string Priority { get; set; }
    }
}
