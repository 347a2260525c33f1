/*
 * Checks GateInputPreparer.PrepareGateInputs, which returns one label and one negation flag per
 * child of a gate through two out arrays in child order. Operand children give their variable
 * names with a false flag, a NOT child gives the name of the operand beneath it with a true flag,
 * and a gate child gives an empty label.
 */
using NUnit.Framework;
using LogicParser.Nodes;

[TestFixture]
public class GateInputPreparerTests
{
    [Test]
    public void PrepareGateInputs_Sets_InputLabels_And_IsNegated_For_SimpleOperands()
    {
        // Arrange
        var parent = new AndNode(1);
        var operand1 = new OperandNode(2, "A");
        var operand2 = new OperandNode(3, "B");

        // Two plain operands: labels follow child order and neither input is negated.
        parent.AddChild(operand1);
        parent.AddChild(operand2);

        // Act
        GateInputPreparer.PrepareGateInputs(parent, out string[] inputLabels, out bool[] isNegated);

        // Assert
        Assert.AreEqual(new[] { "A", "B" }, inputLabels);
        Assert.AreEqual(new[] { false, false }, isNegated);
    }

    [Test]
    public void PrepareGateInputs_Handles_Negation()
    {
        // Arrange
        var parent = new AndNode(1);
        var operand1 = new OperandNode(2, "A");
        var operand2 = new OperandNode(3, "B");
        // The NOT does not appear as a separate input: its label is A and only the flag at index 0
        // turns true.
        var notOperand1 = new NotNode(4); notOperand1.AddChild(operand1); //one child is inverted
        parent.AddChild(notOperand1);
        parent.AddChild(operand2);

        // Act
        GateInputPreparer.PrepareGateInputs(parent, out string[] inputLabels, out bool[] isNegated);

        // Assert
        Assert.AreEqual(new[] { "A", "B" }, inputLabels);
        Assert.AreEqual(new[] { true, false }, isNegated);
    }

    [Test]
    public void PrepareGateInputs_Handles_ComplexExpressions()
    {
        // Arrange
        var rootNode = new OrNode(1);
        var node1 = new AndNode(2);
        var operand1 = new OperandNode(3, "A");
        var operand2 = new OperandNode(4, "B");
        node1.AddChild(operand1); 
        node1.AddChild(operand2);

        var node2 = new AndNode(5);
        var operand3 = new OperandNode(6, "C");
        var operand4 = new OperandNode(7, "D");
        node2.AddChild(operand3); 
        node2.AddChild(operand4);

        rootNode.AddChild(node1); 
        rootNode.AddChild(node2);

        // Act
        GateInputPreparer.PrepareGateInputs(rootNode, out string[] rootLabels, out bool[] rootIsNegated);
        // Each nested AND is prepared on its own, since preparing the root yields only empty
        // labels and false flags for its gate children.
        GateInputPreparer.PrepareGateInputs(node1, out string[] childLabels1, out bool[] childIsNegated1);
        GateInputPreparer.PrepareGateInputs(node2, out string[] childLabels2, out bool[] childIsNegated2);

        // Assert
        Assert.AreEqual(new[]{"",""}, rootLabels); 
        Assert.AreEqual(new[] { false, false }, rootIsNegated);
        Assert.AreEqual(new[] { "A", "B" }, childLabels1);
        Assert.AreEqual(new[] { false, false }, childIsNegated1);
        Assert.AreEqual(new[] { "C", "D" }, childLabels2);
        Assert.AreEqual(new[] { false, false }, childIsNegated2);
    }
}
