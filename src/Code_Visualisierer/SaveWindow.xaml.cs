using System.Collections.Generic;
using System.Windows;
using Code_Visualisierer.Helpers;

namespace Code_Visualisierer
{
    /// <summary>
    /// Interaktionslogik für SaveWindow.xaml
    /// </summary>
    public partial class SaveWindow : Window
    {
        private readonly List<string> expressions;

        /// <summary>
        /// The list is used directly as ItemsSource. A List raises no change notifications, so the
        /// box shows the entries as they were at construction.
        /// </summary>
        public SaveWindow(List<string> expressions)
        {
            InitializeComponent();
            ThemeManager.Attach(this, null);
            this.expressions = expressions;
            ExpressionsListBox.ItemsSource = expressions;
        }

        private void SaveSelection_Click(object sender, RoutedEventArgs e)
        {
            // Holt die ausgewählten Ausdrücke
            var selected = GetSelectedExpressions();
            // An empty selection stops here, before the format is read.
            if (selected.Count == 0)
            {
                MessageBox.Show("Please select at least one printout to save.");
                return;
            }

            // Bestimme das gewünschte Format über die RadioButtons:
            string format = GetSelectedFormat();
            MessageBox.Show($"Save selection as {format} - Function still needs to be implemented.");
        }

        private void SaveAll_Click(object sender, RoutedEventArgs e)
        {
            // Auch hier wird das Format gefragt.
            string format = GetSelectedFormat();
            // Unlike the selection path, this runs without any entry check.
            MessageBox.Show($"All save as {format} - Function still needs to be implemented.");
        }

        /// <summary>
        /// Liefert eine Liste der in der ListBox markierten Einträge.
        /// </summary>
        private List<string> GetSelectedExpressions()
        {
            var list = new List<string>();
            foreach (var item in ExpressionsListBox.SelectedItems)
            {
                if (item != null)
                {
                    list.Add(item.ToString()!);
                }

            }
            return list;
        }

        /// <summary>
        /// Liefert das gewünschte Format auf Basis der RadioButtons.
        /// </summary>
        private string GetSelectedFormat()
        {
            // The buttons share one GroupName, so at most one is checked. If none is checked, the
            // text "unknown format" is returned and shown to the user.
            if (PngRadioButton.IsChecked == true)
                return "PNG";
            if (PdfRadioButton.IsChecked == true)
                return "PDF";
            if (XmlRadioButton.IsChecked == true)
                return "XML";

            return "unknown format";
        }
    }
}
