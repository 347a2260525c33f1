using System;
using System.Collections.Generic;
using System.Text;
using Parser_Zeichner.Services;
using Parser_Zeichner.Helpers;

namespace Code_Visualisierer.Controllers
{
    /// <summary>
    /// Turns a sheet of operating modes into one text expression per entry; every call reuses the
    /// same reader, extractor and builder instances.
    /// </summary>
    public class LogicExpressionController
    {
        private readonly ExcelReaderService excelReaderService;
        private readonly DataExtractor dataExtractor;
        private readonly BooleanExpressionBuilder booleanExpressionBuilder;

        /// <summary>
        /// All dependencies are created here with no injection, so tests cannot substitute them.
        /// </summary>
        public LogicExpressionController()
        {
            // DataCleaner instantiieren
            excelReaderService = new ExcelReaderService();
            // The cleaner is only reachable through the extractor, so it is not kept as a field.
            var dataCleaner = new DataCleaner();
            // DataExtractor und deine Services
            dataExtractor = new DataExtractor(dataCleaner);
            booleanExpressionBuilder = new BooleanExpressionBuilder();
        }

        /// <summary>
        /// Liest die angegebene Excel-Datei, extrahiert Daten anhand des Blatt-Namens und erzeugt logische Ausdrücke.
        /// </summary>
        /// <param name="filePath">Pfad zur Excel-Datei.</param>
        /// <param name="sheetName">Name des Blattes, aus dem die Daten extrahiert werden sollen.</param>
        /// <param name="includeOperatingModeName">Gibt an, ob der Name des Betriebsmodus in den berechneten Ausdrücken berücksichtigt wird.</param>
        /// <param name="useOperatingModePriority">Gibt an, ob die Priorität des Operationsmodus verwendet werden soll.</param>
        /// <param name="usePriorityNumber">Gibt an, ob die in der Excel-Tabelle hinterlegte Priorität verwendet werden soll, 
        /// um die im Ausdruck verwendeten Prioritäten zu überschreiben.</param>
        /// <returns>Eine Liste der berechneten logischen Ausdrücke als Text.</returns>
        public List<string> ProcessExcelFile(string filePath, string sheetName, bool includeOperatingModeName, bool useOperatingModePriority, bool usePriorityNumber)
        {
            // Lese die Daten aus der angegebenen Excel-Datei und extrahiere die Daten anhand des Blatt-Namens.
            var dataModels = excelReaderService.ReadAndExtractData(filePath, sheetName, dataExtractor);

            // Baue die logischen Ausdrücke auf Basis der extrahierten Daten. 
            // Die Parameter 'useOperatingModePriority' und 'usePriorityNumber' werden entsprechend weitergereicht.
            var sb = new StringBuilder();
            // The builder writes into the supplied StringBuilder rather than returning text, so
            // the result exists only as lines in sb.
            booleanExpressionBuilder.BuildBooleanExpressions(dataModels, includeOperatingModeName, sb, useOperatingModePriority, usePriorityNumber);

            // Teile den erzeugten Text in einzelne Ausdrücke auf und gib sie zurück.
            return new List<string>(sb.ToString().Split(new[] { Environment.NewLine }, StringSplitOptions.RemoveEmptyEntries));
        }
    }
}
