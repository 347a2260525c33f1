/*
 * Checks how the parser handles NOT, both alone and stacked. A single NOT wraps its operand in a
 * NotNode with one child. Stacked NOTs are expected to cancel in pairs: an even count leaves the
 * bare OperandNode as root, and an odd count leaves one NotNode over the operand.
 */
using LogicParser.Nodes;
using LogicParser.ParserTeil;
using NUnit.Framework;

namespace LogicParser.Tests;

[TestFixture]
public class UnaryOperatorTests
{
    private Parser _parser;
    private const string ExpectedOutputName = "OUTPUT";


    [SetUp]
    public void SetUp()
    {
        _parser = new Parser();
    }

    [Test]
    public void Parse_SimpleNotExpression_ReturnsCorrectTree()
    {
        var expression = "OUTPUT => NOT A";
        var result = _parser.Parse(expression);

        Assert.AreEqual(ExpectedOutputName, result.OutputName);
        Assert.IsNotNull(result.RootNode);
        Assert.IsInstanceOf<NotNode>(result.RootNode);

        var notNode = (NotNode)result.RootNode;
        Assert.AreEqual(1, notNode.Children.Count);

        var operand = (OperandNode)notNode.Children[0];
        Assert.IsNotNull(operand);
        Assert.AreEqual("A", operand.VariableName);
    }

    /// <summary>
    /// isNot is true when the number of NOTs is odd. Two and four NOTs reduce to A itself, while
    /// three reduce to NOT A.
    /// </summary>
    [TestCase("OUTPUT => NOT NOT A", false,
        TestName = "Double NOT returns OperandNode")]
    [TestCase("OUTPUT => NOT NOT NOT A", true,
        TestName = "Triple NOT returns NotNode")]
    [TestCase("OUTPUT => NOT NOT NOT NOT A", false,
        TestName = "Quadruple NOT returns OperandNode")]
    public void Parse_NotOperators_Counts_ReturnsExpectedTree(string expression, bool isNot)
    {
        var result = _parser.Parse(expression);

        Assert.AreEqual(ExpectedOutputName, result.OutputName);
        Assert.IsNotNull(result.RootNode);

        // The test branches on the expected parity rather than the raw count, so all odd cases
        // share one set of assertions and all even cases the other.
        if (isNot)
        {
            Assert.IsInstanceOf<NotNode>(result.RootNode,
                "Expected a NotNode for expression: " + expression);

            var notNode = (NotNode)result.RootNode;
            Assert.AreEqual(1, notNode.Children.Count,
                "NotNode should have exactly one child node.");

            // After cancellation only one NotNode remains, so its child must be the operand itself
            // rather than another NotNode.
            Assert.IsInstanceOf<OperandNode>(notNode.Children[0],
                "Child of NotNode should be an OperandNode.");

            var operandNode = (OperandNode)notNode.Children[0];
            Assert.AreEqual("A", operandNode.VariableName,
                "Operand name should be 'A'.");
        }
        else
        {
            // With an even count, the root is the operand itself, with no NotNode left above it.
            Assert.IsInstanceOf<OperandNode>(result.RootNode,
                "Expected an OperandNode for expression: " + expression);

            var operandNode = (OperandNode)result.RootNode;
            Assert.AreEqual("A", operandNode.VariableName,
                "Operand name should be 'A'.");
        }
    }
}
