/*
 * Checks that boolean expressions built from a B4 matrix match hand-written truth tables. Each
 * case turns rows into one expression per output, parses them into trees and checks every input
 * combination against a reference formula. Rows come from an embedded cell table, from an external
 * workbook named by an environment variable when it is set, or are made directly. The direct cases
 * show how priority 1 and 2, mode-derived priority and the includeB0 flag decide which terms are
 * ANDed and which are ORed.
 */
#nullable enable
using System.Data;
using System.Text;
using System.Text.Json;
using System.Security.Cryptography;
using ExcelDataReader;
using LogicParser.Models;
using LogicParser.Models.Interfaces;
using NUnit.Framework;
using Parser_Zeichner.Helpers;
using Parser_Zeichner.Models;
using Parser_Zeichner.Services;

namespace CombinedLogicBuilderParser.Tests;

/// <summary>
/// Holds no state between cases; every test builds its own rows and trees.
/// </summary>
[TestFixture]
public class B4PriorityReferenceTests
{
    /// <summary>
    /// The eight cases cover both languages against every combination of includeB0 and
    /// modePriority.
    /// </summary>
    [TestCase("de", false, false)]
    [TestCase("de", false, true)]
    [TestCase("de", true, false)]
    [TestCase("de", true, true)]
    [TestCase("en", false, false)]
    [TestCase("en", false, true)]
    [TestCase("en", true, false)]
    [TestCase("en", true, true)]
    public void KnownB4MatrixMatchesIndependentTruthTables(string language, bool includeB0, bool modePriority)
    {
        // The embedded table is always checked, so every case runs without any external file.
        VerifyExample(ReadFrozenExample(language), language, includeB0, modePriority);

        // The variable name is built from the upper-cased language code, for example
        // CV_PROJECT_FIXTURE_DE. When it is unset or empty, only the embedded table is verified.
        string? original = Environment.GetEnvironmentVariable("CV_PROJECT_FIXTURE_" + language.ToUpperInvariant());
        if (!string.IsNullOrEmpty(original))
        {
            // Only a workbook with exactly this SHA-256 hex digest is accepted, because the cell
            // list and the expected formulas below describe that one file.
            string reviewedHash = language == "de"
                ? "932B354486B988E8C2EC6F8F958FDCC92A522D3242FC6AE367FEAC26CC7E0749"
                : "36EE9947C6A7F9D2B38A61808730003F08DB482B8ABE0BB33500E531D96DBA29";
            // Streams the file through SHA-256 and returns uppercase hex, which is the form used
            // by both expected digests.
            static string Hash(string path)
            {
                using FileStream fixtureStream = File.OpenRead(path);
                return Convert.ToHexString(SHA256.HashData(fixtureStream));
            }

            // Hashing before reading stops a different workbook from being compared against cells
            // and formulas that do not describe it.
            Assert.That(Hash(original), Is.EqualTo(reviewedHash), "A different example needs its own reviewed reference.");
            // The sheet is looked up by the same name the embedded table uses, so both sources go
            // through identical extraction.
            DataTable table = new ExcelReaderService().ReadExcelFile(original).Tables["B4 Matrix C+E"]!;
            // Every embedded cell must equal the workbook cell at the same zero-based position.
            // The message turns the position back into one-based row and column numbers.
            foreach (var (r, c, expected) in Cells(language))
                Assert.That(table.Rows[r][c]?.ToString(), Is.EqualTo(expected), $"Original cell {r+1}/{c+1}");
            // Running the same truth tables on the workbook shows that both sources give the same
            // expressions.
            VerifyExample(table, language, includeB0, modePriority);
            // A second hash after reading confirms that reading the workbook did not change the
            // file.
            Assert.That(Hash(original), Is.EqualTo(reviewedHash), "Original workbook must remain unchanged.");
        }
    }

