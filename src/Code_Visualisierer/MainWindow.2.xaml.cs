/*
 * Runs the main window. The user supplies an Excel workbook, either through the open dialog or as
 * the first command-line argument, and processes one fixed sheet through
 * LogicExpressionController. The resulting boolean expression strings are bound to OutputListBox.
 * The draw handlers pass selected or all list entries to GateController, and the save handler
 * hands all entries to SaveWindow. filePath links startup and upload to processing, and
 * OutputListBox links processing to drawing and saving. Processing and drawing errors are logged
 * and shown in message boxes, and captions are refreshed from the Strings resources whenever the
 * culture changes.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using Microsoft.Win32;
using Parser_Zeichner.Logging;
using Code_Visualisierer.Helpers;
using Parser_Zeichner.Views;
using Code_Visualisierer.Controllers;
using Code_Visualisierer.Resources;

namespace Code_Visualisierer
{
    public partial class MainWindow : Window
    {
        /// <summary>
        /// Entry bound to LangComboBox by LoadLanguages; Tag carries the two-letter culture code
        /// that OnLanguageChanged passes to LanguageHelper.ApplyCulture.
        /// </summary>
        public class LanguageItem
        {
            public string Label { get; set; } = "";
            public string Tag { get; set; } = "";
            public string Icon { get; set; } = "";
        }

        /// <summary>
        /// Draws lists of expression strings; used by both draw handlers.
        /// </summary>
        private readonly GateController _controller;
        /// <summary>
        /// Reads the workbook and produces the expression strings shown in OutputListBox.
        /// </summary>
        private readonly LogicExpressionController _logicController;
        /// <summary>
        /// Workbook path read by OnProcessClick; it stays null until a command-line argument or the
        /// open dialog sets it.
        /// </summary>
        private string filePath;

        /// <summary>
        /// Leaves filePath unset and skips the tooltip delay, so processing needs an upload first.
        /// </summary>
        public MainWindow()
        {
            InitializeComponent();
            _controller = new GateController();
            _logicController = new LogicExpressionController();
        }
        /// <summary>
        /// With arguments, args[0] is the workbook that gets processed, while the text box shows
        /// args[1] if present, e.g. {"a.xlsx", "Project X"} displays "Project X" but reads a.xlsx.
        /// The open button is hidden so the dialog cannot replace that path.
        /// </summary>
        public MainWindow(string[] args)
        {
            InitializeComponent();
            // The delay is in milliseconds, so the operating-mode tooltip appears after 100 ms.
            ToolTipService.SetInitialShowDelay(BetriebsartCheckBox, 100);
            _controller = new GateController();
            _logicController = new LogicExpressionController();
            if (args.Length > 0)
            {
                filePath = args[0];
                ProjectPathTextBox.Text = args.Length > 1 ? args[1] : args[0];
                OpenProjectBtn.Visibility = Visibility.Hidden;
            }
        }

        /// <summary>
        /// Preselects the combo box item whose Tag matches the active code, then refreshes
        /// captions, and only afterwards binds the LanguageItem list, which selects again by exact
        /// Tag.
        /// </summary>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            string regCode = LanguageHelper.ActiveLanguageCode;

            foreach (ComboBoxItem item in LangComboBox.Items)
            {
                // Only the tag is lowercased, and a non-string Tag becomes null and never matches.
                if ((item.Tag as string)?.ToLower() == regCode)
                {
                    LangComboBox.SelectedItem = item;
                    break;
                }
            }

            UpdateUIText();
            LoadLanguages();
        }

        /// <summary>
        /// Only .xlsx files are offered; cancelling keeps the previous filePath and text.
        /// </summary>
        private void OnUploadClick(object sender, RoutedEventArgs e)
        {
            var openFileDialog = new OpenFileDialog
            {
                Filter = "Excel files (*.xlsx)|*.xlsx"
            };

            if (openFileDialog.ShowDialog() == true)
            {
                filePath = openFileDialog.FileName;
                ProjectPathTextBox.Text = filePath;
            }
        }

        /// <summary>
        /// Passes the three checkbox states with the fixed sheet name to the controller and binds
        /// the returned list, which the draw and save handlers then read.
        /// </summary>
        private void OnProcessClick(object sender, RoutedEventArgs e)
        {
            if (string.IsNullOrEmpty(filePath))
            {
                Logger.Instance.Log("Please upload an Excel file first.");
                MessageBox.Show("Please upload an Excel file first.");
                return;
            }
            // The sheet name is fixed rather than chosen by the user.
            string sheetName = "B4 Matrix C+E";

            try
            {
                List<string> booleanExpressions;

                // IsChecked is a nullable bool, so comparing with true turns an indeterminate or
                // null state into false.
                booleanExpressions = _logicController.ProcessExcelFile(
                    filePath,
                    sheetName,
                    BetriebsartCheckBox.IsChecked == true,
                    GruppierungMitBetriebsartCheckBox.IsChecked == true,
                    GruppierungMitPrioCheckBox.IsChecked == true
                );

                OutputListBox.ItemsSource = booleanExpressions;
            }
            catch (Exception ex)
            {
                // ItemsSource is only replaced on success, so after a failure the list keeps the
                // last good result.
                Logger.Instance.Log(ex.Message);
                MessageBox.Show("Error when processing the Excel file: " + ex.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// Reacts only when the selection is a LanguageItem, which is the case once LoadLanguages
        /// has bound its list.
        /// </summary>
        private void OnLanguageChanged(object sender, SelectionChangedEventArgs e)
        {
            // Switch the culture (and thereby the RESX/string) at runtime
            if (LangComboBox.SelectedItem is LanguageItem selected)
            {
                // A null Tag falls back to German; an empty Tag is passed on unchanged.
                LanguageHelper.ApplyCulture(selected.Tag ?? "de");
                UpdateUIText();
            }
        }

        /// <summary>
        /// The assignments are one-time copies from the current culture's resources, so this has to
        /// run again after every culture change.
        /// </summary>
        private void UpdateUIText()
        {
            OpenProjectBtn.Content = Strings.OpenProjectBtn;

            BetriebsartCheckBox.Content = Strings.BetriebsartCheckBox;

            ProcessProjectBtn.Content = Strings.ProcessProjectBtn;

            HelpButton.Text = Strings.HelpButton;

            DisclaimerButton.Text = Strings.DisclaimerButton;

            DrawSelectionButton.Content = Strings.DrawSelectionButton;

            DrawAllButton.Content = Strings.DrawAllButton;

            SaveToButton.Content = Strings.SaveToButton;

            BetriebsartCheckBox_Tooltip.Text = Strings.BetriebsartCheckBox_Tooltip;
        }

        private void LoadLanguages()
        {
            // Only German and English are offered; if ActiveLanguageCode is neither,
            // FirstOrDefault returns null and nothing gets selected.
            var items = new List<LanguageItem>
            {
                new LanguageItem{ Label = "  [DE] Deutsch", Tag = "de" },
                new LanguageItem{ Label = "  [EN] English", Tag = "en" }
            };
            LangComboBox.ItemsSource = items;

            // Active language as a two-letter culture code
            string active = LanguageHelper.ActiveLanguageCode;

            // Determine the proper item based on culture code
            LangComboBox.SelectedItem = items.FirstOrDefault(l => l.Tag == active);
        }

        /// <summary>
        /// Collects the highlighted entries as strings and draws them in a single controller call;
        /// an empty selection shows a translated notice instead.
        /// </summary>
        private void DrawSelection_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                List<string> selected = new List<string>();
                foreach (var item in OutputListBox.SelectedItems)
                {
                    // Null entries are skipped so ToString is never called on null.
                    if (item != null)
                        selected.Add(item.ToString());
                }
                if (selected.Count == 0)
                {
                    MessageBox.Show(this, LanguageHelper.GetStringFromTranslation("DrawSelection_NoSelecting_Message"), "Information", MessageBoxButton.OK, MessageBoxImage.Information);
                    return;
                }
                _controller.DrawMultipleLogicExpressions(selected);
            }
            catch (Exception ex)
            {
                Logger.Instance.Log(ex.Message);
                MessageBox.Show("Parsing or drawing errors: " + ex.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// Same as DrawSelection_Click, but over every list entry and with its own translation key.
        /// </summary>
        private void DrawAll_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                List<string> all = new List<string>();
                foreach (var item in OutputListBox.Items)
                {
                    if (item != null)
                        all.Add(item.ToString());
                }
                if (all.Count == 0)
                {
                    MessageBox.Show(this, LanguageHelper.GetStringFromTranslation("DrawAll_NoSelecting_Message"), "Information", MessageBoxButton.OK, MessageBoxImage.Information);
                    return;
                }
                _controller.DrawMultipleLogicExpressions(all);
            }
            catch (Exception ex)
            {
                Logger.Instance.Log(ex.Message);
                MessageBox.Show("Parsing or drawing errors: " + ex.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// Gathers every listed expression and opens SaveWindow modally, owned by this window.
        /// </summary>
        private void Save_Click(object sender, RoutedEventArgs e)
        {
            List<string> all = new List<string>();
            foreach (var item in OutputListBox.Items)
            {
                if (item != null)
                    all.Add(item.ToString());
            }
            if (all.Count == 0)
            {
                MessageBox.Show("No expressions available for saving.");
                return;
            }
            var saveWindow = new SaveWindow(all) { Owner = this };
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

        /// <summary>
        /// Opens the log file with the program the shell associates with it; a document path can
        /// only be started this way, which is why UseShellExecute is true.
        /// </summary>
        private void Logging_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                string logFilePath = Logger.Instance.LogFilePath;
                if (File.Exists(logFilePath))
                {
                    System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo(logFilePath) { UseShellExecute = true });
                }
                else
                {
                    MessageBox.Show("The log file does not exist.", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show("Error opening the log file: " + ex.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// Opens the disclaimer modally, with no owner set.
        /// </summary>
        private void Disclaimer_Click(object sender, RoutedEventArgs e)
        {
            var disclaimer = new DisclaimerWindow();
            disclaimer.ShowDialog();
        }

        private void BetriebsartCheckBox_Checked(object sender, RoutedEventArgs e)
        {
        }
    }
}
