/*
 * Checks that SimulatorSession finds, applies and reports input assignments that drive logic
 * outputs high. Each test builds a session from assignment strings and usually calls
 * FindHighStart, then Apply, then inspects Values or Evaluate. Outcomes are cross-checked against
 * BooleanSimplifierTests.Evaluate, a separate evaluator keyed by variable name. Sessions are built
 * with shared inputs, where same-named inputs across circuits are one value, or with independent
 * inputs per circuit.
 */
using System;
using System.Linq;
using System.Threading;
using NUnit.Framework;
using Code_Visualisierer.Simulation;
using LogicParser;
using LogicParser.Models;
using LogicParser.Models.Interfaces;

[TestFixture]
public class SimulatorLogicTests
{
    [TestCase("Q := A AND B")]
    [TestCase("Q := NOT A")]
    [TestCase("Q := A NAND B")]
    [TestCase("Q := A NOR B")]
    [TestCase("Q := A AND NOT B")]
    [TestCase("QS_M1 := (IS_SG1_1 NAND NOT (IS_SG1_2 OR IS_SG2_1)) AND ((S_DOOR_SG1_OK) AND (S_DOOR_SG2_OK OR S_DOOR_SG3_OK) AND (B1: Automatik))")]
    public void StartAssignmentMakesTheRequestedOutputHighIncludingNegatedInputs(string expression)
    {
        // Covers plain gates, negated inputs and one long nested expression, so the solver must
        // handle negation under NAND and mixed grouping.
        var model = new SimulatorSession(new[] { expression });
        SimulatorStart result = model.FindHighStart();
        model.Apply(result);
        Assert.That(result.Outcome, Is.EqualTo(SimulatorSearchOutcome.Satisfiable));
        Assert.That(model.Evaluate(model.Circuits[0].Root), Is.True);
        // With a single circuit each input name occurs once, so keying by Key.Name cannot collide
        // when building the dictionary for the second evaluator.
        var values = model.Values.ToDictionary(pair => pair.Key.Name, pair => pair.Value);
        Assert.That(BooleanSimplifierTests.Evaluate(model.Circuits[0].Root, values), Is.True);
    }

    [Test]
    public void SharedContradictoryOutputsAreReportedButIndependentModeCanStartBothHigh()
    {
        // Q1 needs A true and Q2 needs A false, so the two outputs can only both be high if A is
        // held separately per circuit.
        string[] expressions = { "Q1 := A", "Q2 := NOT A" };
        var shared = new SimulatorSession(expressions, true);
        SimulatorStart sharedResult = shared.FindHighStart();
        shared.Apply(sharedResult);
        Assert.That(sharedResult.Outcome, Is.EqualTo(SimulatorSearchOutcome.Unsatisfiable));
        Assert.That(sharedResult.SharedConflict, Is.True);
        // The shared search still applies a usable assignment: circuit 0 ends high and circuit 1
        // ends low, alongside the conflict report.
        Assert.That(shared.Evaluate(shared.Circuits[0].Root), Is.True);
        Assert.That(shared.Evaluate(shared.Circuits[1].Root, 1), Is.False);

        var independent = new SimulatorSession(expressions, false);
        SimulatorStart independentResult = independent.FindHighStart();
        independent.Apply(independentResult);
        Assert.That(independentResult.Outcome, Is.EqualTo(SimulatorSearchOutcome.Satisfiable));
        // In independent mode Key(index, name) addresses a separate A per circuit, so circuit 0
        // gets true and circuit 1 gets false.
        Assert.That(independent.Values[independent.Key(0, "A")], Is.True);
        Assert.That(independent.Values[independent.Key(1, "A")], Is.False);
        Assert.That(independent.Circuits.All(circuit => independent.Evaluate(circuit.Root, circuit.Index)), Is.True);
    }

    [TestCase(true)]
    [TestCase(false)]
    public void SwitchingSameNamedInputsHonoursTheChosenScope(bool shared)
    {
        var model = new SimulatorSession(new[] { "Q1 := A AND B", "Q2 := A OR C" }, shared);
        // A starts true, as PreviousValues shows. When inputs are shared, toggling circuit 0's A
        // also sets circuit 1's A to false; when they are independent, circuit 1's A stays true.
        model.Toggle(0, "A");
        Assert.That(model.Values[model.Key(0, "A")], Is.False);
        Assert.That(model.Values[model.Key(1, "A")], Is.EqualTo(!shared));
        Assert.That(model.PreviousValues[model.Key(0, "A")], Is.True);
    }

    [Test]
    public void ImpossibleOutputDoesNotPreventIndependentSatisfiableOutputsFromStartingHigh()
    {
        // Q1 can never be high, yet the overall Unsatisfiable outcome must not stop Q2 from being
        // driven high with B false.
        var model = new SimulatorSession(new[] { "Q1 := A AND NOT A", "Q2 := NOT B" }, false);
        SimulatorStart result = model.FindHighStart();
        model.Apply(result);
        Assert.That(result.Outcome, Is.EqualTo(SimulatorSearchOutcome.Unsatisfiable));
        Assert.That(result.ImpossibleOutputs, Does.Contain(0));
        Assert.That(model.Evaluate(model.Circuits[0].Root), Is.False);
        Assert.That(model.Evaluate(model.Circuits[1].Root, 1), Is.True);
    }

