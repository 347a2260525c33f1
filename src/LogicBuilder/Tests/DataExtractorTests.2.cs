/*
 * NUnit tests for DataExtractor, which is built around a DataCleaner and reads a DataTable in two
 * steps. FindRelevantHeaders locates the header row and the operating-mode, priority and output
 * columns. ExtractData then uses that HeaderInfo to turn data rows into DataModel items. The tests
 * call the two in that order on small in-memory tables, check the messages for null arguments, and
 * check that repeated rows yield one model.
 */
using System;
using System.Collections.Generic;
using System.Data;
using NUnit.Framework;
using Parser_Zeichner.Helpers;
using Parser_Zeichner.Models;

namespace LogicBuilder.Tests
{
    [TestFixture]
    public class DataExtractorTests
    {
        private DataExtractor _dataExtractor;
        private DataCleaner _dataCleaner;
        [SetUp]
        public void Setup()
        {
            _dataCleaner = new DataCleaner();
            // The extractor receives the cleaner through its constructor, so Setup creates both
            // again together for every test.
            _dataExtractor = new DataExtractor(_dataCleaner);
        }

        [Test]
        public void FindRelevantHeaders_ValidTable_ReturnsCorrectIndices()
        {
            // Arrange
            DataTable table = CreateTestDataTable();

            // Act
            var headerInfo = _dataExtractor.FindRelevantHeaders(table);

            // Assert
            Assert.AreEqual(1, headerInfo.HeaderRowIndex, "Header row index should be 1.");
            // The header texts _Betriebsart and _Prio sit in columns 0 and 1 of row 1; row 0 holds
            // the €€€€ row.
            Assert.AreEqual(0, headerInfo.OperatingModeColumnIndex, "Operating Mode column index should be 0.");
            Assert.AreEqual(1, headerInfo.PriorityColumnIndex, "Priority column index should be 1.");
            // Output names are taken from the row under the header (Output1, Output2), not from
            // the header cells O1 and O2, and are keyed by column index.
            CollectionAssert.AreEqual(
                new Dictionary<int, string> { { 2, "Output1" }, { 3, "Output2" } },
                headerInfo.OutputColumns,
                "Output columns should match."
            );
        }

        [Test]
        public void ExtractData_ValidInputs_ReturnsCorrectDataModelsNumber()
        {
            // Arrange
            DataTable table = CreateTestDataTable();
            var headerInfo = _dataExtractor.FindRelevantHeaders(table);

            // Act
            var dataModels = _dataExtractor.ExtractData(table, headerInfo);

            // Assert
            Assert.AreEqual(4, dataModels.Count, "Should have extracted 4 data models.");
        }

        [Test]
        public void FindRelevantHeaders_NullTable_ThrowsArgumentNullException()
        {
            // Arrange
            DataTable table = null;

            // Act & Assert
            var exception = Assert.Throws<ArgumentNullException>(() => _dataExtractor.FindRelevantHeaders(table));
            Assert.That(exception.Message, Does.Contain("DataTable cannot be null"));
        }

        [Test]
        public void ExtractData_NullTable_ThrowsArgumentNullException()
        {
            // Arrange
            DataTable table = null;
            // An empty HeaderInfo is enough here, because the call must fail on the null table.
            var headerInfo = new HeaderInfo();

            // Act & Assert
            var exception = Assert.Throws<ArgumentNullException>(() => _dataExtractor.ExtractData(table, headerInfo));
            Assert.That(exception.Message, Does.Contain("DataTable cannot be null"));
        }

        [Test]
        public void ExtractData_NullHeaderInfo_ThrowsArgumentNullException()
        {
            // Arrange
            DataTable table = CreateTestDataTable();
            HeaderInfo headerInfo = null;

            // Act & Assert
            var exception = Assert.Throws<ArgumentNullException>(() => _dataExtractor.ExtractData(table, headerInfo));
            // The message is checked so that a null HeaderInfo is reported separately from a null
            // table.
            Assert.That(exception.Message, Does.Contain("Header information cannot be null."));
        }

        [Test]
        public void ExtractData_DuplicateEntries_AvoidsDuplicates()
        {
            // Arrange
            DataTable table = CreateTestDataTableWithDuplicates();
            var headerInfo = _dataExtractor.FindRelevantHeaders(table);

            // Act
            var dataModels = _dataExtractor.ExtractData(table, headerInfo);

            // Assert
            Assert.AreEqual(1, dataModels.Count, "Should have extracted 1 data model without duplicates.");
        }


        /// <summary>
        /// Row layout: 0 is a €€€€ row, 1 the header, 2 the output names, 3 and 4 the data, and 5
        /// another €€€€ row. Rows.Add with one value fills only the first column.
        /// </summary>
        private DataTable CreateTestDataTable()
        {
            DataTable table = new DataTable();
            table.Columns.Add("_Betriebsart");
            table.Columns.Add("_Prio");
            table.Columns.Add("O1");
            table.Columns.Add("O2");

            table.Rows.Add("€€€€");

            table.Rows.Add("_Betriebsart", "_Prio", "O1", "O2");

            // Blank operating-mode and priority cells; only the output columns carry names.
            table.Rows.Add("", "", "Output1", "Output2");

            table.Rows.Add("Mode1", "1", "InputA", "InputB");
            table.Rows.Add("Mode2", "2", "InputC", "InputD");

            table.Rows.Add("€€€€");

            return table;
        }

        /// <summary>
        /// Same frame with a single output column, two identical data rows, and no separate
        /// output-name row under the header.
        /// </summary>
        private DataTable CreateTestDataTableWithDuplicates()
        {
            DataTable table = new DataTable();
            table.Columns.Add("_Betriebsart");
            table.Columns.Add("_Prio");
            table.Columns.Add("O1");

            table.Rows.Add("€€€€");
            table.Rows.Add("_Betriebsart", "_Prio", "O1");
            table.Rows.Add("Mode1", "1", "InputA");
            // Identical to the previous row; the test expects it to add no second model.
            table.Rows.Add("Mode1", "1", "InputA");
            table.Rows.Add("€€€€");

            return table;
        }
    }
}
