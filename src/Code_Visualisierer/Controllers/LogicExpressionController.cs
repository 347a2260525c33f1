using Parser_Zeichner.Helpers;
using Parser_Zeichner.Services;
using System;
using System.Collections.Generic;
using System.Data;
using System.Text;
using Code_Visualisierer.Simulation;
using Parser_Zeichner.Models;

namespace Code_Visualisierer.Controllers
{
    /// <summary>
    /// Controller class for processing logic expressions from an Excel file and generating boolean logic expressions.
    /// </summary>
    public class LogicExpressionController
    {
        private readonly ExcelReaderService excelReaderService;
        private readonly DataExtractor dataExtractor;
        private readonly BooleanExpressionBuilder booleanExpressionBuilder;

        /// <summary>
        /// Null until a file has been processed successfully, and reset at the start of every call.
        /// </summary>
        internal ProjectSafetyContext? SafetyContext { get; private set; }

        public LogicExpressionController()
        {
            excelReaderService = new ExcelReaderService();
            var dataCleaner = new DataCleaner();
            dataExtractor = new DataExtractor(dataCleaner);
            booleanExpressionBuilder = new BooleanExpressionBuilder();
        }

        /// <summary>
        /// Processes the specified Excel file and generates the corresponding boolean logic expressions.
        /// </summary>
        /// <param name="filePath">The file path of the Excel file to be processed.</param>
        /// <param name="sheetName">The name of the worksheet containing the cause and effect table.</param>
        /// <param name="includeOperatingModeName">A flag indicating whether to include operating mode names in the expressions.</param>
        /// <returns>A list of strings representing the generated boolean logic expressions.</returns>
        public List<string> ProcessExcelFile(string filePath, string sheetName, bool includeOperatingModeName,
            bool useOperatingModePriority, bool usePriorityNumber)
        {
            // Cleared first, so a failed read or a missing worksheet leaves null instead of the
            // previous file's context.
            SafetyContext = null;

            DataSet dataSet = excelReaderService.ReadExcelFile(filePath);

            // The name lookup returns null for an unknown sheet; this turns that into an error
            // that names the sheet.
            DataTable causeAndEffectTable = dataSet.Tables[sheetName]
                ?? throw new InvalidOperationException($"Worksheet '{sheetName}' not found.");

            HeaderInfo headerInfo = dataExtractor.FindRelevantHeaders(causeAndEffectTable);
            List<DataModel> dataModels = dataExtractor.ExtractData(causeAndEffectTable, headerInfo);

            StringBuilder booleanExpressions = new StringBuilder();

            // Generate boolean expressions for each case.
            booleanExpressionBuilder.BuildBooleanExpressions(dataModels, includeOperatingModeName, booleanExpressions,
                useOperatingModePriority, usePriorityNumber);

            // Split the result into individual expressions
            string[] lines = booleanExpressions.ToString().Split([Environment.NewLine], StringSplitOptions.RemoveEmptyEntries);

            // Built from the same split lines that are returned, after all earlier steps
            // succeeded. With RemoveEmptyEntries, blank lines are dropped, and empty output gives
            // an empty list.
            SafetyContext = ProjectSafetyContext.Build(dataSet, dataModels, booleanExpressionBuilder, includeOperatingModeName,
                useOperatingModePriority, usePriorityNumber, lines);

            // Copy the expressions into a list
            return [.. lines];
        }
    }
}
