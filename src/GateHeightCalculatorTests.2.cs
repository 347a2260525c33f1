using LogicParser.Nodes;
using LogicZeichner.Config;
using Code_Visualisierer.Zeichner_Modul.Config.Implementations;

using NUnit.Framework;

/// <summary>
/// The expected heights in these tests are consistent with 50 units per direct input at the default
/// minimum, with a gate child counting its own full height.
/// </summary>
[TestFixture]
public class GateHeightCalculatorTests
{
    /// <summary>
    /// Creates a default DrawConfig for testing purposes.
    /// </summary>
    private DrawConfig CreateDefaultConfig(double gateMinHeight = 50)
    {
        // Only the visual minimum height is set, so every expected height in these tests scales
        // from GateMinHeight.
        return new DrawConfig
        {
            Visual = new GateVisualConfig { GateMinHeight = gateMinHeight },
        };
    }

    /// <summary>
    /// Tests that the gate height calculation returns the minimum height when the node has one child.
    /// </summary>
    [Test]
    public void CalculateGateHeight_Returns_MinHeight_When_Node_Has_One_Children()
    {
        // Arrange
        var config = CreateDefaultConfig();
        // A NOT gate with one operand is the smallest case, and its height is exactly the
        // configured minimum.
        var notNode = new NotNode(1);
        var operandNode = new OperandNode(1, "Input");
        notNode.AddChild(operandNode);

        // Act
        double height = GateHeightCalculator.CalculateGateHeight(notNode, config);

        // Assert
        Assert.AreEqual(50, height);
    }

    /// <summary>
    /// Tests that the gate height calculation sums the heights of all child nodes.
    /// </summary>
    [Test]
    public void CalculateGateHeight_Sums_Heights_Of_All_Children()
    {
        // Arrange
        var config = CreateDefaultConfig();
        // Two operands give 100 (see the complex test), so strictly above the 50 minimum.
        var andNode = new AndNode(1);
        var operand1 = new OperandNode(1, "A");
        var operand2 = new OperandNode(2, "B");
        andNode.AddChild(operand1);
        andNode.AddChild(operand2);

        // Act
        double height = GateHeightCalculator.CalculateGateHeight(andNode, config);

        // Assert
        Assert.Greater(height, 50, "The height should be greater than the minimum height when there are children.");
    }

    /// <summary>
    /// Tests that the gate height calculation accounts for the heights of nested child nodes.
    /// </summary>
    [Test]
    public void CalculateGateHeight_Accounts_For_Child_Heights_Recursively()
    {
        // Arrange
        var config = CreateDefaultConfig();
        // Expected 150 is the nested AND (two operands, 100) plus the direct operand (50).
        var andNode = new AndNode(1);
        var operand1 = new OperandNode(1, "A");
        var operand2 = new OperandNode(2, "B");
        var operand3 = new OperandNode(2, "C");
        var childAndNode = new AndNode(2);
        childAndNode.AddChild(operand2);
        childAndNode.AddChild(operand3);
        // The nested gate is added first, so the larger child sits above the plain operand.
        andNode.AddChild(childAndNode);
        andNode.AddChild(operand1);

        // Act
        double height = GateHeightCalculator.CalculateGateHeight(andNode, config);

        // Assert
        Assert.AreEqual(height, 150);
    }

    /// <summary>
    /// Tests that the gate height calculation uses a custom minimum height from the configuration.
    /// </summary>
    [Test]
    public void CalculateGateHeight_Uses_Custom_MinHeight_From_Config()
    {
        // Arrange
        var config = CreateDefaultConfig(gateMinHeight: 70);
        // With a minimum of 70, a single-input gate is expected to be 70 rather than the default
        // 50.
        var notNode = new NotNode(1);
        var operandNode = new OperandNode(1, "Input");
        notNode.AddChild(operandNode);

        // Act
        double height = GateHeightCalculator.CalculateGateHeight(notNode, config);

        // Assert
        Assert.AreEqual(70, height, "The custom minimum height should be respected.");
    }

    /// <summary>
    /// Tests that the gate height calculation accounts for a complex expression.
    /// </summary>
    [Test]
    public void CalculateGateHeight_Accounts_For_Complex_Expression()
    {
        // Arrange
        var config = CreateDefaultConfig();
        // This two-operand gate is expected to be 100, twice the minimum.
        var andNode1 = new AndNode(1);
        var operand1 = new OperandNode(2, "A");
        var operand2 = new OperandNode(3, "B");
        andNode1.AddChild(operand1);
        andNode1.AddChild(operand2);

        // This four-operand gate is expected to be 200, so height grows linearly with input count.
        var childAndNode1 = new AndNode(4);
        var operand3 = new OperandNode(5, "C");
        var operand4 = new OperandNode(6, "D");
        var operand5 = new OperandNode(7, "E");
        var operand6 = new OperandNode(8, "F");
        childAndNode1.AddChild(operand3);

        childAndNode1.AddChild(operand4);
        childAndNode1.AddChild(operand5);
        childAndNode1.AddChild(operand6);

        // The parent's height is checked against the sum of its children, 100 + 200 = 300, not
        // against its own input count of two.
        var parentAndNode = new AndNode(9);
        parentAndNode.AddChild(andNode1);
        parentAndNode.AddChild(childAndNode1);

        // Act
        var height1 = GateHeightCalculator.CalculateGateHeight(andNode1, config);
        var height2 = GateHeightCalculator.CalculateGateHeight(childAndNode1, config);
        var height3 = GateHeightCalculator.CalculateGateHeight(parentAndNode, config);
        // This is computed from the child results so the parent check does not depend on fixed
        // numbers.
        var calculatedHeight3 = height1 + height2;

        // Assert
        Assert.AreEqual(100, height1);
        Assert.AreEqual(200, height2);
        Assert.AreEqual(calculatedHeight3, height3);
    }
}
