/*
 * Builds a logic-circuit simulator over parsed boolean expressions and finds input assignments
 * that drive outputs HIGH. SimulatorSession parses each expression into a SimulatorCircuit, seeds
 * every named input to true, and evaluates trees recursively against its value map, which Toggle
 * and Apply change. FindHighStart encodes the chosen circuits into clauses through SimulatorSat,
 * searches them with branching that prefers the current values, and checks any model by
 * re-evaluating the circuits. One step counter and one stopwatch bound the whole search, including
 * per-output retries after a joint failure.
 */
using Code_Visualisierer.Helpers;
using LogicParser.Models;
using LogicParser.Models.Interfaces;
using LogicParser.ParserTeil;

namespace Code_Visualisierer.Simulation;

/// <summary>
/// SharedConflict is set only on the per-output retry path, where it equals SharedInputs.
/// FallbackOutput names the first output that could go HIGH alone when inputs are shared.
/// ImpossibleOutputs lists outputs found unsatisfiable.
/// </summary>
public sealed record SimulatorStart(SimulatorSearchOutcome Outcome, IReadOnlyDictionary<SimulatorInput, bool> Values, bool SharedConflict, IReadOnlyList<int> ImpossibleOutputs, int? FallbackOutput);

public sealed class SimulatorSession
{
    /// <summary>
    /// Holds one entry per input key, all created in the constructor; later methods only change
    /// values and never add or remove keys.
    /// </summary>
    private readonly Dictionary<SimulatorInput, bool> _values;

