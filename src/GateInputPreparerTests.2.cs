/*
 * Tests how PrepareGateInputs turns the direct children of one gate node into two parallel out
 * arrays, one entry per child in child order: a label and a negation flag. A plain operand yields
 * its variable name and false, a NOT wrapped around an operand yields the inner name and true, and
 * a child that is itself a gate yields an empty label and false. Each call looks only at the node
 * it is given, so nested gates are checked with separate calls.
 */
using LogicParser.Nodes;

using NUnit.Framework;

[TestFixture]
public class GateInputPreparerTests
{
    [Test]
    public void PrepareGateInputs_Sets_InputLabels_And_IsNegated_For_SimpleOperands()
    {
        // Arrange
        var parentNode = new AndNode(1);
        var operandA = new OperandNode(2, "A");
        var operandB = new OperandNode(3, "B");
        parentNode.AddChild(operandA);
        parentNode.AddChild(operandB);

        // Act
        GateInputPreparer.PrepareGateInputs(parentNode, out var inputLabels, out var isNegated);

        // Assert
        Assert.AreEqual(new[] { "A", "B" }, inputLabels);
        Assert.AreEqual(new[] { false, false }, isNegated);
    }

    [Test]
    public void PrepareGateInputs_Handles_Negation()
    {
        // Arrange
        var parentNode = new AndNode(1);
        var operandA = new OperandNode(2, "A");
        var operandB = new OperandNode(3, "B");
        // The NOT node sits between the AND and operand A, so A is expected with its flag set
        // rather than as an extra entry.
        var notNode = new NotNode(4);
        notNode.AddChild(operandA);
        parentNode.AddChild(notNode);
        parentNode.AddChild(operandB);

        // Act
        GateInputPreparer.PrepareGateInputs(parentNode, out var inputLabels, out var isNegated);

        // Assert
        Assert.AreEqual(new[] { "A", "B" }, inputLabels);
        Assert.AreEqual(new[] { true, false }, isNegated);
    }

    [Test]
    public void PrepareGateInputs_Handles_ComplexExpressions()
    {
        // Arrange
        var rootNode = new OrNode(1);
        var childAndNodeA = new AndNode(2);
        var operandA = new OperandNode(3, "A");
        var operandB = new OperandNode(4, "B");
        childAndNodeA.AddChild(operandA);
        childAndNodeA.AddChild(operandB);

        var childAndNodeB = new AndNode(5);
        var operandC = new OperandNode(6, "C");
        var operandD = new OperandNode(7, "D");
        childAndNodeB.AddChild(operandC);
        childAndNodeB.AddChild(operandD);

        rootNode.AddChild(childAndNodeA);
        rootNode.AddChild(childAndNodeB);

        // Act
        GateInputPreparer.PrepareGateInputs(rootNode, out var rootLabels, out var rootNegations);
        // The child gates are passed on their own because the root call does not descend into
        // them.
        GateInputPreparer.PrepareGateInputs(childAndNodeA, out var childALabels, out var childANegations);
        GateInputPreparer.PrepareGateInputs(childAndNodeB, out var childBLabels, out var childBNegations);

        // Assert
        Assert.AreEqual(new[] { "", "" }, rootLabels);
        Assert.AreEqual(new[] { false, false }, rootNegations);

        Assert.AreEqual(new[] { "A", "B" }, childALabels);
        Assert.AreEqual(new[] { false, false }, childANegations);

        Assert.AreEqual(new[] { "C", "D" }, childBLabels);
        Assert.AreEqual(new[] { false, false }, childBNegations);
    }
}
