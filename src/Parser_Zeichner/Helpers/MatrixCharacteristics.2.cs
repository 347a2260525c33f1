namespace Parser_Zeichner.Helpers
{
    /// <summary>
    /// Contains constants used for matrix characteristics.
    /// </summary>
    public static class MatrixCharacteristics
    {

        public const string Priority1_OperatingModeName = "B0";
        /// <summary>
        /// Any of these exact header texts marks the operating-mode column.
        /// </summary>
        public static readonly string[] OperatingModeHeaderName = { "_Betriebsart", "_Operating mode" };
        public const string AND = "AND";
        public const string OR = "OR";
        /// <summary>
        /// Found with Contains on the first cell of a row, so other text may surround it in the
        /// cell.
        /// </summary>
        public const string DataSectionStart = "€€€€";// Table Legend preceding data unimportant for transformation
        public const string PriorityHeaderName = "_Prio";
        /// <summary>
        /// Prefix of output column headers, followed by a number, as in "O3".
        /// </summary>
        public const string OutputColumnName = "O";
        public const string SheetName = "B4 Matrix C+E";
    }
}