    /// <summary>
    /// Extracts data rows from the table, builds the expressions, then checks each of the four
    /// outputs exhaustively. The formulas do not depend on modePriority, because every B0 row here
    /// has priority 1 and every other row has priority 2, so both priority sources give the same
    /// grouping.
    /// </summary>
    private static void VerifyExample(DataTable table, string language, bool includeB0, bool modePriority)
    {
        DataExtractor extractor = new(new DataCleaner());
        List<DataModel> rows = extractor.ExtractData(table, extractor.FindRelevantHeaders(table));
        // The extractor must return exactly nine rows; a different count fails before any truth
        // table runs.
        Assert.That(rows.Count, Is.EqualTo(9), "Nine distinct output/logic/mode/priority contributions.");

        var outputs = Build(rows, includeB0, modePriority);
        // Output names are the row-6 headers without their bracketed part.
        Assert.That(outputs.Keys, Is.EquivalentTo(new[] { "QS_M1", "QS_M2_STO", "QS_M2_SLS", "QS_M3" }));

        // The mode labels must match the column-B cells of the chosen language exactly, since they
        // become signal names.
        string all = language == "de" ? "B0: Alle" : "B0: All";
        string automatic = language == "de" ? "B1: Automatik" : "B1: Automatic";
        string setup = language == "de" ? "B2: Einrichtbetrieb" : "B2: Setup mode";
        // The B0 mode label joins the expected signal set only when includeB0 is set.
        string[] With(params string[] names) => includeB0 ? names.Append(all).ToArray() : names;
        // Wraps the B0 row's condition; with includeB0 the B0 mode signal must also be true.
        // Example: condition true and v[all] false gives false only when includeB0 is set.
        bool When(IReadOnlyDictionary<string, bool> v, bool condition) => condition && (!includeB0 || v[all]);

        // The two languages differ only in cell R8. The German cell joins IS_SG1_1 by nAND with
        // not (IS_SG1_2 OR IS_SG2_1), which the reference reduces to !IS_SG1_1 || IS_SG1_2 ||
        // IS_SG2_1.
        if (language == "de")
        {
            TruthTable(outputs["QS_M1"], With("IS_SG1_1", "IS_SG1_2", "IS_SG2_1", "S_DOOR_SG1_OK",
                "S_DOOR_SG2_OK", "S_DOOR_SG3_OK", automatic),
                v => When(v, !v["IS_SG1_1"] || v["IS_SG1_2"] || v["IS_SG2_1"])
                     && v["S_DOOR_SG1_OK"] && (v["S_DOOR_SG2_OK"] || v["S_DOOR_SG3_OK"]) && v[automatic]);
        }
        else
        {
            TruthTable(outputs["QS_M1"], With("S_ESTOP_S1_OK", "S_DOOR_SG1_OK", "S_DOOR_SG2_OK",
                "S_DOOR_SG3_OK", automatic),
                v => When(v, v["S_ESTOP_S1_OK"]) && v["S_DOOR_SG1_OK"]
                     && (v["S_DOOR_SG2_OK"] || v["S_DOOR_SG3_OK"]) && v[automatic]);
        }

        // Both B1 conditions are ANDed with the automatic signal and ORed with the setup
        // alternative. The two identical setup cells S13 and S14 appear as one term.
        TruthTable(outputs["QS_M2_STO"], With("S_ESTOP_S1_OK", "S_DOOR_SG2_OK", "S_EN_SLS_OK", automatic, setup),
            v => When(v, v["S_ESTOP_S1_OK"])
                 && (v["S_DOOR_SG2_OK"] && v["S_EN_SLS_OK"] && v[automatic] || !v["S_EN_SLS_OK"] && v[setup]));
        // Cell T8 is NOP, so this output has no B0 contribution and no B0 signal even when
        // includeB0 is set.
        TruthTable(outputs["QS_M2_SLS"], new[] { "S_EN_SLS_OK", setup },
            v => v["S_EN_SLS_OK"] && v[setup]);
        TruthTable(outputs["QS_M3"], With("S_ESTOP_S1_OK", "IS_SL_SG2", automatic),
            v => When(v, v["S_ESTOP_S1_OK"]) && v["IS_SL_SG2"] && v[automatic]);
    }

