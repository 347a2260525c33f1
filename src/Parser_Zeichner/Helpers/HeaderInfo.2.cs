using System.Collections.Generic;

namespace Parser_Zeichner.Helpers
{
    /// <summary>
    /// Represents header information for data extraction, including the index of the header row, the column index of the operating mode, and a dictionary of output columns with their indices and names.
    /// </summary>
    public class HeaderInfo
    {       
        /// <summary>
        /// -1 means no header row was found.
        /// </summary>
        public int HeaderRowIndex { get; set; } = -1;

        public int OperatingModeColumnIndex { get; set; } = -1;

        public int PriorityColumnIndex { get; set; } = -1;

        /// <summary>
        /// Key: spreadsheet column index. Value: the raw output name from the row below the header.
        /// </summary>
        public Dictionary<int, string> OutputColumns { get; set; } = new Dictionary<int, string>();
    }
}
