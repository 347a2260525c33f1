using System.Collections.Generic;
using System.Windows;

namespace Code_Visualisierer
{
    public partial class SaveWindow : Window
    {
        private readonly List<string> expressions;

        public SaveWindow(List<string> expressions)
        {
            InitializeComponent();
            this.expressions = expressions;
            ExpressionsListBox.ItemsSource = expressions;
        }

        private void SaveSelection_Click(object sender, RoutedEventArgs e) //saving selected expressions as the chosen file type is not implemented yet
        {
           
            // Blocks the save when nothing is selected in the list.
            if (GetSelectedExpressions().Count == 0)        // Check if at least one printout was selected

            {
                MessageBox.Show("Please select at least one printout to save.");
                return;
            }

            // Falls back to "unknown format" if no radio button is checked, though PNG starts
            // checked.
            string selectedFormat = GetSelectedFormat();    // Format zum Speichern holen
            MessageBox.Show($"Save selection as {selectedFormat} - Function still needs to be implemented.");
        }

        private void SaveAll_Click(object sender, RoutedEventArgs e)              //saving all expressions is not implemented yet
        {
            string selectedFormat = GetSelectedFormat();
            MessageBox.Show($"All save as {selectedFormat} - Function still needs to be implemented.");
        }
        private List<string> GetSelectedExpressions() //checks what expressions were selected
        {
            // Null entries are skipped, so the count reflects only real selected items.
            List < string > selected = new();
            foreach (var item in ExpressionsListBox.SelectedItems)
            {
                if (item != null)
                {
                    // Items are turned into text with ToString, which for the bound strings is the
                    // expression itself.
                    selected.Add(item.ToString());
                }
            }
            return selected;
        }

        private string GetSelectedFormat() // get format for saving
        {
            if (PngRadioButton.IsChecked == true) return "PNG";
            if (PdfRadioButton.IsChecked == true) return "PDF";
            if (XmlRadioButton.IsChecked == true) return "XML";
            return "unknown format";
        }
    }
}