    [TestCase(false, false)]
    [TestCase(false, true)]
    [TestCase(true, false)]
    [TestCase(true, true)]
    public void ExplicitPriorityOneIsGlobalWhileModePriorityTreatsB1AsAnAlternative(
        bool includeB0, bool modePriority)
    {
        // G is a priority-1 B0 row, A a priority-1 B1 row, and B and C priority-2 rows in two
        // further modes.
        List<DataModel> rows =
        [
            Row("G", "B0: All", "1"), Row("A", "B1: Auto", "1"),
            Row("B", "B2: Setup", "2"), Row("C", "B3: Service", "2")
        ];
        string[] inputs = ["G", "A", "B", "C", "B0: All", "B1: Auto", "B2: Setup", "B3: Service"];
        // Without includeB0 the B0 signal is absent. The B1 signal is also absent unless
        // modePriority is set, because explicit priority 1 places A with the global terms.
        if (!includeB0)
            inputs = inputs.Where(s => s != "B0: All" && (modePriority || s != "B1: Auto")).ToArray();

        TruthTable(Build(rows, includeB0, modePriority)["Q"], inputs, v =>
        {
            // Every variant requires G, gated by the B0 signal when includeB0 is set.
            bool global = v["G"] && (!includeB0 || v["B0: All"]);
            if (!global)
                return false;
            // Under mode-derived priority, B1 is just one more alternative, ORed with B2 and B3.
            if (modePriority)
            {
                return v["A"] && v["B1: Auto"] || v["B"] && v["B2: Setup"]
                       || v["C"] && v["B3: Service"];
            }
            // Under explicit priority, A is ANDed as a second global term, and exactly the
            // priority-2 rows are ORed.
            return v["A"] && (!includeB0 || v["B1: Auto"]) && (v["B"] && v["B2: Setup"]
                       || v["C"] && v["B3: Service"]);
        });
    }

    [TestCase("B0: All", "1", false)]
    [TestCase("B0: All", "2", false)]
    [TestCase("B0: All", "1", true)]
    [TestCase("B0: All", "2", true)]
    [TestCase("B1: Auto", "1", false)]
    [TestCase("B1: Auto", "2", false)]
    [TestCase("B1: Auto", "1", true)]
    [TestCase("B1: Auto", "2", true)]
    public void SingleModePrioritiesOneAndTwoHaveEquivalentAndLogic(string mode, string priority, bool includeB0)
    {
        // The mode signal disappears only for B0 without includeB0. Example: B0 with includeB0
        // false leaves inputs A and B and expects A && B.
        bool includeMode = mode != "B0: All" || includeB0;
        string[] inputs = includeMode ? new[] { "A", "B", mode } : new[] { "A", "B" };
        LogicNodeBase q = Build(
        [
            Row("A", mode, priority),
            Row("B", mode, priority)
        ], includeB0, modePriority: false)["Q"];

        TruthTable(q, inputs, values => values["A"] && values["B"] && (!includeMode || values[mode]));
    }

    [TestCase("3")]
    [TestCase("invalid")]
    public void SingleModeRejectsUnsupportedExplicitPriorityLikeMultipleModes(string priority)
    {
        // A single row is enough to trigger the rejection; one mode gets no exemption from the
        // priority check.
        List<DataModel> rows = [Row("A", "B1: Auto", priority)];

        Assert.Throws<InvalidOperationException>(() => Build(rows, includeB0: false, modePriority: false));
    }

    [TestCase("1", false)]
    [TestCase("2", false)]
    [TestCase("1", true)]
    [TestCase("2", true)]
    public void SupportedExplicitPrioritiesStillWorkForOneAndMultipleModes(string priority, bool multipleModes)
    {
        List<DataModel> rows = [Row("A", "B1: Auto", priority)];
        if (multipleModes)
            rows.Add(Row("B", "B2: Setup", priority));

        // includeB0 is always true here and no row uses B0, so the B0 signal never appears.
        LogicNodeBase q = Build(rows, includeB0: true, modePriority: false)["Q"];
        string[] inputs = multipleModes ? ["A", "B", "B1: Auto", "B2: Setup"] : ["A", "B1: Auto"];
        TruthTable(q, inputs, values =>
        {
            if (!multipleModes)
                return values["A"] && values["B1: Auto"];
            // Priority 1 ANDs the two modes' terms, and priority 2 ORs them.
            return priority == "1"
                ? values["A"] && values["B1: Auto"] && values["B"] && values["B2: Setup"]
                : values["A"] && values["B1: Auto"] || values["B"] && values["B2: Setup"];
        });
    }

