/*
 * Pins down GateHeightCalculator.CalculateGateHeight on small hand-built trees with a configurable
 * GateMinHeight. The expected values fit a rule where each operand takes one minimum height and a
 * gate is as tall as its children together, while a single child still yields exactly the minimum.
 * The last test checks a parent against its children's measured heights rather than a constant, so
 * it ties the calculator's results to each other.
 */
using NUnit.Framework;
using Code_Visualisierer.Zeichner_Modul.Config.Implementations;
using LogicParser.Nodes;
using LogicZeichner.Config;

[TestFixture]
public class GateHeightCalculatorTests
{
    /// <summary>
    /// Only Visual.GateMinHeight is set; every other part of the config keeps the DrawConfig
    /// defaults.
    /// </summary>
    private DrawConfig CreateDefaultConfig(double gateMinHeight = 50)
    {
        return new DrawConfig
        {
            Visual = new GateVisualConfig { GateMinHeight = gateMinHeight }
        };
    }

    [Test]
    public void CalculateGateHeight_Returns_MinHeight_When_Node_Has_One_Children()
    {
        // Arrange
        var config = CreateDefaultConfig(50);
        // A NOT over a single operand must come out at exactly the configured minimum, 50.
        var node = new NotNode(1);
        var operand = new OperandNode(1, "Input");
        node.AddChild(operand);

        // Act
        double result = GateHeightCalculator.CalculateGateHeight(node, config);

        // Assert
        Assert.AreEqual(50, result);
    }

    [Test]
    public void CalculateGateHeight_Sums_Heights_Of_All_Children()
    {
        // Arrange
        var config = CreateDefaultConfig(50);
        // Two operands must exceed the 50 minimum; the exact value is deliberately left open in
        // this test.
        var node = new AndNode(1);
        var operand1 = new OperandNode(1, "A");
        var operand2 = new OperandNode(2, "B");
        node.AddChild(operand1);
        node.AddChild(operand2);

        // Act
        double result = GateHeightCalculator.CalculateGateHeight(node, config);

        // Assert
        Assert.Greater(result, 50, "The height should be greater than the minimum height when there are children.");
    }

    [Test]
    public void CalculateGateHeight_Accounts_For_Child_Heights_Recursively()
    {
        // Arrange
        var config = CreateDefaultConfig(50);
        var rootNode = new AndNode(1);
        var operandA = new OperandNode(1, "A");
        var operandB = new OperandNode(2, "B");
        var operandC = new OperandNode(2, "C");
        // Tree AND(AND(B,C), A): the inner gate is 50+50=100, plus 50 for A, giving the expected
        // 150.
        var innerAnd = new AndNode(2);
        innerAnd.AddChild(operandB);
        innerAnd.AddChild(operandC);
        rootNode.AddChild(innerAnd);
        rootNode.AddChild(operandA);

        // Act
        double result = GateHeightCalculator.CalculateGateHeight(rootNode, config);

        // Assert
        Assert.AreEqual(150, result);
    }

    [Test]
    public void CalculateGateHeight_Uses_Custom_MinHeight_From_Config()
    {
        // Arrange
        var config = CreateDefaultConfig(70);
        // With GateMinHeight 70 the single-child case must follow the config rather than a fixed
        // 50.
        var node = new NotNode(1);
        var operand = new OperandNode(1, "Input");
        node.AddChild(operand);

        // Act
        double result = GateHeightCalculator.CalculateGateHeight(node, config);

        // Assert
        Assert.AreEqual(70, result, "The custom minimum height should be respected.");
    }

    [Test]
    public void CalculateGateHeight_Accounts_For_Complex_Expression()
    {
        // Arrange
        var config = CreateDefaultConfig(50);
        var node1 = new AndNode(1); //100
        var subNode1 = new OperandNode(2, "A"); //50
        var subNode2 = new OperandNode(3, "B"); //50

        node1.AddChild(subNode1);
        node1.AddChild(subNode2);

        var node2 = new AndNode(4); // 200
        var subNode3 = new OperandNode(5, "C");
        var subNode4 = new OperandNode(6, "D");
        var subNode5 = new OperandNode(7, "E");
        var subNode6 = new OperandNode(8, "F");

        node2.AddChild(subNode3);
        node2.AddChild(subNode4);
        node2.AddChild(subNode5);
        node2.AddChild(subNode6);

        // firstRoot is expected to equal its two children's computed heights summed, 100+200=300.
        var firstRoot = new AndNode(9);
        firstRoot.AddChild(node1);
        firstRoot.AddChild(node2);

        // Act
        double node1Height = GateHeightCalculator.CalculateGateHeight(node1, config);
        double node2Height = GateHeightCalculator.CalculateGateHeight(node2, config);
        double firstRootHeight = GateHeightCalculator.CalculateGateHeight(firstRoot, config);

        double childHeight = node1Height + node2Height;

        // Assert
        Assert.AreEqual(100, node1Height);
        Assert.AreEqual(200, node2Height);
        Assert.AreEqual(childHeight, firstRootHeight);
    }
}
