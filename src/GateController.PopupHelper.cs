using System.Collections.Generic;
using Code_Visualisierer.Helpers;
using Code_Visualisierer.Simulation;
public partial class GateController
{
    /// <summary>
    /// Reads expressions, runs parser, draws them and opens popup window.
    /// </summary>
    /// <param name="logicExpressions">Expressions provided by reader.</param>
    public void DrawMultipleLogicExpressions(List<string> logicExpressions) =>
        ShowExpressions(logicExpressions, null);

    /// <summary>
    /// Opens a diagram with the safety metadata from the same read that supplied the expressions.
    /// </summary>
    internal void DrawMultipleLogicExpressions(
        List<string> expressions,
        ProjectSafetyContext context)
    {
        ShowExpressions(expressions, popup => popup.ConfigureSafetyFunctions(context));
    }

    private void ShowExpressions(List<string> logicExpressions,
        System.Action<Code_Visualisierer.PopupWindow>? configure)
    {
        Code_Visualisierer.PopupWindow popup = new()
        {
            Title = LanguageHelper.GetStringFromTranslation("PopupWindowTitle"),
            Owner = System.Windows.Application.Current?.MainWindow
        };
        popup.WindowStartupLocation = popup.Owner == null
            ? System.Windows.WindowStartupLocation.CenterScreen
            : System.Windows.WindowStartupLocation.CenterOwner;
        // configure runs before drawing, so whatever it sets on the popup is in place when the
        // sections are drawn.
        configure?.Invoke(popup);
        DrawLogicExpressions(popup.DiagramCanvas, logicExpressions);
        // The legend is read after drawing, because DrawLogicExpressions refills the static
        // LabelLegend.
        popup.SetLegendItems(LabelDrawer.LabelLegend);

        popup.Show();
    }
}