    public SimulatorSession(IEnumerable<string> expressions, bool sharedInputs = true)
    {
        SharedInputs = sharedInputs;
        Expressions = expressions.ToArray();
        // Each expression's position in the list becomes the circuit index used in its input keys.
        Circuits = Expressions.Select((expression, index) => { var (outputName, root) = new Parser().Parse(expression); return new SimulatorCircuit(index, outputName, root); }).ToArray();
        _values = new();
        // Collects every non-constant operand, starting at true; TryAdd keeps the first entry for
        // a repeated key, so with shared inputs a name used in several circuits becomes one input.
        foreach (var circuit in Circuits)
            foreach (var node in Nodes(circuit.Root).OfType<IOperandNode>())
                if (node is not BooleanConstantNode)
                    _values.TryAdd(Key(circuit.Index, node.VariableName), true);
    }
    public IReadOnlyList<SimulatorCircuit> Circuits { get; }
    public bool SharedInputs { get; }
    public IReadOnlyList<string> Expressions { get; }
    public IReadOnlyDictionary<SimulatorInput, bool> Values => _values;
    public IReadOnlyDictionary<SimulatorInput, bool>? PreviousValues { get; private set; }
    /// <summary>
    /// With shared inputs Key(2, "A") and Key(0, "A") are both scope -1 and so the same input;
    /// otherwise Key(2, "A") has scope 2.
    /// </summary>
    public SimulatorInput Key(int circuit, string name) => new(SharedInputs ? -1 : circuit, name);
    /// <summary>
    /// Yields the tree in pre-order: root first, then each child's subtree.
    /// </summary>
    public static IEnumerable<LogicNodeBase> Nodes(LogicNodeBase root) => new[] { root }.Concat(root.Children.SelectMany(Nodes));
    public void Toggle(int circuit, string name)
    {
        var key = Key(circuit, name);
        if (!_values.ContainsKey(key)) throw new ArgumentException("Unknown simulator input.");
        // Snapshots the map before the flip, so after each toggle PreviousValues holds the state
        // just before it.
        PreviousValues = new Dictionary<SimulatorInput, bool>(_values);
        _values[key] = !_values[key];
    }
    public void Apply(SimulatorStart start)
    {
        // All keys are checked before any value is written, so a missing key leaves the map
        // unchanged; extra keys in the start are ignored.
        foreach (var key in _values.Keys.ToArray()) if (!start.Values.ContainsKey(key)) throw new ArgumentException("Incomplete simulator assignment.");
        foreach (var key in _values.Keys.ToArray()) _values[key] = start.Values[key];
        PreviousValues = null;
    }
    public bool Evaluate(LogicNodeBase node, int circuit = 0, IReadOnlyDictionary<SimulatorInput, bool>? values = null) => EvaluateCached(node, circuit, values ?? _values, new());
    /// <summary>
    /// Only operator results are cached, keyed by node reference, so a subtree reached through
    /// several parents is computed once per call. An operand absent from values makes the
    /// dictionary lookup throw, and NOT needs exactly one child.
    /// </summary>
    internal bool EvaluateCached(LogicNodeBase node, int circuit, IReadOnlyDictionary<SimulatorInput, bool> values, Dictionary<LogicNodeBase, bool> cache) { if (cache.TryGetValue(node, out var hit)) return hit; if (node is BooleanConstantNode constant) return constant.Value; if (node is IOperandNode operand) return values[Key(circuit, operand.VariableName)]; var children = node.Children.Select(child => EvaluateCached(child, circuit, values, cache)).ToArray(); bool result = ((IOperatorNode)node).OperationName switch { "AND" => children.All(value => value), "OR" => children.Any(value => value), "NAND" => !children.All(value => value), "NOR" => !children.Any(value => value), "NOT" => !children.Single(), _ => throw new ArgumentException("Unsupported simulator operator.") }; cache.Add(node, result); return result; }
    public SimulatorStart FindHighStart(int? target = null, CancellationToken cancellation = default, int maxSteps = 250000, int maxMilliseconds = 1500)
    {
        // The current values are the baseline: the solver tries them first when branching, and
        // inputs it leaves free keep them in the result.
        var baseline = new Dictionary<SimulatorInput, bool>(_values);
        var circuits = target is null ? Circuits.ToArray() : Circuits.Where(c => c.Index == target.Value).ToArray();
        // An unmatched target throws only when circuits exist; with none, the empty clause set
        // solves at once to the baseline.
        if (circuits.Length == 0 && Circuits.Count > 0) throw new ArgumentException("Unknown target output.");
        // The stopwatch and step counter are shared by every Run call, so the budget covers the
        // joint attempt and all retries together.
        var watch = System.Diagnostics.Stopwatch.StartNew(); int steps = 0;
        (SimulatorSearchOutcome status, Dictionary<SimulatorInput, bool>? values) Run(IEnumerable<SimulatorCircuit> circuits) { try { var result = new SimulatorSat(this, circuits.ToArray(), baseline, cancellation, watch, maxMilliseconds).Solve(cancellation, watch, maxMilliseconds, maxSteps, ref steps); if (result.status == SimulatorSearchOutcome.Satisfiable && circuits.ToArray().Any(circuit => !Evaluate(circuit.Root, circuit.Index, result.values))) throw new InvalidOperationException("Invalid HIGH-start assignment."); return result; } catch (SimulatorBudgetException) { return (SimulatorSearchOutcome.SearchLimit, new(baseline)); } }
        // Run turns an encoding budget overrun into SearchLimit with the baseline, and
        // re-evaluates a satisfiable model on every requested circuit before accepting it.
        var first = Run(circuits);
        // The joint result is final when it is satisfiable, hit the limit, or a single target was
        // asked for; an unsatisfiable final result marks every requested output impossible.
        if (first.status != SimulatorSearchOutcome.Unsatisfiable || target is not null) return new(first.status, first.values!, false, first.status == SimulatorSearchOutcome.Unsatisfiable ? circuits.Select(c => c.Index).ToArray() : Array.Empty<int>(), null);
        var solution = new Dictionary<SimulatorInput, bool>(baseline); var impossible = new List<int>(); int? shared = null; bool limit = false;
        // Each output is then solved alone in index order. Example: with shared inputs and outputs
        // 0 and 1 each satisfiable but not together, output 0's model is returned with
        // FallbackOutput 0; with separate inputs, each satisfiable output contributes only values
        // in its own scope.
        foreach (var circuit in circuits)
        {
            var result = Run(new[] { circuit });
            // Hitting the limit ends the retries; impossible outputs found so far are still
            // returned.
            if (result.status == SimulatorSearchOutcome.SearchLimit) { limit = true; break; }
            if (result.status == SimulatorSearchOutcome.Unsatisfiable) { impossible.Add(circuit.Index); continue; }
            if (SharedInputs) { solution = result.values!; shared = circuit.Index; break; }
            foreach (var pair in result.values!.Where(pair => pair.Key.Scope == circuit.Index)) solution[pair.Key] = pair.Value;
        }
        // The outcome stays Unsatisfiable even when a fallback assignment exists, because the
        // joint request failed.
        return new(limit ? SimulatorSearchOutcome.SearchLimit : SimulatorSearchOutcome.Unsatisfiable, solution, SharedInputs, impossible, shared);
    }
}

