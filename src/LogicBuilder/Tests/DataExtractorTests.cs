/*
 * NUnit tests for DataExtractor. FindRelevantHeaders finds the header row and the columns in a
 * DataTable, and ExtractData turns the rows into DataModel objects using that HeaderInfo. Most
 * tests call the two methods in that order and pass the first result into the second. The null
 * tests check each argument guard on its own. Private helpers build the fixture tables, with
 * marker rows above and below the data.
 */
using NUnit.Framework;
using System;
using System.Data;
using System.Collections.Generic;
using Parser_Zeichner.Helpers;
using Parser_Zeichner.Models;

namespace LogicBuilder.Tests
{
    [TestFixture]
    public class DataExtractorTests
    {
        private DataExtractor _dataExtractor;
        private DataCleaner _dataCleaner;

        /// <summary>
        /// NUnit runs this before every test, so each test gets a new cleaner and an extractor
        /// built around it, and no state carries from one test to the next.
        /// </summary>
        [SetUp]
        public void Setup()
        {
            _dataCleaner = new DataCleaner();
            _dataExtractor = new DataExtractor(_dataCleaner);
        }

        [Test]
        public void FindRelevantHeaders_ValidTable_ReturnsCorrectIndices()
        {
            DataTable table = CreateTestDataTable();

            HeaderInfo headerInfo = _dataExtractor.FindRelevantHeaders(table);

            // Row 0 is the marker row, so the header labels are expected in row 1, and the mode
            // and priority columns are the first two.
            Assert.AreEqual(1, headerInfo.HeaderRowIndex, "Header row index should be 1.");
            Assert.AreEqual(0, headerInfo.OperatingModeColumnIndex, "Operating Mode column index should be 0.");
            Assert.AreEqual(1, headerInfo.PriorityColumnIndex, "Priority column index should be 1.");
            // Output names are expected from the row under the header ('Output1', 'Output2'), not
            // from the header labels 'O1' and 'O2', and are keyed by their column indices 2 and 3.
            CollectionAssert.AreEqual(new Dictionary<int, string> { { 2, "Output1" }, { 3, "Output2" } },
                                      headerInfo.OutputColumns, "Output columns should match.");
        }

        [Test]
        public void ExtractData_ValidInputs_ReturnsCorrectDataModelsNumber()
        {
            DataTable table = CreateTestDataTable();
            HeaderInfo headerInfo = _dataExtractor.FindRelevantHeaders(table);

            List<DataModel> extractedModels = _dataExtractor.ExtractData(table, headerInfo);

            // The expected 4 matches two data rows times two output columns.
            Assert.AreEqual(4, extractedModels.Count, "Should have extracted 4 data models.");
        }

        [Test]
        public void FindRelevantHeaders_NullTable_ThrowsArgumentNullException()
        {
            DataTable table = null;

            ArgumentNullException ex = Assert.Throws<ArgumentNullException>(() =>
            {
                _dataExtractor.FindRelevantHeaders(table);
            });
            // Does.Contain is used instead of equality because the Message of an
            // ArgumentNullException can carry the parameter name after the given text.
            Assert.That(ex.Message, Does.Contain("DataTable cannot be null"));
        }

        [Test]
        public void ExtractData_NullTable_ThrowsArgumentNullException()
        {
            DataTable table = null;
            // A non-null HeaderInfo is passed so that only the table argument can trip the guard.
            HeaderInfo headerInfo = new HeaderInfo();

            ArgumentNullException ex = Assert.Throws<ArgumentNullException>(() =>
            {
                _dataExtractor.ExtractData(table, headerInfo);
            });
            Assert.That(ex.Message, Does.Contain("DataTable cannot be null"));
        }

        [Test]
        public void ExtractData_NullHeaderInfo_ThrowsArgumentNullException()
        {
            DataTable table = CreateTestDataTable();
            HeaderInfo headerInfo = null;

            ArgumentNullException ex = Assert.Throws<ArgumentNullException>(() =>
            {
                _dataExtractor.ExtractData(table, headerInfo);
            });
            // Unlike the table check, this message is matched with its trailing period.
            Assert.That(ex.Message, Does.Contain("Header information cannot be null."));
        }

        [Test]
        public void ExtractData_DuplicateEntries_AvoidsDuplicates()
        {
            DataTable table = CreateTestDataTableWithDuplicates();
            HeaderInfo headerInfo = _dataExtractor.FindRelevantHeaders(table);

            List<DataModel> extractedModels = _dataExtractor.ExtractData(table, headerInfo);

            // The two identical Mode1 rows must collapse into a single model.
            Assert.AreEqual(1, extractedModels.Count, "Should have extracted 1 data model without duplicates.");
        }


        /// <summary>
        /// Columns are named like the header labels. The rows are a marker row, the header row, an
        /// output-name row with empty mode and priority cells, two data rows and a closing marker
        /// row. Rows.Add with one value fills only the first column and leaves the rest empty.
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
            table.Rows.Add("", "", "Output1", "Output2");
            table.Rows.Add("Mode1", "1", "InputA", "InputB");
            table.Rows.Add("Mode2", "2", "InputC", "InputD");
            table.Rows.Add("€€€€");
            return table;
        }

        /// <summary>
        /// Same layout with one output column and no output-name row, and the two data rows are
        /// equal in every cell.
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
            table.Rows.Add("Mode1", "1", "InputA");
            table.Rows.Add("€€€€");
            return table;
        }
    }
}
