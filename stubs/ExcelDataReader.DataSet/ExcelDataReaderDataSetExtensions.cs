// Stand-in for the NuGet package ExcelDataReader.DataSet, which the package source here does not
// serve. It holds only what ExcelReaderService calls: AsDataSet with ConfigureDataTable and
// UseHeaderRow. Each worksheet becomes one DataTable named after the sheet; every row is kept,
// blank ones too, and empty cells are DBNull.
using System.Data;

namespace ExcelDataReader
{
    /// <summary>Settings for the whole DataSet.</summary>
    public class ExcelDataSetConfiguration
    {
        /// <summary>Called once per worksheet, with the reader positioned on that sheet.</summary>
        public Func<IExcelDataReader, ExcelDataTableConfiguration>? ConfigureDataTable { get; set; }
    }

    /// <summary>Settings for one worksheet's DataTable.</summary>
    public class ExcelDataTableConfiguration
    {
        /// <summary>When true, the sheet's first row names the columns and is not kept as data.</summary>
        public bool UseHeaderRow { get; set; }
    }

    public static class ExcelDataReaderExtensions
    {
        /// <summary>Reads every worksheet of the reader into a DataSet.</summary>
        public static DataSet AsDataSet(this IExcelDataReader reader, ExcelDataSetConfiguration? configuration = null)
        {
            var result = new DataSet();
            reader.Reset();
            do
            {
                var tableConfiguration = configuration?.ConfigureDataTable?.Invoke(reader) ?? new ExcelDataTableConfiguration();
                result.Tables.Add(ReadSheet(reader, tableConfiguration));
            }
            while (reader.NextResult());
            return result;
        }

        private static DataTable ReadSheet(IExcelDataReader reader, ExcelDataTableConfiguration configuration)
        {
            var table = new DataTable(reader.Name);
            var headerPending = configuration.UseHeaderRow;
            while (reader.Read())
            {
                // Columns grow with the widest row read so far.
                for (var column = table.Columns.Count; column < reader.FieldCount; column++)
                {
                    var name = headerPending ? reader.GetValue(column)?.ToString() : null;
                    table.Columns.Add(string.IsNullOrEmpty(name) || table.Columns.Contains(name) ? "Column" + column : name, typeof(object));
                }

                if (headerPending)
                {
                    headerPending = false;
                    continue;
                }

                var values = new object[table.Columns.Count];
                for (var column = 0; column < values.Length; column++)
                    values[column] = column < reader.FieldCount ? reader.GetValue(column) ?? DBNull.Value : DBNull.Value;
                table.Rows.Add(values);
            }
            return table;
        }
    }
}
