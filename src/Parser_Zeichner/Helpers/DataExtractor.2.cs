using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Code_Visualisierer;
using Parser_Zeichner.Logging;
using Parser_Zeichner.Models;

namespace Parser_Zeichner.Helpers
{
    public class DataExtractor
    {
        private readonly DataCleaner _dataCleaner;

        /// <summary>
        /// Initializes a new instance of the <see cref="DataExtractor"/> class with a specified <see cref="DataCleaner"/>.
        /// </summary>
        /// <param name="dataCleaner">The <see cref="DataCleaner"/> instance used to clean and normalize data.</param>
        public DataExtractor(DataCleaner? dataCleaner)
        {
            _dataCleaner = dataCleaner ?? throw new ArgumentNullException(nameof(dataCleaner), "DataCleaner instance cannot be null.");
        }

        /// <summary>
        /// Finds relevant header information in the provided DataTable, specifically operating mode and output columns with their names.
        /// </summary>
        /// <param name="table">The DataTable to search for headers.</param>
        /// <returns>A list of relevant headers including operating mode and output columns.</returns>
        /// <exception cref="ArgumentNullException">Thrown when the DataTable is null.</exception>
        /// <exception cref="InvalidOperationException">Thrown when an error occurs while finding headers.</exception>
        public HeaderInfo FindRelevantHeaders(DataTable table)
        {
            if (table == null)
            {
                Logger.Instance.Log("DataTable cannot be null.");
                throw new ArgumentNullException(nameof(table), "DataTable cannot be null.");
            }

            // Each row whose first cell contains the marker toggles the section. The row right
            // after an opening marker is the header row; with several sections, the last opening
            // wins for HeaderRowIndex, while output columns from every header row add up.
            bool isDataSectionActive = false;
            var headerInfo = new HeaderInfo
            {
                HeaderRowIndex = -1
            };
            try
            {
                for (int rowIndex = 0; rowIndex < table.Rows.Count; rowIndex++)
                {
                    DataRow row = table.Rows[rowIndex];

                    if (IsSectionToggleRow(row))
                    {
                        isDataSectionActive = !isDataSectionActive;
                        // With no marker, HeaderRowIndex stays -1 and no output columns are found,
                        // so ExtractData later throws.
                        if (isDataSectionActive)
                            headerInfo.HeaderRowIndex = rowIndex + 1;
                        continue;
                    }

                    if (isDataSectionActive && rowIndex == headerInfo.HeaderRowIndex)
                    {
                        ParseHeaderRow(row, table, headerInfo);
                        continue;
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.Instance.Log($"Error finding relevant headers: {ex.Message}");
                throw new InvalidOperationException("An error occurred while finding relevant headers.", ex);
            }

            return headerInfo;
        }

        /// <summary>
        /// Extracts data from the provided DataTable based on the given HeaderInfo.
        /// </summary>
        /// <param name="table">The DataTable to extract data from.</param>
        /// <param name="headerInfo">The HeaderInfo containing column and row indices for extraction.</param>
        /// <returns>A list of DataModel objects representing the extracted data.</returns>
        /// <exception cref="ArgumentNullException">Thrown when the DataTable or HeaderInfo is null.</exception>
        /// <exception cref="InvalidOperationException">Thrown when no output columns are found.</exception>
        /// <exception cref="InvalidOperationException">Thrown when cleaned output name is null or empty.</exception>
        /// <exception cref="InvalidOperationException">Thrown when an error occurs during data extraction.</exception>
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

            if (headerInfo.OutputColumns == null || headerInfo.OutputColumns.Count == 0)
            {
                Logger.Instance.Log("No output columns found.");
                throw new InvalidOperationException("No output columns found.");
            }

            var dataModels = new List<DataModel>();

            try
            {
                foreach (var outputColumn in headerInfo.OutputColumns)
                {
                    // The key is the column index; the value is the name taken from the row below
                    // the header.
                    int columnIndex = outputColumn.Key;
                    string cleanOutputName = _dataCleaner.CleanOutputName(outputColumn.Value);

                    if (string.IsNullOrEmpty(cleanOutputName))
                    {
                        Logger.Instance.Log("Cleaned OutputName cannot be null or empty.");
                        throw new InvalidOperationException("Cleaned OutputName cannot be null or empty.");
                    }

                    // Output columns are processed one after another, so results are grouped by
                    // output, then by row order.
                    ExtractColumnData(table, headerInfo.HeaderRowIndex, columnIndex, cleanOutputName, headerInfo, dataModels);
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
        /// Determines whether the provided DataRow contains a section toggle marker.
        /// </summary>
        /// <param name="row">The DataRow to check for the section toggle marker.</param>
        /// <returns>True if the DataRow contains the section toggle marker, otherwise False.</returns>
        private bool IsSectionToggleRow(DataRow row)
        {
            return row.ItemArray.Length > 0 && row.ItemArray[0]?.ToString()?.Contains(MatrixCharacteristics.DataSectionStart) == true;
        }

        /// <summary>
        /// Parses the header row to identify operating mode, priority, and output columns.
        /// </summary>
        /// <param name="row">The DataRow representing the header row.</param>
        /// <param name="table">The DataTable containing the row.</param>
        /// <param name="headerInfo">The HeaderInfo object to store parsed information.</param>
        private void ParseHeaderRow(DataRow row, DataTable table, HeaderInfo headerInfo)
        {
            for (int colIndex = 0; colIndex < table.Columns.Count; colIndex++)
            {
                // Null or DBNull cells become empty strings; DBNull.ToString() gives "".
                string columnName = row[colIndex]?.ToString()?.Trim() ?? string.Empty;

                // Exact, case-sensitive match against either the German or the English header; a
                // later match overwrites an earlier one.
                if (MatrixCharacteristics.OperatingModeHeaderName.Contains(columnName))
                    headerInfo.OperatingModeColumnIndex = colIndex;

                if (columnName.Equals(MatrixCharacteristics.PriorityHeaderName, StringComparison.OrdinalIgnoreCase))
                    headerInfo.PriorityColumnIndex = colIndex;

                // A header like "O12" marks an output column: the prefix "O", case-insensitive,
                // followed by an integer. Its display name is read from the next row.
                if (IsOutputColumn(columnName))
                {
                    string cleanOutputName = table.Rows[headerInfo.HeaderRowIndex + 1][colIndex]?.ToString()?.Trim() ?? string.Empty;
                    // Dictionary.Add throws if the same column is added twice, which happens when
                    // two section markers point at header rows covering the same columns.
                    headerInfo.OutputColumns.Add(colIndex, cleanOutputName);
                }
            }
        }

        /// <summary>
        /// Determines whether the specified column name represents an output column.
        /// </summary>
        /// <param name="columnName">The name of the column to check.</param>
        /// <returns>True if the column is an output column, otherwise False.</returns>
        private bool IsOutputColumn(string columnName)
        {
            return !string.IsNullOrEmpty(columnName)
                   && columnName.StartsWith(MatrixCharacteristics.OutputColumnName, StringComparison.OrdinalIgnoreCase)
                   && int.TryParse(columnName.Substring(MatrixCharacteristics.OutputColumnName.Length), out _);
        }

        /// <summary>
        /// Extracts data from a specific column in the DataTable and adds it to the provided list of DataModels.
        /// </summary>
        /// <param name="table">The DataTable containing the data.</param>
        /// <param name="headerRowIndex">The index of the header row.</param>
        /// <param name="colIndex">The index of the column to extract data from.</param>
        /// <param name="cleanOutputName">The cleaned output name associated with the column.</param>
        /// <param name="headerInfo">The HeaderInfo object containing column information.</param>
        /// <param name="dataModels">The list to store extracted DataModel objects.</param>
        private void ExtractColumnData(DataTable table, int headerRowIndex, int colIndex, string cleanOutputName, HeaderInfo headerInfo, List<DataModel> dataModels)
        {
            // The data starts two rows below the header: the header row itself, then the row of
            // output names.
            for (int rowIndex = headerRowIndex + 2; rowIndex < table.Rows.Count; rowIndex++)
            {
                DataRow row = table.Rows[rowIndex];
                string inputValue = _dataCleaner.CleanInputValue(row[colIndex]?.ToString()?.Trim() ?? string.Empty);

                if (!string.IsNullOrEmpty(inputValue))
                {
                    // If the operating mode or priority header was never found, the index stays -1
                    // and row[-1] throws, which aborts the whole extraction.
                    string operatingMode = row[headerInfo.OperatingModeColumnIndex]?.ToString()?.Trim() ?? string.Empty;
                    string priority = row[headerInfo.PriorityColumnIndex]?.ToString()?.Trim() ?? string.Empty;

                    AddDataModel(cleanOutputName, inputValue, operatingMode, priority, dataModels);
                }
            }
        }

        /// <summary>
        /// Adds a new DataModel to the list if it does not already exist.
        /// </summary>
        /// <param name="outputName">The name of the output.</param>
        /// <param name="inputValue">The input value for the data model.</param>
        /// <param name="operatingMode">The operating mode associated with the data model.</param>
        /// <param name="priority">The priority level for the data model.</param>
        /// <param name="dataModels">The list containing existing DataModel objects.</param>
        private void AddDataModel(string outputName, string inputValue, string operatingMode, string priority, List<DataModel> dataModels)
        {
            // Duplicates are compared on all four fields, case-insensitive; a repeated logic with
            // another mode or priority is kept. The scan is linear, so the total cost is quadratic
            // in the number of rows.
            bool exists = dataModels.Exists(d =>
                d.OutputName.Equals(outputName, StringComparison.OrdinalIgnoreCase) &&
                d.LogicLink.Equals(inputValue, StringComparison.OrdinalIgnoreCase) &&
                d.OperatingMode.Equals(operatingMode, StringComparison.OrdinalIgnoreCase) &&
                d.Priority.Equals(priority, StringComparison.OrdinalIgnoreCase));

            if (!exists)
            {
                var dataModel = new DataModel
                {
                    OutputName = outputName,
                    LogicLink = inputValue,
                    OperatingMode = operatingMode,
                    Priority = priority,
                };
                dataModels.Add(dataModel);
            }
        }
    }
}
