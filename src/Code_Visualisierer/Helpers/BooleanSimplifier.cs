/*
 * Simplifies a Boolean logic tree in three stages: it copies the tree into a private expression
 * form, rewrites that form with algebraic rules until it stops changing, and emits a new node
 * tree. Copy turns NAND and NOR into NOT over AND or OR and numbers each source operator. Reduce
 * rewrites the tree bottom-up. Through Replace and Remove, it moves the ids, original nodes and
 * rule names of discarded parts onto the expression that survives. Emit then builds new nodes with
 * new ids and records, for each emitted node, which original operators and nodes it stands for and
 * which rules produced it.
 */
using LogicParser.Models;
using LogicParser.Models.Interfaces;
using LogicParser.Nodes;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Code_Visualisierer.Helpers
{
    /// <summary>Metadata for a new node created by BooleanSimplifier.</summary>
    public sealed class SimplificationInfo
    {
        /// <summary>
        /// Ids are the pre-order numbers that Copy gave the original operators.
        /// </summary>
        public IReadOnlyCollection<int> SourceOperatorIds { get; }
        public IReadOnlyCollection<string> Rules { get; }
        /// <summary>
        /// This is 1 when the emitted node is an operator and 0 when it is an operand or constant.
        /// </summary>
        public int ResultOperatorCount { get; }
        /// <summary>All original nodes represented by the synthesized subtree.</summary>
        public IReadOnlyCollection<LogicNodeBase> SourceNodes { get; }
        /// <summary>
        /// Duplicates are dropped, and ids and rule names are sorted (rule names by ordinal order),
        /// so equal metadata reads the same however it was gathered.
        /// </summary>
        internal SimplificationInfo(IEnumerable<int> sources, IEnumerable<string> rules, int resultCount,
            IEnumerable<LogicNodeBase> sourceNodes)
        {
            SourceOperatorIds = [.. sources.Distinct().OrderBy(id => id)];
            Rules = [.. rules.Distinct(StringComparer.Ordinal).OrderBy(rule => rule, StringComparer.Ordinal)];
            ResultOperatorCount = resultCount;
            SourceNodes = [.. sourceNodes.Distinct()];
        }
    }

    /// <summary>
    /// Pairs the rebuilt root with one annotation per emitted node, keyed by that node.
    /// </summary>
    public sealed class SimplificationResult
    {
        public LogicNodeBase Root { get; }
        public IReadOnlyDictionary<LogicNodeBase, SimplificationInfo> Annotations { get; }
        internal SimplificationResult(LogicNodeBase root, Dictionary<LogicNodeBase, SimplificationInfo> annotations)
        { Root = root; Annotations = new System.Collections.ObjectModel.ReadOnlyDictionary<LogicNodeBase, SimplificationInfo>(annotations); }
    }

    public static class BooleanSimplifier
    {
        private enum Kind { Atom, Constant, And, Or, Not }
        /// <summary>
        /// Mutable working expression whose Kind decides whether Name, Value or Children matter,
        /// while Sources, SourceNodes and Rules carry provenance that follows each rewrite.
        /// </summary>
        private sealed class Expr
        {
            public Kind Kind;
            public string Name;
            public bool Value;
            public List<Expr> Children = [];
            public HashSet<int> Sources = [];
            public HashSet<LogicNodeBase> SourceNodes = [];
            public HashSet<string> Rules = new(StringComparer.Ordinal);
            /// <summary>
            /// Counts the nodes in the subtree, which Simplify uses to demand progress: NOT(AND(NOT
            /// a, NOT b)) weighs 6, and its DeMorgan result OR(a, b) weighs 3.
            /// </summary>
            public int Weight => 1 + Children.Sum(child => child.Weight);
            /// <summary>
            /// Builds a canonical string in which And/Or child keys are sorted and length-prefixed,
            /// so AND(b, a) and AND(a, b) share a key and names cannot run together; atom x becomes
            /// "V1:x".
            /// </summary>
            public string Key => Kind switch
            {
                Kind.Atom => "V" + Name.Length + ":" + Name,
                Kind.Constant => Value ? "1" : "0",
                Kind.Not => "!" + Children[0].Key,
                _ => Kind + "(" + string.Concat(Children.Select(child => child.Key).OrderBy(key => key, StringComparer.Ordinal)
                    .Select(key => key.Length + ":" + key)) + ")"
            };
        }
        public static SimplificationResult Simplify(LogicNodeBase original)
        {
            ArgumentNullException.ThrowIfNull(original);
            int copyId = 0;
            Expr expr = Copy(original, ref copyId);
            // Each pass reduces the whole tree once, and the loop ends when a pass leaves the key
            // unchanged. A change that fails to lower the weight throws, so the loop cannot run
            // forever.
            while (true)
            {
                string before = expr.Key;
                int weight = expr.Weight;
                expr = Reduce(expr);
                if (expr.Key == before) break;
                if (expr.Weight >= weight)
                    throw new InvalidOperationException("A simplification must strictly reduce the expression.");
            }
            // Emitted ids restart at 1 and are assigned in pre-order, apart from the ids kept in
            // Sources.
            int id = 0;
            Dictionary<LogicNodeBase, SimplificationInfo> annotations = [];
            return new SimplificationResult(Emit(expr, ref id, annotations), annotations);
        }
        /// <summary>
        /// Constants are tested before IOperandNode because BooleanConstantNode is also an operand.
        /// Only operators get an id, and it is taken before their inputs, so ids follow pre-order.
        /// </summary>
        private static Expr Copy(LogicNodeBase node, ref int id)
        {
            if (node is BooleanConstantNode constant)
            {
                var constantExpr = Constant(constant.Value);
                constantExpr.SourceNodes.Add(node);
                return constantExpr;
            }
            if (node is IOperandNode operand)
                return new Expr { Kind = Kind.Atom, Name = operand.VariableName, SourceNodes = [node] };
            if (node is not IOperatorNode op) throw new ArgumentException("Unsupported Boolean node.");
            // NAND and NOR map to And and Or and are wrapped in a Not below; any other name
            // throws.
            var kind = op.OperationName switch { "AND" or "NAND" => Kind.And, "OR" or "NOR" => Kind.Or, "NOT" => Kind.Not,
                _ => throw new ArgumentException("Unsupported Boolean operator.") };
            // Every operator needs at least one input, and NOT needs exactly one.
            if (node.Children.Count == 0 || (kind == Kind.Not && node.Children.Count != 1))
                throw new ArgumentException("Invalid Boolean input count.");
            var result = new Expr { Kind = kind };
            result.Sources.Add(++id); result.SourceNodes.Add(node);
            foreach (var child in node.Children) result.Children.Add(Copy(child, ref id));
            bool inverted = op.OperationName is "NAND" or "NOR";
            // The wrapping Not carries no id or source node, so the original NAND or NOR stays
            // attributed to the inner And or Or.
            return inverted ? new Expr { Kind = Kind.Not, Children = [result] } : result;
        }
        private static Expr Constant(bool value) => new() { Kind = Kind.Constant, Value = value };
        /// <summary>
        /// These collect across the whole subtree and may yield the same value more than once.
        /// </summary>
        private static IEnumerable<int> AllSources(Expr node) => node.Sources.Concat(node.Children.SelectMany(AllSources));
        private static IEnumerable<string> AllRules(Expr node) => node.Rules.Concat(node.Children.SelectMany(AllRules));
        private static IEnumerable<LogicNodeBase> AllSourceNodes(Expr node) => node.SourceNodes.Concat(node.Children.SelectMany(AllSourceNodes));
        /// <summary>
        /// Mutates and returns after, which takes over the ids and nodes of everything in before
        /// that its own inputs do not still hold, plus all rules and the new one. For NOT(NOT a)
        /// replaced by a, the Not ids land on a.
        /// </summary>
        private static Expr Replace(Expr before, Expr after, string rule)
        {
            HashSet<int> retained = after.Children.SelectMany(AllSources).ToHashSet();
            after.Sources.UnionWith(AllSources(before).Where(id => !retained.Contains(id)));
            HashSet<LogicNodeBase> retainedNodes = after.Children.SelectMany(AllSourceNodes).ToHashSet();
            after.SourceNodes.UnionWith(AllSourceNodes(before).Where(node => !retainedNodes.Contains(node)));
            after.Rules.UnionWith(AllRules(before));
            after.Rules.Add(rule); return after;
        }
        /// <summary>
        /// True for a pair x and NOT x, compared by key.
        /// </summary>
        private static bool Complements(Expr a, Expr b) => a.Kind == Kind.Not && a.Children[0].Key == b.Key ||
            b.Kind == Kind.Not && b.Children[0].Key == a.Key;

        /// <summary>
        /// Inputs are reduced before the node itself; rewrites that become possible only afterwards
        /// are left to the next pass of Simplify.
        /// </summary>
        private static Expr Reduce(Expr node)
        {
            node.Children = [.. node.Children.Select(Reduce)];
            if (node.Kind == Kind.Not)
            {
                var child = node.Children[0];
                if (child.Kind == Kind.Constant) return Replace(node, Constant(!child.Value), "Constants");
                if (child.Kind == Kind.Not) return Replace(node, child.Children[0], "DoubleNegation");
                // DeMorgan fires only when every input is negated, so dropping all those Nots
                // always shrinks the tree.
                if (child.Kind is Kind.And or Kind.Or && child.Children.All(input => input.Kind == Kind.Not))
                {
                    var replacement = new Expr
                    {
                        Kind = child.Kind == Kind.And ? Kind.Or : Kind.And, // DeMorgan's theorem
                        Children = [.. child.Children.Select(input => input.Children[0])]
                    };
                    return Replace(node, replacement, "DeMorgan");
                }
                return node;
            }
            if (node.Kind is not (Kind.And or Kind.Or)) return node;
            bool and = node.Kind == Kind.And;
            // Associativity is represented by flattening directly into the parent's existing node.
            var flattened = new List<Expr>();
            // A same-kind child is merged into this node, and its own provenance and rules move
            // here.
            foreach (var child in node.Children)
                if (child.Kind == node.Kind) { flattened.AddRange(child.Children); node.Sources.UnionWith(child.Sources); node.SourceNodes.UnionWith(child.SourceNodes); node.Rules.UnionWith(child.Rules); node.Rules.Add("Associativity"); }
                else flattened.Add(child);
            node.Children = flattened;
            // A dominating constant collapses the node: AND(x, FALSE) becomes FALSE, and OR(x,
            // TRUE) becomes TRUE.
            if (flattened.Any(child => child.Kind == Kind.Constant && child.Value != and))
                return Replace(node, Constant(!and), "Constants");
            // Neutral constants (TRUE in AND, FALSE in OR) are removed, but their provenance stays
            // on the node; the loop runs over a copy because it removes items.
            foreach (var constant in node.Children.Where(child => child.Kind == Kind.Constant).ToArray())
            { node.Sources.UnionWith(AllSources(constant)); node.Rules.UnionWith(AllRules(constant)); node.SourceNodes.UnionWith(AllSourceNodes(constant)); node.Rules.Add("Constants"); node.Children.Remove(constant); }
            var keys = new HashSet<string>(StringComparer.Ordinal);
            // Duplicates by key are removed and the first is kept: OR(a, a, b) becomes OR(a, b).
            foreach (var child in node.Children.ToArray()) if (!keys.Add(child.Key)) Remove(node, child, "Idempotence");
            // A complementary pair collapses the node: AND(a, NOT a) becomes FALSE.
            for (int i = 0; i < node.Children.Count; i++)
                for (int j = i + 1; j < node.Children.Count; j++)
                    if (Complements(node.Children[i], node.Children[j])) return Replace(node, Constant(!and), "Complement");
            Kind opposite = and ? Kind.Or : Kind.And;
            // Absorption removes child j when the factors of child i are a subset of j's factors.
            // For AND(a, OR(a, b)), {a} is a subset of {a, b}, so OR(a, b) is removed.
            for (int i = 0; i < node.Children.Count; i++)
                for (int j = node.Children.Count - 1; j >= 0; j--)
                {
                    if (i == j) continue;
                    var absorber = Factors(node.Children[i], opposite).Select(term => term.Key).ToHashSet(StringComparer.Ordinal);
                    var covered = Factors(node.Children[j], opposite).Select(term => term.Key).ToHashSet(StringComparer.Ordinal);
                    if (!absorber.IsSubsetOf(covered)) continue;
                    Remove(node, node.Children[j], "Absorption");
                    // j runs downward so a removal does not shift children not yet visited, and
                    // decrementing i keeps i on the same absorber when an earlier child goes.
                    if (j < i) i--;
                }
            // Two children that differ only in one complementary factor merge into their common
            // factors: OR(AND(a, b), AND(a, NOT b)) becomes a. Scanning restarts after each merge
            // because the indices shift.
            for (bool changed = true; changed;)
            {
                changed = false;
                for (int i = 0; i < node.Children.Count && !changed; i++)
                    for (int j = i + 1; j < node.Children.Count && !changed; j++)
                    {
                        var a = Factors(node.Children[i], opposite); var b = Factors(node.Children[j], opposite);
                        var common = a.Where(term => b.Any(other => term.Key == other.Key)).ToList();
                        var extraA = a.Where(term => !common.Any(other => term.Key == other.Key)).ToList();
                        var extraB = b.Where(term => !common.Any(other => term.Key == other.Key)).ToList();
                        if (common.Count == 0 || extraA.Count != 1 || extraB.Count != 1 || !Complements(extraA[0], extraB[0])) continue;
                        var shared = common.Count == 1 ? common[0] : new Expr { Kind = opposite, Children = common };
                        // The pair is wrapped in a temporary node so that Replace credits both
                        // children's ids and rules to the shared result.
                        var replaced = Replace(new Expr { Kind = node.Kind, Children = [node.Children[i], node.Children[j]] }, shared, "Combination");
                        node.Children[i] = replaced; node.Children.RemoveAt(j); changed = true;
                    }
            }
            // An empty node becomes its neutral constant (AND() is TRUE, OR() is FALSE). A single
            // child replaces the node and is labelled with the first rule the node's set yields,
            // or Idempotence.
            return node.Children.Count == 0 ? Replace(node, Constant(and), "Constants") :
                node.Children.Count == 1 ? Replace(node, node.Children[0], node.Rules.FirstOrDefault() ?? "Idempotence") : node;
        }
        /// <summary>
        /// For a node of the given kind this returns that node's own Children list; callers only
        /// read it.
        /// </summary>
        private static List<Expr> Factors(Expr node, Kind kind) => node.Kind == kind ? node.Children : [node];
        /// <summary>
        /// Removes the child and moves its subtree's ids, nodes and rules onto the parent together
        /// with the rule name.
        /// </summary>
        private static void Remove(Expr parent, Expr child, string rule)
        {
            parent.Sources.UnionWith(AllSources(child)); parent.Rules.UnionWith(AllRules(child));
            parent.SourceNodes.UnionWith(AllSourceNodes(child));
            parent.Rules.Add(rule); parent.Children.Remove(child);
        }
        /// <summary>
        /// Emits nodes in pre-order with fresh ids, and annotates each node with the provenance of
        /// the expression it came from.
        /// </summary>
        private static LogicNodeBase Emit(Expr expression, ref int id, Dictionary<LogicNodeBase, SimplificationInfo> annotations)
        {
            LogicNodeBase result;
            var sourceExpression = expression;
            var sources = new HashSet<int>(expression.Sources);
            var rules = new HashSet<string>(expression.Rules, StringComparer.Ordinal);
            var sourceNodes = new HashSet<LogicNodeBase>(expression.SourceNodes);
            if (expression.Kind == Kind.Atom) result = new OperandNode(++id, expression.Name);
            else if (expression.Kind == Kind.Constant) result = new BooleanConstantNode(++id, expression.Value);
            else if (expression.Kind == Kind.Not && expression.Children[0].Kind is Kind.And or Kind.Or)
            {
                // A NOT over AND or OR is emitted as one And or Or node on which Negate is called;
                // its inputs come from the inner expression, and the metadata of both expressions
                // is merged.
                sourceExpression = expression.Children[0];
                result = sourceExpression.Kind == Kind.And ? new AndNode(++id) : new OrNode(++id);
                result.Negate();
                sources.UnionWith(sourceExpression.Sources);
                rules.UnionWith(sourceExpression.Rules);
                sourceNodes.UnionWith(sourceExpression.SourceNodes);
            }
            else
            {
                result = expression.Kind switch { Kind.And => new AndNode(++id), Kind.Or => new OrNode(++id),
                    Kind.Not => new NotNode(++id), _ => throw new InvalidOperationException("Invalid simplified node.") };
            }
            // Operand nodes, including constants, get no inputs.
            if (result is not IOperandNode)
                foreach (var child in sourceExpression.Children) result.AddChild(Emit(child, ref id, annotations));
            // Every emitted node gets exactly one annotation.
            annotations.Add(result, new SimplificationInfo(sources, rules, result is IOperandNode ? 0 : 1, sourceNodes));
            return result;
        }
    }
}