/// <summary>
/// Translates circuit trees into clauses over numbered variables, one per gate output, constant and
/// distinct input key, then searches for an assignment satisfying them all. A literal is a variable
/// number, negative when negated, and each target root adds a unit clause forcing it true.
/// </summary>
internal sealed class SimulatorSat
{
    private readonly List<int[]> _clauses = new();
    /// <summary>
    /// With shared scope a name used in several circuits maps to one variable.
    /// </summary>
    private readonly Dictionary<SimulatorInput, int> _inputs = new();
    private readonly IReadOnlyDictionary<SimulatorInput, bool> _baseline;
    /// <summary>
    /// Highest variable number issued; numbering starts at 1, so index 0 of assignment arrays is
    /// unused.
    /// </summary>
    private int _variables;
    public SimulatorSat(SimulatorSession session, IEnumerable<SimulatorCircuit> targets, IReadOnlyDictionary<SimulatorInput, bool> baseline, CancellationToken token, System.Diagnostics.Stopwatch watch, int milliseconds) { _baseline = baseline; foreach (var circuit in targets) _clauses.Add(new[] { Encode(circuit.Root, circuit.Index) });
        int Encode(LogicNodeBase node, int circuit)
        {
            token.ThrowIfCancellationRequested();
            // Encoding aborts once more than 20000 variables exist or the time budget is spent.
            if (_variables > 20000 || watch.ElapsedMilliseconds >= milliseconds) throw new SimulatorBudgetException();
            // A constant gets a fresh variable pinned by a unit clause.
            if (node is BooleanConstantNode constant) { int lit = ++_variables; _clauses.Add(new[] { constant.Value ? lit : -lit }); return lit; }
            if (node is IOperandNode operand) { var key = session.Key(circuit, operand.VariableName); if (!_inputs.TryGetValue(key, out int lit)) _inputs.Add(key, lit = ++_variables); return lit; }
            string name = ((IOperatorNode)node).OperationName; var children = node.Children.Select(child => Encode(child, circuit)).ToArray();
            // NOT adds no variable and returns the child literal negated.
            if (name == "NOT") return -children.Single();
            bool and = name is "AND" or "NAND"; if (!(and || name is "OR" or "NOR")) throw new ArgumentException("Unsupported simulator gate.");
            int output = ++_variables;
            // For AND(a, b) with a = 1, b = 2 and output 3, clauses [-3, 1], [-3, 2] and [3, -1,
            // -2] make 3 true exactly when both are. OR uses the mirrored clauses; NAND and NOR
            // return the output literal negated.
            foreach (int child in children) _clauses.Add(and ? new[] { -output, child } : new[] { output, -child });
            _clauses.Add(new[] { and ? output : -output }.Concat(children.Select(child => and ? -child : child)).ToArray());
            return name is "NAND" or "NOR" ? -output : output;
        }
    }
    public (SimulatorSearchOutcome status, Dictionary<SimulatorInput, bool>? values) Solve(CancellationToken token, System.Diagnostics.Stopwatch watch, int milliseconds, int maxSteps, ref int steps)
    {
        // Starts from the baseline and overwrites only inputs the search assigned, so
        // unconstrained inputs keep their current values.
        Dictionary<SimulatorInput, bool> Model(sbyte[] values) { var result = new Dictionary<SimulatorInput, bool>(_baseline); foreach (var input in _inputs) if (values[input.Value] != 0) result[input.Key] = values[input.Value] > 0; return result; }
        if (_variables > 20000) return (SimulatorSearchOutcome.SearchLimit, new(_baseline));
        // Each stack entry is a full assignment with 0 unassigned, 1 true and -1 false; branching
        // clones arrays instead of undoing assignments.
        var stack = new Stack<sbyte[]>(); stack.Push(new sbyte[_variables + 1]);
        while (stack.Count > 0)
        {
            // Steps count popped states and clause visits alike, accumulated across all Solve
            // calls of one FindHighStart.
            token.ThrowIfCancellationRequested(); if (++steps > maxSteps || watch.ElapsedMilliseconds >= milliseconds) return (SimulatorSearchOutcome.SearchLimit, new(_baseline));
            var assignment = stack.Pop(); bool conflict = false; bool changed;
            // Unit propagation repeats full passes until one assigns nothing or a clause has every
            // literal false.
            do
            {
                changed = false;
                foreach (var clause in _clauses)
                {
                    token.ThrowIfCancellationRequested(); if (++steps > maxSteps || watch.ElapsedMilliseconds >= milliseconds) return (SimulatorSearchOutcome.SearchLimit, new(_baseline));
                    int unassigned = 0, last = 0; bool satisfied = false;
                    foreach (int literal in clause) { var value = assignment[Math.Abs(literal)]; if (value == 0) { unassigned++; last = literal; } else if ((value > 0) == literal > 0) { satisfied = true; break; } }
                    if (satisfied) continue; if (unassigned == 0) { conflict = true; break; }
                    // A clause with no true literal and one unassigned literal forces it; with
                    // variable 1 false, [-3, 1] sets 3 false.
                    if (unassigned == 1) { assignment[Math.Abs(last)] = (sbyte)(last > 0 ? 1 : -1); changed = true; }
                }
            } while (changed && !conflict);
            if (!conflict)
            {
                // The last propagation pass assigned nothing, so each unsatisfied clause has at
                // least two unassigned literals and First always succeeds.
                int branch = 0;
                foreach (var clause in _clauses)
                    if (!clause.Any(literal => assignment[Math.Abs(literal)] != 0 && (assignment[Math.Abs(literal)] > 0) == literal > 0)) { branch = clause.First(literal => assignment[Math.Abs(literal)] == 0); break; }
                // No unsatisfied clause remains, so this is a model even if some variables are
                // still unassigned.
                if (branch == 0) return (SimulatorSearchOutcome.Satisfiable, Model(assignment));
                int atom = Math.Abs(branch);
                // Input variables try their baseline value first; other variables try true first.
                bool preferred = true; foreach (var input in _inputs) if (input.Value == atom) { preferred = _baseline[input.Key]; break; }
                // The alternative is pushed first so the preferred copy is popped next, giving
                // depth-first search.
                var alternative = (sbyte[])assignment.Clone(); alternative[atom] = (sbyte)(preferred ? -1 : 1); stack.Push(alternative);
                assignment[atom] = (sbyte)(preferred ? 1 : -1); stack.Push(assignment);
            }
        }
        // Every branch ended in conflict, so no assignment satisfies the targets.
        return (SimulatorSearchOutcome.Unsatisfiable, new(_baseline));
    }
}
/// <summary>
/// Thrown on a variable or time overrun during encoding; Run in FindHighStart turns it into
/// SearchLimit.
/// </summary>
internal sealed class SimulatorBudgetException : Exception { }
