/*
 * Checks that each two-operand operator yields a root node with exactly two operand children, A on
 * the left and B on the right, and that the text before '=>' becomes OutputName. A fresh Parser is
 * created before each test. The asserted node types show that NAND is expected to produce an
 * AndNode root and NOR an OrNode root. These tests therefore do not tell a negated operator apart
 * from its plain form by node type.
 */
using LogicParser.Nodes;
using LogicParser.ParserTeil;
using NUnit.Framework;

namespace LogicParser.Tests;

/// <summary>
/// Unit tests for simple binary logic expressions (AND, OR, NAND, NOR) with exactly two operands.
/// </summary>
[TestFixture]
public class SimpleExpressionTests
{
    /// <summary>
    /// The parser instance used in tests.
    /// </summary>
    private Parser _parser;

    /// <summary>
    /// Matches the left side of every expression parsed in this fixture.
    /// </summary>
    private const string ExpectedOutputName = "OUTPUT";


    /// <summary>
    /// Runs before each test, so no Parser state is shared between tests.
    /// </summary>
    [SetUp]
    public void SetUp()
    {
        _parser = new Parser();
    }

    [Test]
    public void Parse_SimpleAndExpression_ReturnsCorrectTree()
    {
        var expression = "OUTPUT => A AND B";
        var result = _parser.Parse(expression);

        Assert.AreEqual(ExpectedOutputName, result.OutputName, "The output name does not match");
        Assert.IsNotNull(result.RootNode, "RootNode is null.");
        Assert.IsInstanceOf<AndNode>(result.RootNode, "RootNode is not an AndNode");

        var rootNode = result.RootNode;
        Assert.AreEqual(2, rootNode.Children.Count, "AndNode does not have 2 children");

        // The direct casts fail the test if either child is not an OperandNode.
        var leftOperand = (OperandNode)rootNode.Children[0];
        var rightOperand = (OperandNode)rootNode.Children[1];
        Assert.AreEqual("A", leftOperand.VariableName, "Left operand name does not match");
        Assert.AreEqual("B", rightOperand.VariableName, "Right operand name does not match");
    }

    [Test]
    public void Parse_SimpleOrExpression_ReturnsCorrectTree()
    {
        var expression = "OUTPUT => A OR B";
        var result = _parser.Parse(expression);

        Assert.AreEqual(ExpectedOutputName, result.OutputName, "The output name does not match");
        Assert.IsNotNull(result.RootNode, "RootNode is null");
        Assert.IsInstanceOf<OrNode>(result.RootNode, "RootNode is not an OrNode");

        var rootNode = result.RootNode;
        Assert.AreEqual(2, rootNode.Children.Count, "OrNode does not have 2 children");

        var leftOperand = (OperandNode)rootNode.Children[0];
        var rightOperand = (OperandNode)rootNode.Children[1];
        Assert.AreEqual("A", leftOperand.VariableName, "Left operand name does not match");
        Assert.AreEqual("B", rightOperand.VariableName, "Right operand name does not match");
    }

    [Test]
    public void Parse_NandExpression_ReturnsCorrectTree()
    {
        // NAND is parsed here and checked with the same shape assertions as AND.
        var expression = "OUTPUT => A NAND B";
        var result = _parser.Parse(expression);

        Assert.AreEqual(ExpectedOutputName, result.OutputName, "The output name does not match");
        Assert.IsNotNull(result.RootNode, "RootNode is null");
        // The root is asserted to be an AndNode, the same type as for plain AND.
        Assert.IsInstanceOf<AndNode>(result.RootNode, "RootNode is not a AndNode");

        var rootNode = result.RootNode;
        Assert.AreEqual(2, rootNode.Children.Count, "NandNode does not have  2 children");

        var leftOperand = (OperandNode)rootNode.Children[0];
        var rightOperand = (OperandNode)rootNode.Children[1];
        Assert.AreEqual("A", leftOperand.VariableName, "Left operand name does not match");
        Assert.AreEqual("B", rightOperand.VariableName, "Right operand name does not match");
    }

    [Test]
    public void Parse_NorExpression_ReturnsCorrectTree()
    {
        var expression = "OUTPUT => A NOR B";
        var result = _parser.Parse(expression);

        Assert.AreEqual(ExpectedOutputName, result.OutputName, "The output name does not match");
        Assert.IsNotNull(result.RootNode, "RootNode is null");
        // NOR is asserted to produce an OrNode, the same type as plain OR.
        Assert.IsInstanceOf<OrNode>(result.RootNode, "RootNode is not a NorNode");

        // This cast cannot fail, because the type assertion above stops the test first if the type
        // differs.
        var rootNode = (OrNode)result.RootNode;
        Assert.AreEqual(2, rootNode.Children.Count, "NorNode does not have exactly 2 children");

        var leftOperand = (OperandNode)rootNode.Children[0];
        var rightOperand = (OperandNode)rootNode.Children[1];
        Assert.AreEqual("A", leftOperand.VariableName, "Left operand name does not match");
        Assert.AreEqual("B", rightOperand.VariableName, "Right operand name does not match");
    }
}