    [TestCase("3", false)]
    [TestCase("invalid", false)]
    [TestCase("3", true)]
    [TestCase("invalid", true)]
    public void ModeDerivedPriorityContinuesToIgnoreStoredNumericValues(string priority, bool multipleModes)
    {
        // The stored priorities 3 and invalid would throw under explicit priority. Under
        // modePriority they are ignored, and B0 alone decides that A is global.
        List<DataModel> rows = [Row("A", "B0: All", priority)];
        if (multipleModes)
            rows.Add(Row("B", "B1: Auto", priority));

        LogicNodeBase q = Build(rows, includeB0: false, modePriority: true)["Q"];
        string[] inputs = multipleModes ? ["A", "B", "B1: Auto"] : ["A"];
        TruthTable(q, inputs, values =>
            values["A"] && (!multipleModes || values["B"] && values["B1: Auto"]));
    }

    /// <summary>
    /// Every made-up row feeds the same output Q, so Build returns a dictionary keyed by Q.
    /// </summary>
    private static DataModel Row(string logic, string mode, string priority) => new()
    {
        OutputName = "Q",
        LogicLink = logic,
        OperatingMode = mode,
        Priority = priority
    };

    /// <summary>
    /// The builder writes one expression per line into the StringBuilder. Each line is parsed into
    /// a tuple of output name and tree. ToDictionary throws if two lines give the same output name.
    /// </summary>
    private static Dictionary<string, LogicNodeBase> Build(List<DataModel> rows, bool includeB0, bool modePriority)
    {
        StringBuilder program = new();
        // usePriorityNumber is always the opposite of modePriority, so exactly one priority source
        // is active.
        new BooleanExpressionBuilder().BuildBooleanExpressions(
            rows, includeB0, program, modePriority, usePriorityNumber: !modePriority);
        // Splitting on Environment.NewLine with RemoveEmptyEntries drops the trailing empty piece
        // after the last line.
        return program.ToString()
            .Split([Environment.NewLine], StringSplitOptions.RemoveEmptyEntries)
            .Select(expression => new LogicParser.ParserTeil.Parser().Parse(expression))
            .ToDictionary(parsed => parsed.Item1, parsed => parsed.Item2);
    }

    /// <summary>
    /// First checks that the tree uses exactly the expected signals, then compares it with the
    /// reference for all 2^n assignments. With eight inputs that is 256 assignments.
    /// </summary>
    private static void TruthTable(LogicNodeBase root, string[] inputs,
        Func<IReadOnlyDictionary<string, bool>, bool> expected)
    {
        // Operand nodes are leaves; any other node contributes the names found by recursing into
        // its children.
        IEnumerable<string> Names(LogicNodeBase node) =>
            node is IOperandNode operand ? (IEnumerable<string>)[operand.VariableName]
                                         : node.Children.SelectMany(Names);
        // Distinct is needed because one signal can appear in several leaves. The check also
        // ensures every name Evaluate looks up is present in the assignment.
        Assert.That(Names(root).Distinct(), Is.EquivalentTo(inputs), "Signal set must match the independent reference.");

        int count = 1 << inputs.Length;
        for (int mask = 0; mask < count; mask++)
        {
            // Bit i of the mask sets inputs[i]. Example: inputs A and B with mask 2 make A false
            // and B true.
            var values = inputs.Select((name, bit) => (name, value: (mask & (1 << bit)) != 0))
                .ToDictionary(p => p.name, p => p.value);
            Assert.That(Evaluate(root, values), Is.EqualTo(expected(values)),
                $"Assignment {mask}: {string.Join(", ", values)}");
        }
    }

    /// <summary>
    /// Evaluates the tree bottom-up. Operators are matched by name, and a NOT with other than one
    /// child, or any unknown operator, fails the test.
    /// </summary>
    private static bool Evaluate(LogicNodeBase node, IReadOnlyDictionary<string, bool> values)
    {
        if (node is IOperandNode operand)
            return values[operand.VariableName];

        bool[] children = node.Children.Select(child => Evaluate(child, values)).ToArray();
        // All over no children gives true and Any gives false, so an empty AND counts as true and
        // an empty OR as false.
        return ((IOperatorNode)node).OperationName switch
        {
            "AND" => children.All(value => value),
            "OR" => children.Any(value => value),
            "NAND" => !children.All(value => value),
            "NOR" => !children.Any(value => value),
            "NOT" when children.Length == 1 => !children[0],
            _ => throw new AssertionException("Unexpected reference-test node")
        };
    }

