/*
 * Builds the collapsible safety-function panel in the left column of the simulator's main area and
 * keeps it in step with the running simulator session. ConfigureSafetyFunctions stores a context
 * on the canvas through GateController, and ShowSafetyFunctions rebuilds one toggle per function
 * from that context each time the simulator starts. Choosing a function passes its Id to the view
 * binding, rewrites the details text and refreshes the output chips, which RefreshSimulatorValues
 * dims when they do not contribute to it. InitializeSafetyFunctions must run before any other
 * method here, because it creates every control the others touch. It also needs _simulatorStyle,
 * which InitializeSimulator loads first.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Automation;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;
using Code_Visualisierer.Helpers;
using Code_Visualisierer.Simulation;

namespace Code_Visualisierer
{
    /// <summary>
    /// Selector for the project's safety functions. It lists the functions of
    /// the diagram's safety context, forwards the selected one to the simulator
    /// view binding and asks GateController which outputs contribute to it.
    /// </summary>
    public partial class PopupWindow
    {
        /// <summary>
        /// Maps each list toggle to the safety function it shows. ShowSafetyFunctions rebuilds it,
        /// HideSafetyFunctions empties it, and UpdateSafetyDetails walks it to set the checked
        /// state and colours.
        /// </summary>
        private readonly Dictionary<ToggleButton, SafetyFunction> _safetyButtons = new();
        private StackPanel _safetyList;
        private TextBlock _safetyDescription;
        private TextBlock _safetyFocusNote;
        private FrameworkElement _safetyBody;
        private TextBlock _safetyHeaderLabel;
        private System.Windows.Shapes.Path _safetyHeaderChevron;
        /// <summary>
        /// Loaded from the simulator resource dictionary in InitializeSimulator before
        /// InitializeSafetyFunctions runs, so the header toggle and the list toggles can use it.
        /// </summary>
        private Style _simulatorStyle;
        private Style _simulatorWireStyle;
        private Border _simulatorBar;
        private Border _simulatorSide;
        private TextBox _simulatorFilter;
        private StackPanel _simulatorInputs;
        private WrapPanel _simulatorOutputs;
        private SimulatorViewBinding _simulatorBinding;
        /// <summary>
        /// Replaced for each search and cancelled by CancelSimulatorSearch, so only one start
        /// search holds a live token.
        /// </summary>
        private System.Threading.CancellationTokenSource _simulatorCancellation;
        /// <summary>
        /// Raised on every cancel. A search keeps the value it started with, and a mismatch after
        /// its await means a newer start or stop now owns the UI.
        /// </summary>
        private int _simulatorGeneration;

        internal ToggleButton SafetyFunctionsToggle { get; private set; }
        internal Border SafetyFunctionsPanel { get; private set; }
        internal SafetyFunction SelectedSafetyFunction { get; private set; }
        /// <summary>
        /// ToArray copies the keys at the time of the call, so a later rebuild of the list does not
        /// change an array a caller already holds.
        /// </summary>
        internal IReadOnlyList<ToggleButton> SafetyFunctionButtons => _safetyButtons.Keys.ToArray();

        /// <summary>
        /// The key is prefixed, so "Title" looks up the translation "SafetyTitle".
        /// </summary>
        private static string SafetyText(string key) => LanguageHelper.GetStringFromTranslation("Safety" + key);

        /// <summary>
        /// The simulator is stopped first so that no running session keeps showing functions of the
        /// old context, and the selection is cleared because its Id may not exist in the new one.
        /// The list is rebuilt only on the next simulator start.
        /// </summary>
        internal void ConfigureSafetyFunctions(ProjectSafetyContext context)
        {
            StopSimulator();
            SelectedSafetyFunction = null;
            GateController.SetSafetyContext(DiagramCanvas, context);
        }

        /// <summary>
        /// Row 0 of the panel holds the header toggle, and row 1 holds the body: an "All" button,
        /// the scrolling function list, and the scrolling details. The panel goes into column 0 of
        /// the given grid and stays collapsed until ShowSafetyFunctions.
        /// </summary>
        private void InitializeSafetyFunctions(Grid area)
        {
            var safetyArea = new Grid();
            safetyArea.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            safetyArea.RowDefinitions.Add(new RowDefinition());
            SafetyFunctionsToggle = new ToggleButton
            {
                Style = _simulatorStyle,
                IsChecked = false,
                HorizontalContentAlignment = HorizontalAlignment.Stretch,
                Padding = new Thickness(8, 6, 8, 6),
                Height = 34,
                ToolTip = SafetyText("Toggle")
            };
            // Hit testing is off so that clicks on the label or chevron go through to the toggle
            // that hosts them.
            var safetyHeader = new Grid { IsHitTestVisible = false };
            safetyHeader.ColumnDefinitions.Add(new ColumnDefinition());
            safetyHeader.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
            _safetyHeaderLabel = new TextBlock
            {
                Text = "SF", FontSize = 13, FontWeight = FontWeights.SemiBold,
                VerticalAlignment = VerticalAlignment.Center, TextWrapping = TextWrapping.NoWrap
            };
            // An open arrow pointing right while collapsed. UpdateSafetyExpansion turns it 180
            // degrees when the panel opens.
            _safetyHeaderChevron = new System.Windows.Shapes.Path
            {
                Data = Geometry.Parse("M 0 0 L 5 5 L 0 10"), Width = 5, Height = 10,
                StrokeThickness = 1.6, StrokeStartLineCap = PenLineCap.Round,
                StrokeEndLineCap = PenLineCap.Round, StrokeLineJoin = PenLineJoin.Round,
                Margin = new Thickness(8, 0, 0, 0), VerticalAlignment = VerticalAlignment.Center
            };
            ThemeManager.Bind(_safetyHeaderChevron, System.Windows.Shapes.Shape.StrokeProperty, "Text");
            Grid.SetColumn(_safetyHeaderChevron, 1);
            safetyHeader.Children.Add(_safetyHeaderLabel);
            safetyHeader.Children.Add(_safetyHeaderChevron);
            SafetyFunctionsToggle.Content = safetyHeader;
            AutomationProperties.SetName(SafetyFunctionsToggle, SafetyText("Title"));
            ThemeManager.Bind(SafetyFunctionsToggle, Control.BackgroundProperty, "Control");
            ThemeManager.Bind(SafetyFunctionsToggle, Control.ForegroundProperty, "Text");
            ThemeManager.Bind(SafetyFunctionsToggle, Control.BorderBrushProperty, "Border");
            safetyArea.Children.Add(SafetyFunctionsToggle);
            // Click fires only for user clicks. ShowSafetyFunctions sets IsChecked from code and
            // therefore calls UpdateSafetyExpansion itself.
            SafetyFunctionsToggle.Click += (_, _) => UpdateSafetyExpansion();

            var grid = new Grid
            {
                Width = 264,
                Margin = new Thickness(0, 10, 0, 0)
            };
            grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            grid.RowDefinitions.Add(new RowDefinition());
            // The details row gets 0.65 star against the list's 1 star. With 400 px left over, the
            // list gets about 242 px and the details about 158 px.
            grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(.65, GridUnitType.Star) });

            var all = new Button
            {
                Content = SafetyText("All"), Padding = new Thickness(8, 6, 8, 6),
                HorizontalAlignment = HorizontalAlignment.Stretch, Margin = new Thickness(0, 0, 0, 8)
            };
            // A null selection clears the focus, so every output chip is drawn at full opacity
            // again.
            all.Click += (_, _) => SelectSafetyFunction(null);
            grid.Children.Add(all);

            _safetyList = new StackPanel();
            var listScroll = new ScrollViewer
            {
                Content = _safetyList,
                VerticalScrollBarVisibility = ScrollBarVisibility.Auto,
                HorizontalScrollBarVisibility = ScrollBarVisibility.Disabled
            };
            Grid.SetRow(listScroll, 1);
            grid.Children.Add(listScroll);

            var details = new StackPanel { Margin = new Thickness(2, 10, 2, 0) };
            _safetyDescription = new TextBlock { TextWrapping = TextWrapping.Wrap, FontSize = 12 };
            _safetyFocusNote = new TextBlock
            {
                TextWrapping = TextWrapping.Wrap, FontSize = 11, Margin = new Thickness(0, 9, 0, 0)
            };
            ThemeManager.Bind(_safetyFocusNote, TextBlock.ForegroundProperty, "Muted");
            details.Children.Add(_safetyDescription);
            details.Children.Add(_safetyFocusNote);
            var detailsScroll = new ScrollViewer
            {
                Content = details, VerticalScrollBarVisibility = ScrollBarVisibility.Auto,
                HorizontalScrollBarVisibility = ScrollBarVisibility.Disabled
            };
            Grid.SetRow(detailsScroll, 2);
            grid.Children.Add(detailsScroll);
            _safetyBody = grid;
            Grid.SetRow(grid, 1);
            safetyArea.Children.Add(grid);
            SafetyFunctionsPanel = new Border
            {
                Child = safetyArea,
                Padding = new Thickness(9),
                Margin = new Thickness(5, 0, 5, 5),
                CornerRadius = new CornerRadius(8),
                BorderThickness = new Thickness(1),
                Visibility = Visibility.Collapsed
            };
            ThemeManager.Bind(SafetyFunctionsPanel, Border.BackgroundProperty, "Surface");
            ThemeManager.Bind(SafetyFunctionsPanel, Border.BorderBrushProperty, "Border");
            Grid.SetColumn(SafetyFunctionsPanel, 0);
            area.Children.Add(SafetyFunctionsPanel);
        }

        /// <summary>
        /// When collapsed, the toggle is a fixed 56 px wide and shows only "SF". When expanded, its
        /// width goes back to automatic (NaN), it shows the full title, and the body becomes
        /// visible.
        /// </summary>
        private void UpdateSafetyExpansion()
        {
            var expanded = SafetyFunctionsToggle.IsChecked == true;
            _safetyBody.Visibility = expanded ? Visibility.Visible : Visibility.Collapsed;
            _safetyHeaderLabel.Text = expanded ? SafetyText("Title") : "SF";
            _safetyHeaderChevron.LayoutTransform = new RotateTransform(expanded ? 180 : 0);
            SafetyFunctionsToggle.Width = expanded ? double.NaN : 56;
        }

        /// <summary>
        /// With fresh set to true (first start), the panel opens collapsed. On a reopen after a
        /// reset or a mode change, it keeps its expansion state. The list is rebuilt from the
        /// current context every time. A surviving selection is matched again by Id in
        /// UpdateSafetyDetails.
        /// </summary>
        private void ShowSafetyFunctions(bool fresh)
        {
            SafetyFunctionsPanel.Visibility = Visibility.Visible;
            if (fresh) SafetyFunctionsToggle.IsChecked = false;
            UpdateSafetyExpansion();
            _safetyList.Children.Clear();
            _safetyButtons.Clear();
            var context = GateController.SafetyContext(DiagramCanvas);
            // A null context gives null > 0, which is false, so both a missing context and an
            // empty function list lead to the "Unavailable" text.
            if (context?.Functions.Count > 0)
            {
                foreach (var sf in context.Functions)
                {
                    var content = new StackPanel();
                    content.Children.Add(new TextBlock
                    {
                        Text = sf.Code, FontWeight = FontWeights.SemiBold, FontSize = 14,
                        TextWrapping = TextWrapping.Wrap
                    });
                    content.Children.Add(new TextBlock
                    {
                        Text = sf.Name, FontSize = 12, TextWrapping = TextWrapping.Wrap,
                        Margin = new Thickness(0, 3, 0, 0)
                    });
                    // Ambiguous functions are disabled, and their tooltip is replaced below.
                    // ShowOnDisabled lets that tooltip still appear on hover.
                    var button = new ToggleButton
                    {
                        Content = content, Style = _simulatorStyle,
                        HorizontalContentAlignment = HorizontalAlignment.Stretch,
                        Padding = new Thickness(10, 9, 10, 9),
                        Margin = new Thickness(0, 0, 3, 7), ToolTip = sf.Id, IsEnabled = !sf.Ambiguous
                    };
                    // Blank parts are dropped from the accessible name. An Id "SF1", a blank Code
                    // and the Name "Stop" give "SF1 Stop".
                    AutomationProperties.SetName(button, string.Join(" ",
                        new[] { sf.Id, sf.Code, sf.Name }.Where(s => !string.IsNullOrWhiteSpace(s))));
                    if (sf.Ambiguous) button.ToolTip = SafetyText("Ambiguous");
                    ToolTipService.SetShowOnDisabled(button, true);
                    _safetyButtons.Add(button, sf);
                    // Clicking the function that is already selected (same Id) passes null, which
                    // clears the selection.
                    button.Click += (_, _) => SelectSafetyFunction(
                        SelectedSafetyFunction?.Id == sf.Id ? null : sf);
                    _safetyList.Children.Add(button);
                }
            }
            else _safetyList.Children.Add(new TextBlock
            {
                Text = SafetyText("Unavailable"), TextWrapping = TextWrapping.Wrap,
                Margin = new Thickness(3)
            });
            UpdateSafetyDetails();
        }

        /// <summary>
        /// Does nothing while no session runs or for an ambiguous function, and accepts null to
        /// clear. Otherwise it pushes the Id to the binding, updates the texts, and redraws the
        /// values with manual set to false, so the status line is left unchanged.
        /// </summary>
        internal void SelectSafetyFunction(SafetyFunction sf)
        {
            if (SimulatorModel == null || sf?.Ambiguous == true) return;
            SelectedSafetyFunction = sf;
            _simulatorBinding?.SetSafetyFocus(sf?.Id);
            UpdateSafetyDetails();
            RefreshSimulatorValues(false);
        }

        /// <summary>
        /// Buttons are matched by Id, not by reference, so a selection that survives a list rebuild
        /// still marks the new button. Every button is re-bound on each call because a toggle flips
        /// its own IsChecked when clicked.
        /// </summary>
        private void UpdateSafetyDetails()
        {
            foreach (var entry in _safetyButtons)
            {
                var active = entry.Value.Id == SelectedSafetyFunction?.Id;
                entry.Key.IsChecked = active;
                ThemeManager.Bind(entry.Key, Control.BackgroundProperty,
                    active ? "AccentFill" : "Control");
                ThemeManager.Bind(entry.Key, Control.BorderBrushProperty,
                    active ? "SelectionInk" : "Border");
                ThemeManager.Bind(entry.Key, Control.ForegroundProperty, "Text");
            }
            _safetyDescription.Text = SelectedSafetyFunction?.Description ?? SafetyText("Choose");
            // The hint appears when at least one simulation expression of the canvas contributes
            // to the selected Id. If none does, the note says so instead, and it stays empty while
            // nothing is selected.
            var contribution = SelectedSafetyFunction != null &&
                GateController.SimulationExpressions(DiagramCanvas).Any(expression =>
                    GateController.SafetyContext(DiagramCanvas)?.HasContribution(expression,
                        SelectedSafetyFunction.Id) == true);
            _safetyFocusNote.Text = SelectedSafetyFunction == null ? "" :
                contribution ? SafetyText("FocusHint") : SafetyText("NoContribution");
        }

        /// <summary>
        /// The null check covers calls made before InitializeSafetyFunctions has built the panel.
        /// The selection is cleared here, so the next start begins with none.
        /// </summary>
        private void HideSafetyFunctions()
        {
            if (SafetyFunctionsPanel == null) return;
            SafetyFunctionsPanel.Visibility = Visibility.Collapsed;
            SelectedSafetyFunction = null;
            _safetyButtons.Clear();
            _safetyList.Children.Clear();
        }
    }
}
