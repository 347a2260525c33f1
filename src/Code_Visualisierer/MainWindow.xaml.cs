/*
 * Hosts the main window: it takes an Excel workbook path from the command line or a file dialog,
 * turns it into a list of logic expressions, and lets the user draw, save or copy those
 * expressions. OnProcessClick passes the path, a sheet name and three checkbox flags to the
 * LogicExpressionController and binds the result to OutputListBox. The draw, save and copy
 * handlers read back each entry's ToString text. The draw handlers hand that text to the
 * GateController together with the logic controller's SafetyContext. Language and theme changes
 * both end in UpdateUIText or UpdateThemeButton, which rewrite the visible labels.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Linq;
using Microsoft.Win32;
using Parser_Zeichner.Helpers;
using Parser_Zeichner.Logging;
using System.Diagnostics;
using System.IO;
using System.Windows.Automation;
using System.Windows.Controls;
using Parser_Zeichner.Views;  // Namespace von DisclaimerWindow
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Globalization;
using Code_Visualisierer.Resources;
using Code_Visualisierer.Helpers;   // ThemeManager.

namespace Code_Visualisierer
{
    public partial class MainWindow : Window
    {
        /// <summary>
        /// Receives the collected expression strings in the draw handlers and does the drawing.
        /// </summary>
        private readonly GateController _controller;
        /// <summary>
        /// Turns the workbook into expressions. Its SafetyContext is passed along on every draw
        /// call, so both controllers must live as long as the window.
        /// </summary>
        private readonly Controllers.LogicExpressionController _logicController;
        /// <summary>
        /// Null until a command-line argument or the upload dialog sets it. OnProcessClick refuses
        /// to run while it is null or empty.
        /// </summary>
        private string? filePath;


        public MainWindow()
        {
            InitializeComponent();
            // Registers UpdateThemeButton with ThemeManager, so the theme controls of this window
            // are refreshed through the same method that UpdateUIText calls.
            ThemeManager.Attach(this, UpdateThemeButton);
            _controller = new GateController();
            _logicController = new Controllers.LogicExpressionController();
        }

        /// <summary>
        /// Command-line start. args[0] is the workbook that gets processed and args[1], if given, is
        /// only the text shown in the path box; without it the box shows args[0]. The upload
        /// button is hidden so that the given path cannot be replaced.
        /// </summary>
        public MainWindow(string[] args)
        {
            InitializeComponent();
            ThemeManager.Attach(this, UpdateThemeButton);
            // BetriebsartCheckBox_Tooltip sollte etwas schneller hoch kommen.
            ToolTipService.SetInitialShowDelay(this.BetriebsartCheckBox, 100);

            _controller = new GateController();
            _logicController = new Controllers.LogicExpressionController();

            // With no arguments this constructor differs from the parameterless one only in the
            // shorter tooltip delay.
            if (args.Length > 0)
            {
                filePath = args[0];
                ProjectPathTextBox.Text = args.Length > 1 ? args[1] : args[0];
                // Hidden rather than Collapsed, so the button keeps its layout space while the
                // command-line path stays fixed.
                OpenProjectBtn.Visibility = Visibility.Hidden;
            }
        }
        

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // Matches each ComboBoxItem's Tag, lowercased, against the active code, so a Tag of
            // "DE" still selects when the code is "de".
            string current = LanguageHelper.ActiveLanguageCode; // aktuell geladener Code
            // Item anhand Tag-Prefix wählen (z. B. de → “de”,  en → “en-GB”)
            foreach (ComboBoxItem item in LangComboBox.Items)
            {
                if ((item.Tag as string)?.ToLower() == current)
                {
                    LangComboBox.SelectedItem = item;
                    break;
                }
            }

            // UI-Texte initial setzen
            UpdateUIText();
            // Runs after the first UpdateUIText. Its selection can then switch the culture again
            // through OnLanguageChanged.
            LoadLanguages();
        }

        // =============================================================================================
        // Button-Events Input-Bereich
        // =============================================================================================
        private void OnUploadClick(object sender, RoutedEventArgs e)
        {
            // Öffne einen Dateidialog, um eine Excel-Datei auszuwählen
            OpenFileDialog openFileDialog = new OpenFileDialog
            {
                Filter = "Excel files (*.xlsx)|*.xlsx"
            };

            // ShowDialog returns bool?. Only an explicit true from OK changes filePath, so
            // cancelling keeps the previous path.
            if (openFileDialog.ShowDialog() == true)
            {
                filePath = openFileDialog.FileName;
                ProjectPathTextBox.Text = filePath;
            }
        }

        private void OnProcessClick(object sender, RoutedEventArgs e)
        {
            // Covers both a window opened without arguments and one where no file was ever picked.
            if (string.IsNullOrEmpty(filePath))
            {
                Logger.Instance.Log("Please upload an Excel file first.");
                MessageBox.Show("Please upload an Excel file first.");
                return;
            }
            var sheetName = MatrixCharacteristics.SheetName;
            try
            {
                // IsChecked is bool?, so comparing with true turns an indeterminate or unset
                // checkbox into false. The returned collection becomes the ListBox source, and
                // later handlers read its entries back through ToString.
                var logicExpressions = _logicController.ProcessExcelFile(
                                                            filePath,
                                                            sheetName,
                                                            BetriebsartCheckBox.IsChecked == true,
                                                            GruppierungMitBetriebsartCheckBox.IsChecked == true,
                                                            GruppierungMitPrioCheckBox.IsChecked == true);

                // Ergebnisse in der ListBox anzeigen
                OutputListBox.ItemsSource = logicExpressions;
            }
            catch (Exception ex)
            {
                // Only the message is logged. The stack trace is lost both here and in the dialog.
                Logger.Instance.Log(ex.Message);
                MessageBox.Show($"Error when processing the Excel file: {ex.Message}", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        // Handler der Sprache vom ComboBox
        private void OnLanguageChanged(object sender, SelectionChangedEventArgs e)
        {
            // Reacts only when the selected item is a LanguageItem, so a selection of another item
            // type or a cleared selection changes nothing.
            if (LangComboBox.SelectedItem is LanguageItem li)
            {
                // The "de" fallback applies only to a null Tag. An empty Tag is passed through
                // unchanged.
                LanguageHelper.ApplyCulture(li.Tag ?? "de");
                UpdateUIText();
            }
        }

        /// <summary>
        /// Aktualisiert alle UI-Elemente mit den Ressourcen-Texten.
        /// </summary>
        private void UpdateUIText()
        {
            // Every string is read after ApplyCulture in OnLanguageChanged, so this method must
            // run after the culture switch to show the new language.
            UpdateThemeButton();
            OpenProjectBtn.Content = Strings.OpenProjectBtn;
            BetriebsartCheckBox.Content = Strings.BetriebsartCheckBox;
            ProcessProjectBtn.Content = Strings.ProcessProjectBtn;
            HelpButton.Text = Strings.HelpButton;
            DisclaimerButton.Text = Strings.DisclaimerButton;
            DrawSelectionButton.Content = Strings.DrawSelectionButton;
            DrawAllButton.Content = Strings.DrawAllButton;
            SaveToButton.Content = Strings.SaveToButton;
            BetriebsartCheckBox_Tooltip.Text = Strings.BetriebsartCheckBox_Tooltip;
            CopyMenuItem.Header = Strings.CopySTToClipboard;
        }

        /// <summary>
        /// Flips the current IsDark state. Each click alternates between dark and light.
        /// </summary>
        private void ThemeButton_Click(object sender, RoutedEventArgs e) => ThemeManager.SetDark(!ThemeManager.IsDark, true);

        /// <summary>
        /// Actualizes the theme toggle button: the logo, the glyph, IsChecked, Tooltip and
        /// AutomationProperties.Name.
        /// </summary>
        private void UpdateThemeButton()
        {
            // Everything here depends only on ThemeManager.IsDark and the current translation, so
            // calling it again after a language change is enough to relabel the button.
            HeaderLogo.Source = EvnovikLogoDrawing.ForTheme(ThemeManager.IsDark);
            ThemeButton.IsChecked = ThemeManager.IsDark;
            ThemeButton.Content = ThemeManager.IsDark ? "☾" : "☀";

            // Gives screen readers a name that matches the shown glyph: "ThemeDark" for ☾ and
            // "ThemeLight" for ☀.
            AutomationProperties.SetName(ThemeButton,
                LanguageHelper.GetStringFromTranslation(
                    ThemeManager.IsDark ? "ThemeDark" : "ThemeLight"));

            ThemeButton.ToolTip = LanguageHelper.GetStringFromTranslation("ThemeToggleHint");
        }

        private void LoadLanguages()
        {
            var languages = new List<LanguageItem>
            {
                new() { Label = "[DE] Deutsch", Tag = "de" },
                new() { Label = "[EN] English", Tag = "en" },
            };

            LangComboBox.ItemsSource = languages;
            // Example: a UI culture of fr-FR yields "fr", which matches no Tag, so the list falls
            // back to languages[0], Deutsch.
            string active = CultureInfo.CurrentUICulture.TwoLetterISOLanguageName;
            LangComboBox.SelectedItem = languages.FirstOrDefault(l => l.Tag == active) ?? languages[0];
        }

        /// <summary>
        /// Label is the text shown in the combo box. Tag is the culture code handed to
        /// LanguageHelper.ApplyCulture.
        /// </summary>
        public class LanguageItem
        {
            public string Label { get; set; } = "";
            public string Tag { get; set; } = "";
            public string Icon { get; set; } = "";
        }

        // =============================================================================================
        // Button-Events Output-Bereich
        private void DrawSelection_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                List<string> expressions = new List<string>();
                foreach (var item in OutputListBox.SelectedItems)
                {
                    if (item != null)
                    {
                        // Collects the entries in the order SelectedItems yields them. This order
                        // can differ from their order in the list.
                        expressions.Add(item.ToString()!);
                    }
                }
                // Shows a message and skips the controller call entirely when nothing is selected.
                if (expressions.Count == 0)
                {
                    MessageBox.Show(this, LanguageHelper.GetStringFromTranslation("DrawSelection_NoSelecting_Message"),
                                    "Information", MessageBoxButton.OK, MessageBoxImage.Information);
                    return;
                }
                // Also used by DrawAll_Click. Parsing and drawing exceptions from the controller
                // land in the catch below.
                _controller.DrawMultipleLogicExpressions(expressions, _logicController.SafetyContext);
            }
            catch (Exception ex)
            {
                Logger.Instance.Log(ex.Message);
                MessageBox.Show($"Parsing or drawing errors: {ex.Message}", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }
        
        private void DrawAll_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Same collection as DrawSelection_Click, but over every list entry, whether
                // selected or not.
                var expressions = new List<string>();

                // Alle Einträge durchlaufen
                foreach (var item in OutputListBox.Items)
                {
                    if (item != null)
                    {
                        expressions.Add(item.ToString()!);
                    }
                }

                if (expressions.Count == 0)
                {
                    MessageBox.Show(this, LanguageHelper.GetStringFromTranslation("DrawAll_NoSelecting_Message"),
                                    "Information", MessageBoxButton.OK, MessageBoxImage.Information);
                    return;
                }
                _controller.DrawMultipleLogicExpressions(expressions, _logicController.SafetyContext);
            }
            catch (Exception ex)
            {
                Logger.Instance.Log(ex.Message);
                MessageBox.Show($"Parsing or drawing errors: {ex.Message}", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }      

        private void Save_Click(object sender, RoutedEventArgs e)
        {
            // Unlike the draw handlers, this method has no try/catch, so exceptions from
            // SaveWindow propagate.
            var expressions = new List<string>();

            // Alle Einträge durchlaufen
            foreach (var item in OutputListBox.Items)
            {
                if (item != null)
                {
                    expressions.Add(item.ToString()!);
                }
            }

            if (expressions.Count == 0)
            {
                MessageBox.Show("No expressions available for saving.");
                return;
            }

            // Setting Owner ties the modal dialog to this window. ShowDialog then blocks until it
            // is closed.
            var saveWindow = new SaveWindow(expressions)
            {
                Owner = this
            };
            saveWindow.ShowDialog();
        }

        private void Options_Click(object sender, RoutedEventArgs e)
        {
            MessageBox.Show(" Option-Funktion not yet implemented.");
        }

        private void Help_Click(object sender, RoutedEventArgs e)
        {
            MessageBox.Show("Hilfe-Funktion not yet implemented.");
        }

        private void Logging_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Holt den Dateipfad
                string logFilePath = Logger.Instance.LogFilePath;

                // UseShellExecute true lets the shell open the text file with its associated
                // program. Without it, Process.Start would try to run the file as an executable.
                if (File.Exists(logFilePath))
                {
                    // Öffnet die log.txt mit der Standardanwendung
                    Process.Start(new ProcessStartInfo
                    {
                        FileName = logFilePath,
                        UseShellExecute = true
                    });
                }
                else
                {
                    MessageBox.Show("The log file does not exist.", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show($"Error opening the log file: {ex.Message}",
                                "Error", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        private void Disclaimer_Click(object sender, RoutedEventArgs e)
        {
            var disclaimerWindow = new DisclaimerWindow();
            disclaimerWindow.ShowDialog();
        }

        private void BetriebsartCheckBox_Checked(object sender, RoutedEventArgs e)
        {
        }


        private void OutputListBox_KeyDown(object sender, KeyEventArgs e)
        {
            // ctrl+C hat automatisch nur den Output des Letzten Eintrags kopiert.
            //   --> Eigene Kopierfunktion bauen
            if ((Keyboard.Modifiers & ModifierKeys.Control) == ModifierKeys.Control && e.Key == Key.C)
            {
                var listBox = (ListBox)sender;
                if (listBox.SelectedItems == null || listBox.SelectedItems.Count == 0)
                    return;

                // Nur Text aus den ausgewählten Einträgen holen
                var textLines = listBox.SelectedItems
                                       .Cast<object>()
                                       .Select(o => o?.ToString()?.Trim('\r', '\n'))
                                       .Where(s => !string.IsNullOrWhiteSpace(s));

                string textToCopy = string.Join(Environment.NewLine, textLines);
                // Skips the clipboard when every selected entry was blank, so the previous
                // clipboard content stays.
                if (!string.IsNullOrEmpty(textToCopy))
                {
                    Clipboard.SetText(textToCopy);
                }
            }
        }

        private void CopyMenuItem_Click(object sender, RoutedEventArgs e)
        {

            if (OutputListBox.SelectedItems == null || OutputListBox.SelectedItems.Count == 0)
                return;

            // Nur Text aus den ausgewählten Einträgen holen
            var textLines = OutputListBox.SelectedItems
                                   .Cast<object>()
                                   .Select(o => o?.ToString()?.Trim('\r', '\n'))
                                   .Where(s => !string.IsNullOrWhiteSpace(s));

            string textToCopy = string.Join(Environment.NewLine, textLines);
            if (!string.IsNullOrEmpty(textToCopy))
            {
                Clipboard.SetText(textToCopy);
            }

        }

        private void ListBoxItem_PreviewMouseRightButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Marking the tunneling right-button event as handled keeps the ListBoxItem from
            // reacting to the press. In WPF that press would otherwise select the item, so the
            // current multi-selection survives for the copy menu.
            e.Handled = true;
        }
    }
}
