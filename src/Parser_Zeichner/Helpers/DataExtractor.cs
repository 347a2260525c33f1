using System.Data;
using System.Linq;
using Parser_Zeichner.Logging;
using Parser_Zeichner.Models;

namespace Parser_Zeichner.Helpers
{
    /// <summary>
    /// Provides methods to extract relevant headers and data from a DataTable.
    /// </summary>
    public class DataExtractor
    {
        private readonly DataCleaner _dataCleaner;

        /// <summary>
        /// Initializes a new instance of the <see cref="DataExtractor"/> class.
        /// </summary>
        /// <param name="dataCleaner">The data cleaner instance.</param>
        public DataExtractor(DataCleaner dataCleaner)
        {
            _dataCleaner = dataCleaner ?? throw new ArgumentNullException(nameof(dataCleaner), "DataCleaner instance cannot be null.");
        }

        /// <summary>
        /// Finds relevant headers and their columns in the provided DataTable.
        /// </summary>
        /// <param name="table">The DataTable to search for headers.</param>
        /// <returns>A HeaderInfo object containing header information and output columns.</returns>
        /// <exception cref="ArgumentNullException">Thrown if the table is null.</exception>
        public HeaderInfo FindRelevantHeaders(DataTable table)
        {
            if (table == null)
            {
                Logger.Instance.Log("DataTable cannot be null.");
                throw new ArgumentNullException(nameof(table), "DataTable cannot be null.");
            }

            // A row whose first cell contains DataSectionStart flips this flag, so the same marker
            // opens and closes a section. The header is the row right after an opening marker, the
            // output names are the row after that, and data follows.
            var isInsideSection = false;
            var headerInfo = new HeaderInfo { HeaderRowIndex = -1 };

            try
            {
                for (var row = 0; row < table.Rows.Count; row++)
                {
                    var currentRow = table.Rows[row];

                    if (IsSectionToggleRow(currentRow))
                    {
                        isInsideSection = !isInsideSection;
                        if (isInsideSection)
                            headerInfo.HeaderRowIndex = row + 1;
                        continue;
                    }

                    if (isInsideSection && row == headerInfo.HeaderRowIndex)
                    {
                        ParseHeaderRow(currentRow, table, headerInfo);
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.Instance.Log($"Error finding relevant headers: {ex.Message}");
                // Any failure, including bad sheet layout, reaches the caller as
                // InvalidOperationException with the cause as inner exception.
                throw new InvalidOperationException("An error occurred while finding relevant headers.", ex);
            }

            return headerInfo;
        }

        /// <summary>
        /// Extracts data from the provided DataTable based on header information.
        /// </summary>
        /// <param name="table">The DataTable containing the data.</param>
        /// <param name="headerInfo">The header information used for extraction.</param>
        /// <returns>A list of DataModel objects containing the extracted data.</returns>
        /// <exception cref="ArgumentNullException">Thrown if the table or headerInfo is null.</exception>
        /// <exception cref="InvalidOperationException">Thrown if no output columns are found.</exception>
        public List<DataModel> ExtractData(DataTable table, HeaderInfo headerInfo)
        {
            if (table == null)
            {
                Logger.Instance.Log("DataTable cannot be null.");
                throw new ArgumentNullException(nameof(table), "DataTable cannot be null.");
            }

            if (headerInfo == null)
            {
                Logger.Instance.Log("Header information cannot be null.");
                throw new ArgumentNullException(nameof(headerInfo), "Header information cannot be null.");
            }

            // Without at least one "O<number>" header there is nothing to extract, so this is
            // treated as an error, not an empty result.
            if (headerInfo.OutputColumns == null || headerInfo.OutputColumns.Count == 0)
            {
                Logger.Instance.Log("No output columns found.");
                throw new InvalidOperationException("No output columns found.");
            }

            var dataModels = new List<DataModel>();

            try
            {
                foreach (var output in headerInfo.OutputColumns)
                {
                    var colIndex = output.Key;

                    var outputName = output.Value;
                    var cleanOutputName = _dataCleaner.CleanOutputName(outputName);

                    if (string.IsNullOrEmpty(cleanOutputName))
                    {
                        Logger.Instance.Log("Cleaned OutputName cannot be null or empty.");
                        throw new InvalidOperationException("Cleaned OutputName cannot be null or empty.");
                    }

                    // All columns add to one shared list, so AddDataModel can merge equal entries
                    // across columns.
                    ExtractColumnData(table, headerInfo.HeaderRowIndex, colIndex, cleanOutputName, headerInfo, dataModels);
                }
            }
            catch (Exception ex)
            {
                Logger.Instance.Log($"Error extracting data: {ex.Message}");
                throw new InvalidOperationException("An error occurred while extracting data.", ex);
            }

            return dataModels;
        }

        /// <summary>
        /// Determines if the current row is a section toggle row.
        /// </summary>
        /// <param name="row">The DataRow to check.</param>
        /// <returns>True if the row is a section toggle row; otherwise, false.</returns>
        private bool IsSectionToggleRow(DataRow row)
        {
            // Only the first cell is checked, and by Contains, so the marker may be surrounded by
            // other text.
            return row.ItemArray.Length > 0 && row.ItemArray[0]?.ToString()?.Contains(MatrixCharacteristics.DataSectionStart) == true;
        }

        /// <summary>
        /// Parses a header row to identify relevant columns and their indices.
        /// </summary>
        /// <param name="row">The DataRow containing the header information.</param>
        /// <param name="table">The DataTable containing the header row data.</param>
        /// <param name="headerInfo">The HeaderInfo object to populate with header data.</param>
        private void ParseHeaderRow(DataRow row, DataTable table, HeaderInfo headerInfo)
        {
            // The safety column counts only if exactly one header matches one of these spellings
            // exactly (case-sensitive, after trim). With none or several it stays -1, and safety
            // IDs are left empty.
            var safetyColumns = Enumerable.Range(0, table.Columns.Count).Where(i => row[i]?.ToString()?.Trim() is "_SF-Nr" or "_SF-No" or "_SF-No.").ToArray();
            headerInfo.SafetyFunctionColumnIndex = safetyColumns.Length == 1 ? safetyColumns[0] : -1;
            for (var col = 0; col < table.Columns.Count; col++)
            {
                var header = row[col]?.ToString()?.Trim() ?? string.Empty;

                // The mode header match is exact and case-sensitive, the priority match ignores
                // case. If a header repeats, the last column wins. If one is missing its index
                // stays -1, and reading data rows then throws.
                if (MatrixCharacteristics.OperatingModeHeaderName.Contains(header))
                    headerInfo.OperatingModeColumnIndex = col;
                if (header.Equals(MatrixCharacteristics.PriorityHeaderName, StringComparison.OrdinalIgnoreCase))
                    headerInfo.PriorityColumnIndex = col;

                if (IsOutputColumn(header))
                {
                    // Output names come from the row below the header, so that row must exist.
                    var outputName = table.Rows[headerInfo.HeaderRowIndex + 1][col]?.ToString()?.Trim() ?? string.Empty;
                    headerInfo.OutputColumns.Add(col, outputName);
                }
            }
        }
        /// <summary>
        /// Determines if a column name is an output column.
        /// </summary>
        /// <param name="columnName">The column name to check.</param>
        /// <returns>True if the column name is an output column; otherwise, false.</returns>
        private bool IsOutputColumn(string columnName)
        {
            // The prefix must be followed by text int.TryParse accepts: "O12" and "o3" qualify,
            // "O" and "Out" do not, and a sign or surrounding spaces are allowed ("O-1").
            return !string.IsNullOrEmpty(columnName) &&
                   columnName.StartsWith(MatrixCharacteristics.OutputColumnName, StringComparison.OrdinalIgnoreCase) &&
                   int.TryParse(columnName.Substring(MatrixCharacteristics.OutputColumnName.Length), out _);
        }

        /// <summary>
        /// Extracts data from a specific column and populates the data model list.
        /// </summary>
        /// <param name="table">The DataTable containing the data.</param>
        /// <param name="headerRowIndex">The index of the header row.</param>
        /// <param name="colIndex">The index of the column to extract data from.</param>
        /// <param name="cleanOutputName">The cleaned output name for the column.</param>
        /// <param name="headerInfo">The header information used for extraction.</param>
        /// <param name="dataModels">The list of data models to populate.</param>
        private void ExtractColumnData(DataTable table, int headerRowIndex, int colIndex, string cleanOutputName, HeaderInfo headerInfo, List<DataModel> dataModels)
        {
            // Data begins two rows below the header (header row, then names row) and runs to the
            // end of the table. Rows after a closing marker are still read.
            for (var row = headerRowIndex + 2; row < table.Rows.Count; row++)
            {
                var dataRow = table.Rows[row];
                // Empty cells and cells that clean down to nothing add no entry.
                var inputValue = _dataCleaner.CleanInputValue(dataRow[colIndex]?.ToString()?.Trim() ?? string.Empty);

                if (string.IsNullOrEmpty(inputValue))
                    continue;

                var operatingMode = dataRow[headerInfo.OperatingModeColumnIndex]?.ToString()?.Trim() ?? string.Empty;
                var priority = dataRow[headerInfo.PriorityColumnIndex]?.ToString()?.Trim() ?? string.Empty;
                var safetyFunction = headerInfo.SafetyFunctionColumnIndex >= 0 ? dataRow[headerInfo.SafetyFunctionColumnIndex]?.ToString()?.Trim() ?? string.Empty : string.Empty;

                AddDataModel(cleanOutputName, inputValue, operatingMode, priority, dataModels, safetyFunction);
            }
        }

        /// <summary>
        /// Adds a data model to the list or updates an existing one.
        /// </summary>
        /// <param name="outputName">The name of the output.</param>
        /// <param name="inputValue">The input value.</param>
        /// <param name="operatingMode">The operating mode.</param>
        /// <param name="priority">The priority.</param>
        /// <param name="dataModels">The list of data models.</param>
        private void AddDataModel(string outputName, string inputValue, string operatingMode, string priority, List<DataModel> dataModels, string safetyFunction)
        {
            // Entries are the same if output, logic, mode and priority match, ignoring case. The
            // safety function is not part of that key, so its IDs are collected on the one shared
            // entry.
            var existingModel = dataModels.Find(d => d.OutputName.Equals(outputName, StringComparison.OrdinalIgnoreCase) &&
                                                    d.LogicLink.Equals(inputValue, StringComparison.OrdinalIgnoreCase) &&
                                                    d.OperatingMode.Equals(operatingMode, StringComparison.OrdinalIgnoreCase) &&
                                                    d.Priority.Equals(priority, StringComparison.OrdinalIgnoreCase));

            if (existingModel == null)
            {
                var newDataModel = new DataModel
                {
                    OutputName = outputName,
                    LogicLink = inputValue,
                    OperatingMode = operatingMode,
                    Priority = priority
                };
                dataModels.Add(newDataModel);
                existingModel = newDataModel;
            }

            if (!string.IsNullOrWhiteSpace(safetyFunction))
                existingModel.SafetyFunctionIds.Add(safetyFunction);
        }
    }
}