    /// <summary>
    /// Maps A1-style addresses in the embedded JSON to zero-based row and column with the cell
    /// text, for the chosen language only.
    /// </summary>
    private static IEnumerable<(int r, int c, string value)> Cells(string language)
    {
        using JsonDocument document = JsonDocument.Parse("""
{
  "de": {
    "A4": "€€€€",
    "A5": "_Nr",
    "B5": "_Betriebsart",
    "N5": "_SF-Nr",
    "P5": "_Prio",
    "R5": "O1",
    "S5": "O3",
    "T5": "O4",
    "U5": "O2",
    "R6": "QS_M1 [A24.0]",
    "S6": "QS_M2_STO [A32.0]",
    "T6": "QS_M2_SLS [A32.4]",
    "U6": "QS_M3 [A24.2]",
    "A7": "C0",
    "R7": "ON",
    "S7": "ON",
    "T7": "ON",
    "U7": "ON",
    "A8": "C1",
    "B8": "B0: Alle",
    "N8": "SF1",
    "P8": "1",
    "R8": "OFF                    \n(*I5*) IS_SG1_1\nnAND\nnot (                        \n(*I6*) IS_SG1_2\nOR\n(*I3*) IS_SG2_1\n)",
    "S8": "OFF\n(*IM1*) S_ESTOP_S1_OK",
    "T8": "NOP",
    "U8": "OFF\n(*IM1*) S_ESTOP_S1_OK",
    "A9": "C2",
    "B9": "B1: Automatik",
    "N9": "SF2",
    "P9": "2",
    "R9": "OFF\n(*IM2*) S_DOOR_SG1_OK",
    "S9": "NOP",
    "T9": "NOP",
    "U9": "NOP",
    "A10": "C3",
    "B10": "B1: Automatik",
    "N10": "SF3",
    "P10": "2",
    "R10": "NOP",
    "S10": "OFF\n(*IM3*) S_DOOR_SG2_OK\nAND\n(*IM5*) S_EN_SLS_OK",
    "T10": "NOP",
    "U10": "NOP",
    "A11": "C4",
    "B11": "B1: Automatik",
    "N11": "SF4",
    "P11": "2",
    "R11": "OFF\n(*IM3*) S_DOOR_SG2_OK\nOR\n(*IM4*) S_DOOR_SG3_OK",
    "S11": "NOP",
    "T11": "NOP",
    "U11": "NOP",
    "A12": "C5",
    "B12": "B1: Automatik",
    "N12": "SF5",
    "P12": "2",
    "R12": "NOP",
    "S12": "NOP",
    "T12": "NOP",
    "U12": "OFF\n(*IM6*) IS_SL_SG2",
    "A13": "C6",
    "B13": "B2: Einrichtbetrieb",
    "N13": "SF6",
    "P13": "2",
    "R13": "NOP",
    "S13": "OFF\nnot (*IM5*) S_EN_SLS_OK",
    "T13": "OFF\n(*IM5*) S_EN_SLS_OK",
    "U13": "NOP",
    "A14": "C7",
    "B14": "B2: Einrichtbetrieb",
    "N14": "SF7",
    "P14": "2",
    "R14": "NOP",
    "S14": "OFF\nnot (*IM5*) S_EN_SLS_OK",
    "T14": "OFF\n(*IM5*) S_EN_SLS_OK",
    "U14": "NOP",
    "A15": "C8",
    "B15": "B2: Einrichtbetrieb",
    "N15": "TF1",
    "P15": "2",
    "R15": "NOP",
    "S15": "OFF",
    "T15": "ON",
    "U15": "NOP",
    "A16": "C9",
    "B16": "B2: Einrichtbetrieb",
    "N16": "TF2",
    "P16": "2",
    "R16": "NOP",
    "S16": "OFF",
    "T16": "ON",
    "U16": "NOP",
    "A17": "€€€€"
  },
  "en": {
    "A4": "€€€€",
    "A5": "_No",
    "B5": "_Operating mode",
    "N5": "_SF-No",
    "P5": "_Prio",
    "R5": "O1",
    "S5": "O3",
    "T5": "O4",
    "U5": "O2",
    "R6": "QS_M1 [A24.0]",
    "S6": "QS_M2_STO [A32.0]",
    "T6": "QS_M2_SLS [A32.4]",
    "U6": "QS_M3 [A24.2]",
    "A7": "C0",
    "R7": "ON",
    "S7": "ON",
    "T7": "ON",
    "U7": "ON",
    "A8": "C1",
    "B8": "B0: All",
    "N8": "SF1",
    "P8": "1",
    "R8": "OFF\n(*IM1*) S_ESTOP_S1_OK",
    "S8": "OFF\n(*IM1*) S_ESTOP_S1_OK",
    "T8": "NOP",
    "U8": "OFF\n(*IM1*) S_ESTOP_S1_OK",
    "A9": "C2",
    "B9": "B1: Automatic",
    "N9": "SF2",
    "P9": "2",
    "R9": "OFF\n(*IM2*) S_DOOR_SG1_OK",
    "S9": "NOP",
    "T9": "NOP",
    "U9": "NOP",
    "A10": "C3",
    "B10": "B1: Automatic",
    "N10": "SF3",
    "P10": "2",
    "R10": "NOP",
    "S10": "OFF\n(*IM3*) S_DOOR_SG2_OK\nAND\n(*IM5*) S_EN_SLS_OK",
    "T10": "NOP",
    "U10": "NOP",
    "A11": "C4",
    "B11": "B1: Automatic",
    "N11": "SF4",
    "P11": "2",
    "R11": "OFF\n(*IM3*) S_DOOR_SG2_OK\nOR\n(*IM4*) S_DOOR_SG3_OK",
    "S11": "NOP",
    "T11": "NOP",
    "U11": "NOP",
    "A12": "C5",
    "B12": "B1: Automatic",
    "N12": "SF5",
    "P12": "2",
    "R12": "NOP",
    "S12": "NOP",
    "T12": "NOP",
    "U12": "OFF\n(*IM6*) IS_SL_SG2",
    "A13": "C6",
    "B13": "B2: Setup mode",
    "N13": "SF6",
    "P13": "2",
    "R13": "NOP",
    "S13": "OFF\nnot (*IM5*) S_EN_SLS_OK",
    "T13": "OFF\n(*IM5*) S_EN_SLS_OK",
    "U13": "NOP",
    "A14": "C7",
    "B14": "B2: Setup mode",
    "N14": "SF7",
    "P14": "2",
    "R14": "NOP",
    "S14": "OFF\nnot (*IM5*) S_EN_SLS_OK",
    "T14": "OFF\n(*IM5*) S_EN_SLS_OK",
    "U14": "NOP",
    "A15": "C8",
    "B15": "B2: Setup mode",
    "N15": "TF1",
    "P15": "2",
    "R15": "NOP",
    "S15": "OFF",
    "T15": "ON",
    "U15": "NOP",
    "A16": "C9",
    "B16": "B2: Setup mode",
    "N16": "TF2",
    "P16": "2",
    "R16": "NOP",
    "S16": "OFF",
    "T16": "ON",
    "U16": "NOP",
    "A17": "€€€€"
  }
}
""");
        foreach (JsonProperty property in document.RootElement.GetProperty(language).EnumerateObject())
        {
            int col = 0, i = 0;
            // Letters are read as base-26 digits with A as 1. Example: R is 18 and AB is 28. Any
            // uppercase address works this way.
            while (char.IsLetter(property.Name[i]))
                col = col * 26 + (property.Name[i++] - 'A' + 1);
            // Example: R10 gives row index 9 and column index 17.
            yield return (int.Parse(property.Name[i..]) - 1, col - 1, property.Value.GetString()!);
        }
    }

    /// <summary>
    /// Builds a table with the same sheet name and fills only the listed cells; every other cell
    /// stays DBNull.
    /// </summary>
    private static DataTable ReadFrozenExample(string language)
    {
        DataTable table = new("B4 Matrix C+E");
        // 21 columns and 17 rows reach column U and row 17, the largest address listed.
        for (int c = 0; c < 21; c++) table.Columns.Add("C" + c, typeof(string));
        for (int r = 0; r < 17; r++) table.Rows.Add(table.NewRow());
        foreach (var (r, c, value) in Cells(language)) table.Rows[r][c] = value;
        return table;
    }

}
