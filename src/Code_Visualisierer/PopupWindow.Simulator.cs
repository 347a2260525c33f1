/*
 * Adds the simulator to the diagram window: a toggle button, a bar under the toolbar with input
 * mode, input list, reset, status and output chips, and a filterable side list of input switches.
 * StartSimulatorAsync builds a SimulatorSession from the canvas expressions and a
 * SimulatorViewBinding that drives the wires on the canvas. It shows the bars, builds the input
 * rows and then searches for a start assignment on a worker thread. StopSimulator undoes all of
 * this. Only the latest search may write results: the _simulatorGeneration counter and the
 * cancellation source reject older ones. The binding calls back into RefreshSimulatorValues(true)
 * after manual changes, and into StopSimulator.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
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
    /// Window UI for the evaluator. SimulatorSession owns the input state, and
    /// SimulatorViewBinding keeps the WPF canvas synchronised with it.
    /// </summary>
    public partial class PopupWindow
    {
        /// <summary>
        /// Maps each session input to its toggle in the side list. BuildSimulatorInputs rebuilds it
        /// and RefreshSimulatorValues reads it.
        /// </summary>
        private readonly Dictionary<SimulatorInput, ToggleButton> _simulatorButtons = new();
        /// <summary>
        /// Starts as a completed task, so awaiting it before any start returns at once. Afterwards
        /// it is the task of the latest start.
        /// </summary>
        internal Task SimulatorInitialization { get; private set; } = Task.CompletedTask;

        internal ToggleButton SimulatorButton { get; private set; }
        internal RadioButton SimulatorModeShared { get; private set; }
        internal RadioButton SimulatorModeIndependent { get; private set; }
        internal Button SimulatorReset { get; private set; }
        internal ToggleButton SimulatorInputList { get; private set; }
        internal TextBlock SimulatorStatus { get; private set; }
        internal SimulatorSession SimulatorModel { get; private set; }

        /// <summary>
        /// Keys are prefixed, so "Reset" looks up "SimulatorReset".
        /// </summary>
        private static string SimText(string key) => LanguageHelper.GetStringFromTranslation("Simulator" + key);
        private static TextBlock SimLabel(string text) => new()
        {
            Text = text, VerticalAlignment = VerticalAlignment.Center, Margin = new Thickness(0, 0, 6, 0)
        };

        /// <summary>
        /// Called once from the constructor, after the XAML content and ViewButtons exist. It
        /// restructures the root grid and also builds the safety panel.
        /// </summary>
        private void InitializeSimulator()
        {
            var resources = new ResourceDictionary
            {
                Source = new Uri("/Code_Visualisierer;component/Simulation/SimulatorStyles.xaml",
                    UriKind.Relative)
            };
            // The casts throw if the resource dictionary lacks these keys. Both styles must be set
            // before InitializeSafetyFunctions below uses _simulatorStyle.
            _simulatorStyle = (Style)resources["SimulatorToggle"];
            _simulatorWireStyle = (Style)resources["SimulatorWireSwitch"];

            SimulatorButton = new ToggleButton
            {
                Style = _simulatorStyle, MinWidth = 108,
                Padding = new Thickness(10, 6, 10, 6), Margin = new Thickness(0, 0, 8, 0),
                ToolTip = SimText("ButtonHint")
            };
            SetSimulatorButton(false);
            ViewButtons.Children.Insert(0, SimulatorButton);
            // Checking the button starts a session and unchecking it stops one. SetSimulatorButton
            // keeps IsChecked in line when a stop comes from code.
            SimulatorButton.Click += async (_, _) =>
            {
                if (SimulatorButton.IsChecked == true) await StartSimulatorAsync();
                else StopSimulator();
            };

            // A new auto-height row at index 1 receives the simulator bar. The diagram scroll
            // viewer moves into column 1 of a three-column main area in row 2: safety panel on the
            // left, side list on the right.
            var root = (Grid)Content;
            root.RowDefinitions.Insert(1, new RowDefinition { Height = GridLength.Auto });
            root.Children.Remove(DiagramScrollViewer);
            Grid.SetRow(DiagramScrollViewer, 0);
            var mainArea = new Grid();
            mainArea.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
            mainArea.ColumnDefinitions.Add(new ColumnDefinition());
            mainArea.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
            Grid.SetColumn(DiagramScrollViewer, 1);
            mainArea.Children.Add(DiagramScrollViewer);
            Grid.SetRow(mainArea, 2);
            root.Children.Add(mainArea);
            InitializeSafetyFunctions(mainArea);

            var bar = new WrapPanel { VerticalAlignment = VerticalAlignment.Center };
            bar.Children.Add(new TextBlock
            {
                Text = "ACTIVE HIGH", FontWeight = FontWeights.SemiBold,
                Margin = new Thickness(0, 0, 14, 0), VerticalAlignment = VerticalAlignment.Center
            });
            var mode = new StackPanel { Orientation = Orientation.Horizontal, Margin = new Thickness(0, 3, 12, 3) };
            mode.Children.Add(SimLabel(SimText("Inputs") + ":"));
            var switchRow = new StackPanel { Orientation = Orientation.Horizontal };
            // Both radio buttons share one group, so checking one clears the other. Shared starts
            // checked, so the first session uses shared inputs.
            SimulatorModeShared = new RadioButton
            {
                Content = SimText("ModeShared"), GroupName = "SimulatorInputs", IsChecked = true,
                Style = (Style)resources["SimulatorModeLeft"], ToolTip = SimText("ModeHint")
            };
            SimulatorModeIndependent = new RadioButton
            {
                Content = SimText("ModeIndependent"), GroupName = "SimulatorInputs",
                Style = (Style)resources["SimulatorModeRight"], ToolTip = SimText("ModeHint")
            };
            switchRow.Children.Add(SimulatorModeShared);
            switchRow.Children.Add(SimulatorModeIndependent);
            mode.Children.Add(switchRow);
            bar.Children.Add(mode);

            SimulatorInputList = new ToggleButton
            {
                Style = _simulatorStyle, Content = SimText("InputList"),
                Padding = new Thickness(10, 4, 10, 4), Margin = new Thickness(0, 3, 12, 3),
                Background = Brushes.White, BorderBrush = Brushes.LightSteelBlue
            };
            ThemeManager.Bind(SimulatorInputList, Control.BackgroundProperty, "Surface");
            ThemeManager.Bind(SimulatorInputList, Control.BorderBrushProperty, "Border");
            ThemeManager.Bind(SimulatorInputList, Control.ForegroundProperty, "Text");
            // The side list appears and disappears directly with the toggle.
            // StartSimulatorCoreAsync applies the same rule when a session opens.
            SimulatorInputList.Click += (_, _) => _simulatorSide.Visibility =
                SimulatorInputList.IsChecked == true ? Visibility.Visible : Visibility.Collapsed;
            bar.Children.Add(SimulatorInputList);

            SimulatorReset = new Button
            {
                Content = SimText("Reset"), ToolTip = SimText("ResetHint"),
                Padding = new Thickness(10, 4, 10, 4), Margin = new Thickness(0, 3, 12, 3)
            };
            // Reset builds a new session and searches again. Because a session already exists, the
            // start counts as a reopen, and the list toggle and safety expansion keep their state.
            SimulatorReset.Click += async (_, _) => await StartSimulatorAsync();
            bar.Children.Add(SimulatorReset);
            bar.Children.Add(SimLabel(SimText("Legend")));
            SimulatorStatus = new TextBlock
            {
                TextWrapping = TextWrapping.Wrap, FontSize = 11,
                Margin = new Thickness(0, 5, 0, 0), Foreground = Brushes.DimGray
            };
            ThemeManager.Bind(SimulatorStatus, TextBlock.ForegroundProperty, "Muted");
            _simulatorOutputs = new WrapPanel { Margin = new Thickness(0, 5, 0, 0) };
            var barText = new StackPanel();
            barText.Children.Add(bar);
            barText.Children.Add(SimulatorStatus);
            barText.Children.Add(_simulatorOutputs);
            _simulatorBar = new Border
            {
                Child = barText, Background = new SolidColorBrush(Color.FromRgb(243, 247, 250)),
                BorderBrush = Brushes.LightSteelBlue, BorderThickness = new Thickness(1),
                CornerRadius = new CornerRadius(8), Padding = new Thickness(9),
                Margin = new Thickness(5, 0, 5, 5), Visibility = Visibility.Collapsed
            };
            ThemeManager.Bind(_simulatorBar, Border.BackgroundProperty, "Surface");
            ThemeManager.Bind(_simulatorBar, Border.BorderBrushProperty, "Border");
            Grid.SetRow(_simulatorBar, 1);
            root.Children.Add(_simulatorBar);

            var side = new Grid();
            side.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            side.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            side.RowDefinitions.Add(new RowDefinition());
            side.Children.Add(new TextBlock
            {
                Text = SimText("Inputs"), FontWeight = FontWeights.SemiBold, Margin = new Thickness(0, 0, 0, 8)
            });
            var filtering = new Grid { Margin = new Thickness(0, 0, 0, 8) };
            // The right padding of 28 keeps typed text clear of the 23 px clear button that shares
            // this grid cell.
            _simulatorFilter = new TextBox { MinHeight = 25, ToolTip = SimText("Search"), Padding = new Thickness(3, 2, 28, 2) };
            filtering.Children.Add(_simulatorFilter);
            // The placeholder ignores hit testing so that clicks fall through to the text box
            // beneath it.
            var placeholder = new TextBlock
            {
                Text = SimText("Search"), Foreground = Brushes.Gray,
                Margin = new Thickness(5, 0, 28, 0), VerticalAlignment = VerticalAlignment.Center,
                IsHitTestVisible = false
            };
            filtering.Children.Add(placeholder);
            ThemeManager.Bind(placeholder, TextBlock.ForegroundProperty, "Muted");
            var clear = new Button
            {
                Content = "×", Width = 23, Margin = new Thickness(1), HorizontalAlignment = HorizontalAlignment.Right,
                ToolTip = SimText("ClearSearch"), Visibility = Visibility.Collapsed
            };
            filtering.Children.Add(clear);
            // Clearing the text raises TextChanged, which hides the button again and rebuilds the
            // full list. Focus returns to the box for further typing.
            clear.Click += (_, _) =>
            {
                _simulatorFilter.Clear();
                _simulatorFilter.Focus();
            };
            Grid.SetRow(filtering, 1);
            side.Children.Add(filtering);
            _simulatorInputs = new StackPanel();
            var scroll = new ScrollViewer
            {
                Content = _simulatorInputs, VerticalScrollBarVisibility = ScrollBarVisibility.Auto,
                HorizontalScrollBarVisibility = ScrollBarVisibility.Disabled
            };
            Grid.SetRow(scroll, 2);
            side.Children.Add(scroll);
            _simulatorSide = new Border
            {
                Child = side, Width = 250, Padding = new Thickness(10), Margin = new Thickness(5, 0, 5, 5),
                Background = Brushes.White, BorderBrush = Brushes.LightSteelBlue,
                BorderThickness = new Thickness(1), CornerRadius = new CornerRadius(8), Visibility = Visibility.Collapsed
            };
            ThemeManager.Bind(_simulatorSide, Border.BackgroundProperty, "Surface");
            ThemeManager.Bind(_simulatorSide, Border.BorderBrushProperty, "Border");
            Grid.SetColumn(_simulatorSide, 2);
            mainArea.Children.Add(_simulatorSide);

            // Every edit toggles the placeholder and clear button and rebuilds the input rows with
            // the new filter.
            _simulatorFilter.TextChanged += (_, _) =>
            {
                var empty = _simulatorFilter.Text.Length == 0;
                placeholder.Visibility = empty ? Visibility.Visible : Visibility.Collapsed;
                clear.Visibility = empty ? Visibility.Collapsed : Visibility.Visible;
                BuildSimulatorInputs();
            };
            // A mode switch restarts only a running session whose mode differs. With no session,
            // the pattern fails and the next start reads the radio buttons.
            SimulatorModeShared.Checked += async (_, _) =>
            {
                if (SimulatorModel is { SharedInputs: false }) await StartSimulatorAsync();
            };
            SimulatorModeIndependent.Checked += async (_, _) =>
            {
                if (SimulatorModel is { SharedInputs: true }) await StartSimulatorAsync();
            };
            // Closing the window cancels any pending search and releases the binding.
            Closed += (_, _) => StopSimulator();
        }

        /// <summary>
        /// Sets IsChecked as well as the look, so a stop triggered from code unchecks the button
        /// too.
        /// </summary>
        private void SetSimulatorButton(bool active)
        {
            SimulatorButton.IsChecked = active;
            SimulatorButton.Content = SimText(active ? "ButtonOn" : "Button");
            ThemeManager.Bind(SimulatorButton, Control.BackgroundProperty,
                active ? "AccentFill" : "Control");
            ThemeManager.Bind(SimulatorButton, Control.ForegroundProperty, active ? "AccentInk" : "Text");
            ThemeManager.Bind(SimulatorButton, Control.BorderBrushProperty, "Border");
        }

        /// <summary>
        /// The task is stored before it is returned, so other code can await the most recent start
        /// through SimulatorInitialization.
        /// </summary>
        internal Task StartSimulatorAsync()
        {
            SimulatorInitialization = StartSimulatorCoreAsync();
            return SimulatorInitialization;
        }

        /// <summary>
        /// The previous search is cancelled first so its result cannot land on the new session. A
        /// canvas without expressions stops the simulator instead.
        /// </summary>
        private async Task StartSimulatorCoreAsync()
        {
            CancelSimulatorSearch();
            var expressions = GateController.SimulationExpressions(DiagramCanvas);
            if (expressions.Count == 0) { StopSimulator(); return; }
            // This is true when a session already runs, as for reset or a mode switch, and then
            // the user's list and panel choices are kept.
            var reopening = SimulatorModel != null;
            SimulatorModel = new SimulatorSession(expressions, SimulatorModeShared.IsChecked == true);
            _simulatorBinding = new SimulatorViewBinding(
                DiagramCanvas, SimulatorModel, _simulatorWireStyle,
                () => RefreshSimulatorValues(true), StopSimulator);
            SetSimulatorButton(true);
            _simulatorBar.Visibility = Visibility.Visible;
            // Only on a first start is the input list opened by default, and only for a wide
            // window. A width of 1024 shows it, and 700 hides it.
            if (!reopening) SimulatorInputList.IsChecked = Width >= 800;
            _simulatorSide.Visibility = SimulatorInputList.IsChecked == true ? Visibility.Visible : Visibility.Collapsed;
            ShowSafetyFunctions(!reopening);
            // A selection survives a reopen, so its focus is passed to the new binding.
            _simulatorBinding.SetSafetyFocus(SelectedSafetyFunction?.Id);
            BuildSimulatorInputs();
            // The search runs last, after the inputs exist, so that its busy state can disable
            // them.
            await SearchSimulatorHighAsync();
        }

        /// <summary>
        /// The generation is raised before cancelling. A search that finishes without ever seeing
        /// the token still finds that its captured generation is out of date.
        /// </summary>
        private void CancelSimulatorSearch()
        {
            _simulatorGeneration++;
            _simulatorCancellation?.Cancel();
            _simulatorCancellation?.Dispose();
            _simulatorCancellation = null;
        }

        /// <summary>
        /// Any search is cancelled before the session is dropped. The return after clearing the
        /// model covers calls made before InitializeSimulator has built the bar and side list.
        /// </summary>
        internal void StopSimulator()
        {
            CancelSimulatorSearch();
            _simulatorBinding?.Stop();
            _simulatorBinding = null;
            SimulatorModel = null;
            if (_simulatorSide == null) return;
            _simulatorSide.Visibility = Visibility.Collapsed;
            _simulatorBar.Visibility = Visibility.Collapsed;
            HideSafetyFunctions();
            _simulatorInputs.Children.Clear();
            _simulatorButtons.Clear();
            _simulatorOutputs.Children.Clear();
            SetSimulatorButton(false);
        }

        /// <summary>
        /// Blocks reset and the input list while a search runs. The binding's Enabled flag is set
        /// to match and the binding refreshed, so the canvas shows the change at once.
        /// </summary>
        private void SetSimulatorBusy(bool busy)
        {
            SimulatorReset.IsEnabled = !busy;
            _simulatorInputs.IsEnabled = !busy;
            if (_simulatorBinding != null)
            {
                _simulatorBinding.Enabled = !busy;
                _simulatorBinding.Refresh();
            }
        }

        /// <summary>
        /// Runs FindHighStart on a worker thread with a fresh token and the current generation.
        /// After the await, the result is dropped if the token was cancelled, the generation moved
        /// on, or the session was replaced. Otherwise the start values are applied, the canvas and
        /// list are refreshed, and the outcome is written to the status line.
        /// </summary>
        private async Task SearchSimulatorHighAsync()
        {
            if (SimulatorModel is not { } model) return;
            CancelSimulatorSearch();
            var cancel = _simulatorCancellation = new System.Threading.CancellationTokenSource();
            var generation = _simulatorGeneration;
            SetSimulatorBusy(true);
            SimulatorStatus.Text = SimText("Searching");
            ThemeManager.Bind(SimulatorStatus, TextBlock.ForegroundProperty, "Muted");
            try
            {
                // If the token is already cancelled, Task.Run throws OperationCanceledException,
                // which the first catch below swallows.
                var start = await Task.Run(() => model.FindHighStart(null, cancel.Token), cancel.Token);
                if (cancel.IsCancellationRequested || generation != _simulatorGeneration ||
                    SimulatorModel != model) return;
                model.Apply(start);
                _simulatorBinding.Refresh();
                RefreshSimulatorValues(false);
                ThemeManager.Bind(SimulatorStatus, TextBlock.ForegroundProperty,
                    start.Outcome == SimulatorSearchOutcome.Satisfiable ? "High" : "Warning");
                // Satisfiable reports ready, and SearchLimit means the search stopped before finding a
                // start. Otherwise the status lists the outputs that can never be high by name, or
                // names the fallback output of the conflict (empty when there is none).
                SimulatorStatus.Text = start.Outcome == SimulatorSearchOutcome.Satisfiable ? SimText("Ready") :
                    start.Outcome == SimulatorSearchOutcome.SearchLimit ? SimText("Limit") :
                    start.ImpossibleOutputs.Count > 0
                        ? string.Format(SimText("Impossible"), string.Join(", ",
                            start.ImpossibleOutputs.Select(index => model.Circuits[index].OutputName)))
                        : string.Format(SimText("Conflict"), start.FallbackOutput.HasValue
                            ? model.Circuits[start.FallbackOutput.Value].OutputName : "");
            }
            catch (OperationCanceledException) { /* A newer setup owns the status text. */ }
            catch (Exception exception)
            {
                // Only the current search may show its error. A failure from a superseded search
                // is ignored.
                if (generation == _simulatorGeneration)
                {
                    SimulatorStatus.Text = string.Format(SimText("Error"), exception.Message);
                    ThemeManager.Bind(SimulatorStatus, TextBlock.ForegroundProperty, "Low");
                }
            }
            finally
            {
                // Only a search that is still current releases the busy state. A newer search or a
                // stop has already set the UI itself.
                if (generation == _simulatorGeneration && SimulatorModel == model)
                    SetSimulatorBusy(false);
            }
        }

        /// <summary>
        /// Rebuilds every input row from the session. Inputs are sorted by scope, then by name
        /// ignoring case, with an ordinal tie-break, so "a" and "A" always keep one fixed order. A
        /// filter that is not blank keeps names containing it in any case. In independent mode, a
        /// header with the circuit's output name opens each new scope. Because scope starts as
        /// null, the first visible input always gets a header.
        /// </summary>
        private void BuildSimulatorInputs()
        {
            if (SimulatorModel == null) return;
            _simulatorInputs.Children.Clear();
            _simulatorButtons.Clear();
            int? scope = null;
            var filter = _simulatorFilter.Text;
            foreach (var input in SimulatorModel.Values.Keys.OrderBy(key => key.Scope)
                         .ThenBy(key => key.Name, StringComparer.OrdinalIgnoreCase)
                         .ThenBy(key => key.Name, StringComparer.Ordinal))
            {
                if (!string.IsNullOrWhiteSpace(filter) &&
                    !input.Name.Contains(filter, StringComparison.CurrentCultureIgnoreCase)) continue;
                if (!SimulatorModel.SharedInputs && scope != input.Scope)
                {
                    scope = input.Scope;
                    _simulatorInputs.Children.Add(new TextBlock
                    {
                        Text = SimulatorModel.Circuits[input.Scope].OutputName,
                        FontWeight = FontWeights.SemiBold, TextWrapping = TextWrapping.Wrap,
                        Margin = new Thickness(0, 8, 0, 5)
                    });
                }
                var row = new Grid { Margin = new Thickness(0, 3, 0, 3) };
                row.ColumnDefinitions.Add(new ColumnDefinition());
                row.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
                row.Children.Add(new TextBlock
                {
                    Text = input.Name, TextWrapping = TextWrapping.Wrap,
                    VerticalAlignment = VerticalAlignment.Center, Margin = new Thickness(0, 0, 7, 0),
                    ToolTip = input.Name
                });
                var button = new ToggleButton
                {
                    Style = _simulatorStyle, Width = 65, Height = 27, FontSize = 11,
                    ToolTip = input.Name
                };
                Grid.SetColumn(button, 1);
                row.Children.Add(button);
                // The toggle is routed through the binding, which changes the value and redraws. A
                // negative scope is passed as 0.
                button.Click += (_, _) => _simulatorBinding?.Toggle(input.Scope < 0 ? 0 : input.Scope, input.Name);
                _simulatorButtons.Add(input, button);
                _simulatorInputs.Children.Add(row);
            }
            // Newly built buttons start without state, so they get the current values and enabled
            // state right away.
            RefreshSimulatorValues(false);
        }

        /// <summary>
        /// A true manual comes from the binding after a user change and sets the status to
        /// "Manual". Each input button gets its value and is enabled only when the binding counts
        /// the input as relevant, which is never while no binding exists. The output chips are
        /// rebuilt on every call from a fresh evaluation of each circuit. A chip is dimmed to 0.4
        /// when a safety function is selected and its expression does not contribute to it.
        /// </summary>
        private void RefreshSimulatorValues(bool manual)
        {
            if (SimulatorModel == null) return;
            foreach (var entry in _simulatorButtons)
            {
                var value = SimulatorModel.Values[entry.Key];
                SimulatorPalette.State(entry.Value, value);
                entry.Value.Content = value ? "1 HIGH" : "0 LOW";
                entry.Value.IsEnabled = _simulatorBinding?.IsInputRelevant(entry.Key) == true;
            }
            _simulatorOutputs.Children.Clear();
            foreach (var circuit in SimulatorModel.Circuits)
            {
                var value = SimulatorModel.Evaluate(circuit.Root, circuit.Index);
                _simulatorOutputs.Children.Add(new Border
                {
                    Opacity = SelectedSafetyFunction == null || GateController.SafetyContext(DiagramCanvas)
                        ?.HasContribution(SimulatorModel.Expressions[circuit.Index], SelectedSafetyFunction.Id) == true ? 1 : .4,
                    CornerRadius = new CornerRadius(10),
                    Padding = new Thickness(8, 3, 8, 3),
                    Margin = new Thickness(0, 0, 7, 0),
                    Background = value ? SimulatorPalette.HighFill : SimulatorPalette.LowFill,
                    Child = new TextBlock
                    {
                        Text = circuit.OutputName + "  " + (value ? "1 HIGH" : "0 LOW"), MaxWidth = 250,
                        TextWrapping = TextWrapping.Wrap,
                        Foreground = value ? SimulatorPalette.High : SimulatorPalette.Low
                    }
                });
            }
            if (manual)
            {
                SimulatorStatus.Text = SimText("Manual");
                ThemeManager.Bind(SimulatorStatus, TextBlock.ForegroundProperty, "Muted");
            }
        }
    }
}
