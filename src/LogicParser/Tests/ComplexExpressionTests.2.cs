/*
 * Checks that Parser.Parse splits an 'OUTPUT => expression' string into an output name and a node
 * tree whose shape shows how operators group when several appear together. Each test gets a fresh
 * Parser from SetUp and parses one string. It then walks RootNode.Children by index, casting each
 * child to the node type expected at that position and comparing operand names. Child order is
 * part of the contract: for a binary node, index 0 is the left operand and index 1 the right.
 */
using LogicParser.Nodes;
using LogicParser.ParserTeil;
using NUnit.Framework;

namespace LogicParser.Tests;

/// <summary>
/// Unit tests for complex expressions with nested parentheses or multiple operators in LogicParser.
/// </summary>
[TestFixture]
public class ComplexExpressionTests
{
    /// <summary>
    /// The parser instance used in tests.
    /// </summary>
    private Parser _parser;
    /// <summary>
    /// Every expression in this fixture begins with 'OUTPUT =&gt;', so Parse is expected to return
    /// the text before the arrow as OutputName.
    /// </summary>
    private const string ExpectedOutputName = "OUTPUT";


    /// <summary>
    /// NUnit runs this before each test, so every test gets its own Parser and no parsing state
    /// carries over between tests.
    /// </summary>
    [SetUp]
    public void SetUp()
    {
        _parser = new Parser();
    }

    [Test]
    public void Parse_NestedExpression_ReturnsCorrectTree()
    {
        // The parentheses make the OR bind first, and the AND then joins that group with NOT C.
        // The expected tree is therefore AND(OR(A, B), NOT(C)).
        var expression = "OUTPUT => (A OR B) AND NOT C";
        var result = _parser.Parse(expression);

        Assert.AreEqual(ExpectedOutputName, result.OutputName,
            "The output name does not match");
        Assert.IsNotNull(result.RootNode, "RootNode is null.");
        Assert.IsInstanceOf<AndNode>(result.RootNode,
            "RootNode is not an AndNode");

        var andNode = result.RootNode;
        Assert.AreEqual(2, andNode.Children.Count,
            "AndNode does not have 2 children");

        // A direct cast throws if the child has a different type, so the cast itself fails the
        // test when the grouping comes out wrong.
        var leftNode = (OrNode)andNode.Children[0];
        Assert.IsNotNull(leftNode,
            "First child of AndNode is not an OrNode.");
        Assert.AreEqual(2, leftNode.Children.Count,
            "OrNode does not have exactly 2 children");
        var orLeftOperand = (OperandNode)leftNode.Children[0];
        var orRightOperand = (OperandNode)leftNode.Children[1];
        Assert.AreEqual("A", orLeftOperand.VariableName,
            "Left operand of OrNode does not match");
        Assert.AreEqual("B", orRightOperand.VariableName,
            "Right operand of OrNode does not match");

        var rightNode = (NotNode)andNode.Children[1];
        Assert.IsNotNull(rightNode,
            "Second child of AndNode is not a NotNode");
        // NOT is unary, so its node is expected to hold exactly one child.
        Assert.AreEqual(1, rightNode.Children.Count,
            "NotNode does not have  1 child");
        var notOperand = (OperandNode)rightNode.Children[0];
        Assert.IsNotNull(notOperand,
            "Operand of NotNode is null");
        Assert.AreEqual("C", notOperand.VariableName,
            "Operand of NotNode does not match");
    }

    [Test]
    public void Parse_ComplexExpression_ReturnsCorrectTree()
    {
        // The expected tree is AND(NAND(OR(A, B), OR(C, D)), NOT(E)). The two parenthesised groups
        // join under NAND first, and that result becomes the left child of the root AND, with NOT
        // E as its right child.
        var expression = "OUTPUT => (A OR B) NAND (C NOR D) AND NOT E";
        var result = _parser.Parse(expression);

        Assert.AreEqual(ExpectedOutputName, result.OutputName, "The output name does not match");
        Assert.IsInstanceOf<AndNode>(result.RootNode, "RootNode is not an AndNode");

        var rootAndNode = result.RootNode;
        Assert.AreEqual(2, rootAndNode.Children.Count, "AndNode does not have  2 children");

        // The NAND child is not cast to a concrete type; only its two children are checked.
        var nandChild = rootAndNode.Children[0];
        Assert.AreEqual(2, nandChild.Children.Count, "NandNode does not have  2 children");

        var leftOrNand = (OrNode)nandChild.Children[0];
        Assert.AreEqual(2, leftOrNand.Children.Count, "OrNode does not have exactly 2 children");
        Assert.AreEqual("A", ((OperandNode)leftOrNand.Children[0]).VariableName,
            "Left operand of OrNode does not match");
        Assert.AreEqual("B", ((OperandNode)leftOrNand.Children[1]).VariableName,
            "Right operand of OrNode does not match");

        // The (C NOR D) group is cast to OrNode, so the parser is expected to represent NOR with
        // an OrNode.
        var rightOrNand = (OrNode)nandChild.Children[1];
        Assert.AreEqual(2, rightOrNand.Children.Count, "NorNode does not have exactly 2 children");
        Assert.AreEqual("C", ((OperandNode)rightOrNand.Children[0]).VariableName,
            "Left operand of NorNode does not match");
        Assert.AreEqual("D", ((OperandNode)rightOrNand.Children[1]).VariableName,
            "Right operand of NorNode does not match");

        var rightNode = (NotNode)rootAndNode.Children[1];
        Assert.AreEqual(1, rightNode.Children.Count, "NotNode does not have exactly 1 child");
        Assert.AreEqual("E", ((OperandNode)rightNode.Children[0]).VariableName,
            "Operand of NotNode does not match");
    }
}