    [Test]
    public void SelectingOneSharedOutputAsTheGoalHasAValidAssignment()
    {
        var model = new SimulatorSession(new[] { "Q1 := A", "Q2 := NOT A" });
        // Passing goal index 1 asks only for Q2 to be high, so A false is a valid answer even
        // though Q1 then drops.
        SimulatorStart result = model.FindHighStart(1);
        model.Apply(result);
        Assert.That(result.Outcome, Is.EqualTo(SimulatorSearchOutcome.Satisfiable));
        Assert.That(model.Evaluate(model.Circuits[1].Root, 1), Is.True);
    }

    [Test]
    public void SearchLimitsAreNotReportedAsAnUnsatisfiabilityProofAndCancellationIsHonoured()
    {
        var model = new SimulatorSession(new[] { "Q := A AND NOT B" });
        // The expression is satisfiable, so a zero step or time budget must report SearchLimit
        // rather than a false Unsatisfiable proof.
        Assert.That(model.FindHighStart(maxSteps: 0).Outcome, Is.EqualTo(SimulatorSearchOutcome.SearchLimit));
        Assert.That(model.FindHighStart(maxMilliseconds: 0).Outcome, Is.EqualTo(SimulatorSearchOutcome.SearchLimit));
        using var cancel = new CancellationTokenSource();
        cancel.Cancel();
        // A token cancelled before the call must make FindHighStart throw, not return a result.
        Assert.Throws<OperationCanceledException>(() => model.FindHighStart(cancellation: cancel.Token));
    }

    [Test]
    public void NamedTrueFalseAndNumbersRemainOrdinaryInputsAndTheSourceTreeIsUnchanged()
    {
        var model = new SimulatorSession(new[] { "Q := TRUE AND (FALSE OR 0 OR 1)" });
        string before = BooleanSimplifierTests.Format(model.Circuits[0].Root);
        SimulatorStart result = model.FindHighStart();
        model.Apply(result);
        // TRUE, FALSE, 0 and 1 each count as named inputs, which gives four entries in Values, and
        // applying a start must not rewrite the parsed tree.
        Assert.That(model.Values, Has.Count.EqualTo(4));
        Assert.That(BooleanSimplifierTests.Format(model.Circuits[0].Root), Is.EqualTo(before));
    }

    [Test]
    public void BoundedSolverMatchesExhaustiveIndependentTruthTablesOnGeneratedExpressions()
    {
        // A fixed seed makes the 250 generated expressions the same on every run.
        var random = new Random(11112026);
        string[] names = { "A", "B", "C", "D" };
        string[] operations = { "AND", "OR", "NAND", "NOR" };
        string Generate(int depth)
        {
            // A subtree becomes a leaf at depth 0, or with a one-in-four chance earlier; otherwise
            // it is a NOT about one time in five, or else a binary gate.
            if (depth == 0 || random.Next(4) == 0) return names[random.Next(names.Length)];
            return random.Next(5) == 0
                ? "NOT (" + Generate(depth - 1) + ")"
                : "(" + Generate(depth - 1) + " " + operations[random.Next(4)] + " " + Generate(depth - 1) + ")";
        }

        for (int expressionIndex = 0; expressionIndex < 250; expressionIndex++)
        {
            var model = new SimulatorSession(new[] { "Q := " + Generate(4) });
            LogicNodeBase root = model.Circuits[0].Root;
            string[] inputs = Enumerable.OfType<IOperandNode>(SimulatorSession.Nodes(root)).Select(input => input.VariableName).Distinct().ToArray();
            bool expected = false;
            // Brute force over at most four names, giving at most 16 rows. For example, bits 5
            // with inputs [A, B, C] sets A true, B false and C true.
            for (int bits = 0; bits < (1 << inputs.Length); bits++)
            {
                var values = inputs.Select((name, index) => new { name, value = (bits & (1 << index)) != 0 }).ToDictionary(pair => pair.name, pair => pair.value);
                expected |= BooleanSimplifierTests.Evaluate(root, values);
            }
            SimulatorStart result = model.FindHighStart();
            // The solver must match the truth table exactly, claiming Unsatisfiable only when no
            // row is high.
            Assert.That(result.Outcome, Is.EqualTo(expected ? SimulatorSearchOutcome.Satisfiable : SimulatorSearchOutcome.Unsatisfiable));
            if (expected)
            {
                model.Apply(result);
                Assert.That(BooleanSimplifierTests.Evaluate(root, model.Values.ToDictionary(pair => pair.Key.Name, pair => pair.Value)), Is.True);
            }
        }
    }

    [TestCase("AND")]
    [TestCase("NAND")]
    public void HighStartWorksForMoreThan64DistinctInputsWithoutEnumeratingATruthTable(string operation)
    {
        // Eighty inputs give 2^80 rows, far beyond a 64-bit mask. AND is satisfied by all inputs
        // true, and NAND by any one input false.
        string expression = string.Join(" " + operation + " ", Enumerable.Range(0, 80).Select(index => "Input_" + index));
        var model = new SimulatorSession(new[] { "Q := " + expression });
        SimulatorStart result = model.FindHighStart();
        model.Apply(result);
        Assert.That(result.Outcome, Is.EqualTo(SimulatorSearchOutcome.Satisfiable));
        Assert.That(model.Evaluate(model.Circuits[0].Root), Is.True);
    }
}
