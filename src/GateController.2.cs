using System.Windows;
using System.Collections.Generic;
using LogicZeichner.Config;
using LogicParser.Models.Interfaces;
using LogicParser.Models;
using LogicParser.ParserTeil;
using System.Linq;
using Code_Visualisierer.Zeichner_Modul.Helpers;

public class GateController
{
    // parser instance
    private readonly Parser _parser = new Parser();
    private readonly DrawConfig _drawConfig = new DrawConfig();

    // returns (expression, rootNode, calculatedHeight)
    private (string expr, LogicNodeBase node, double height) ParseAndCalculate(string logicExpression)
    {
        var (expr, node) = _parser.Parse(logicExpression);
        double height = GateHeightCalculator.CalculateGateHeight(node, _drawConfig);
        return (expr, node, height);
    }
    public void DrawLogicExpression(string logicExpression, LogicNodeBase rootNode, string outputName, System.Windows.Controls.Canvas canvas, double startX, double startY)
    {
        // create an instance of LogicDrawer
        var logicDrawer = new LogicDrawer(canvas, _drawConfig)
        {
            X = startX,
            Y = startY,
            IsRoot = true,
            OutputLabel = outputName
        };
        // start drawing at the given position
        logicDrawer.DrawLogic(rootNode);

        // add expression text label above the gate tree
        var header = new System.Windows.Controls.TextBlock
        {
            Text = logicExpression,
            FontSize = 16,
            Foreground = System.Windows.Media.Brushes.Black,
            Margin = new System.Windows.Thickness(0, startY - 70, 0, 0)
        };
        canvas.Children.Add(header);
    }

    // prepares and draws all expressions into a single canvas
    public void DrawMultipleLogicExpressions(List<string> logicExpressions)
    {
        // The legend is static and shared across calls, so it is cleared first; otherwise names
        // shortened in an earlier popup would reappear.
        LabelDrawer.LabelLegend.Clear();
        // create popup window
        var popup = new Code_Visualisierer.PopupWindow
        {
            Title = Code_Visualisierer.Helpers.LanguageHelper.GetStringFromTranslation("PopupWindowTitle")
        };

        // remember the original width of the canvas to use it for x position
        double canvasWidth = 1300;
        // The canvas width is reused as the root's X start, so every root gate begins at the right
        // edge and its children are drawn leftward from there.
        double startXOffset = canvasWidth;

        double startY = 50;
        double verticalSpacing = 100; // space between expressions
        double currentY = startY;

        // compute heights before drawing
        var exprData = logicExpressions
            .Select(expr =>
            {
                // Every expression is parsed and sized before anything is drawn, so the canvas
                // height is known up front.
                var (expression, node, height) = ParseAndCalculate(expr);
                return (original: expr, display: expression, node, height);
            })
            .ToList();


        popup.DiagramCanvas.Width = canvasWidth;

        // set popup canvas height to fit all expressions
        popup.DiagramCanvas.Height = startY
            + exprData.Sum(r => r.height + verticalSpacing);

        foreach (var data in exprData)
        {
            // The raw input string becomes the header text, and the parser's returned expression
            // becomes the output label.
            DrawLogicExpression(
                data.original,
                data.node,
                data.display,
                popup.DiagramCanvas,
                startXOffset,
                currentY
            );

            // shift next drawing downward by measured height
            currentY += data.height + verticalSpacing;
        }

        // This runs only after all drawing, because the legend is filled while input labels are
        // drawn.
        popup.SetLegendItems(LabelDrawer.LabelLegend);
        // show window
        popup.Show();
    }
}
