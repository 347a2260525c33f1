/*
 * Loads an Excel workbook into a DataSet with ExcelDataReader, one DataTable per worksheet named
 * after the sheet. It hands the requested sheet to a DataExtractor, which first locates the
 * relevant headers and then extracts DataModel rows using them. Because the header row is
 * disabled, every spreadsheet row, headers included, arrives as a data row, leaving header
 * detection entirely to the extractor. Read failures are logged and rethrown as
 * InvalidOperationException with the original as the inner exception.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Data;
using ExcelDataReader;
using Parser_Zeichner.Logging;
using Parser_Zeichner.Models;
using Parser_Zeichner.Helpers;

namespace Parser_Zeichner.Services
{
    public class ExcelReaderService
    {
        public DataSet ReadExcelFile(string filePath)
        {
            try
            {
                // Open the file as a stream
                using var stream = File.Open(filePath, FileMode.Open, FileAccess.Read);

                // ExcelDataReader relies on code-page encodings that .NET Core does not provide
                // until this provider is registered.
                Encoding.RegisterProvider(CodePagesEncodingProvider.Instance);
                // Create Excel data reader
                using var reader = ExcelReaderFactory.CreateReader(stream);

                // Convert the data to a DataSet
                var result = reader.AsDataSet(new ExcelDataSetConfiguration
                {
                    ConfigureDataTable = _ => new ExcelDataTableConfiguration
                    {
                        UseHeaderRow = false // Deactivate header row
                    }
                });

                return result;
            }
            catch (Exception ex)
            {
                Logger.Instance.Log("Error reading Excel file: " + ex.Message);
                throw new InvalidOperationException("Error reading Excel file: " + ex.Message, ex);
            }
        }

        public List<DataModel> ReadAndExtractData(string filePath, string sheetName, DataExtractor dataExtractor)
        {
            Logger.Instance.Log("Reading Excel file: " + filePath);

            DataSet dataSet = ReadExcelFile(filePath);

            // A missing sheet throws without being logged, unlike read errors.
            if (!dataSet.Tables.Contains(sheetName))
            {
                throw new InvalidOperationException($"The sheet '{sheetName}' was not found.");
            }

            DataTable table = dataSet.Tables[sheetName];

            HeaderInfo headerInfo = dataExtractor.FindRelevantHeaders(table);

            return dataExtractor.ExtractData(table, headerInfo);
        }
    }
}
