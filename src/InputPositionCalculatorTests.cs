/*
 * Tests how CalculateInputYPositions spreads a gate's inputs along its height. All expected values
 * fit one rule: the gate height is split into inputCount + 1 equal gaps and input i sits at
 * startingY + (i + 1) * gateHeight / (inputCount + 1), so no input lands on the top or bottom
 * edge. No inputs give an empty array, and a zero height stacks every input on startingY.
 */
using NUnit.Framework;

[TestFixture]
public class InputPositionCalculatorTests
{
    [Test]
    public void CalculateInputYPositions_Returns_EmptyArray_When_NoInputs()
    {
        int inputCount = 0;
        double startingY = 100;
        double gateHeight = 200;

        var result = InputPositionCalculator.CalculateInputYPositions(inputCount, startingY, gateHeight);

        Assert.IsEmpty(result);
    }

    [Test]
    public void CalculateInputYPositions_Calculates_Correct_SingleInput_Position()
    {
        int inputCount = 1;
        double startingY = 100;
        double gateHeight = 200;

        var result = InputPositionCalculator.CalculateInputYPositions(inputCount, startingY, gateHeight);

        Assert.AreEqual(1, result.Length, "There should be one position calculated.");
        // One input: 200 / 2 = 100 per gap, so 100 + 100 = 200.
        Assert.AreEqual(200, result[0], "The position should be halfway through the gate height.");
    }

    [Test]
    public void CalculateInputYPositions_Calculates_Correct_MultipleInput_Positions()
    {
        int inputCount = 3;
        double startingY = 100;
        double gateHeight = 300;

        var result = InputPositionCalculator.CalculateInputYPositions(inputCount, startingY, gateHeight);

        Assert.AreEqual(3, result.Length, "There should be three positions calculated.");
        // Three inputs over 300: gaps of 300 / 4 = 75, giving 175, 250 and 325.
        Assert.AreEqual(175, result[0], "The first input position is incorrect.");
        Assert.AreEqual(250, result[1], "The second input position is incorrect.");
        Assert.AreEqual(325, result[2], "The third input position is incorrect.");
    }

    [Test]
    public void CalculateInputYPositions_Handles_Negative_StartingY()
    {
        int inputCount = 2;
        double startingY = -50;
        double gateHeight = 200;

        var result = InputPositionCalculator.CalculateInputYPositions(inputCount, startingY, gateHeight);

        Assert.AreEqual(2, result.Length, "There should be two positions calculated.");
        // 200 / 3 ≈ 66.67 per gap added to -50 gives about 16.67 and 83.33; the 0.01 tolerance
        // covers the repeating fraction.
        Assert.AreEqual(16.67, result[0], 0.01, "The first input position is incorrect.");
        Assert.AreEqual(83.33, result[1], 0.01, "The second input position is incorrect.");
    }

    [Test]
    public void CalculateInputYPositions_Handles_Zero_GateHeight()
    {
        int inputCount = 2;
        double startingY = 100;
        double gateHeight = 0;

        var result = InputPositionCalculator.CalculateInputYPositions(inputCount, startingY, gateHeight);

        Assert.AreEqual(2, result.Length, "There should be two positions calculated.");
        // Zero height makes every gap zero, so both inputs land on startingY.
        Assert.AreEqual(100, result[0], "The first input position should be the same as starting Y.");
        Assert.AreEqual(100, result[1], "The second input position should be the same as starting Y.");
    }

    [Test]
    public void CalculateInputYPositions_Calculates_Correct_Positions_For_SixInputs_With_StartY()
    {
        int inputCount = 6;
        double startingY = 100;
        double gateHeight = 300;

        var result = InputPositionCalculator.CalculateInputYPositions(inputCount, startingY, gateHeight);

        Assert.AreEqual(6, result.Length, "The number of positions should match the number of inputs.");
        // 300 / 7 ≈ 42.857 per gap, so the first position is 100 + 42.857 ≈ 142.86 and each later
        // one adds another gap; the tolerance is needed because the division is not exact.
        Assert.AreEqual(142.86, result[0], 0.01, "The first position is incorrect.");
        Assert.AreEqual(185.71, result[1], 0.01, "The second position is incorrect.");
        Assert.AreEqual(228.57, result[2], 0.01, "The third position is incorrect.");
        Assert.AreEqual(271.43, result[3], 0.01, "The fourth position is incorrect.");
        Assert.AreEqual(314.29, result[4], 0.01, "The fifth position is incorrect.");
        Assert.AreEqual(357.14, result[5], 0.01, "The sixth position is incorrect.");
    }
}
