/*
 * Dialog showing a disclaimer whose title, heading, message and button text come from the Strings
 * resources; the OK button closes it.
 */
using System.Windows;
using System.Windows.Controls;
using Code_Visualisierer;
using Code_Visualisierer.Resources;

namespace Parser_Zeichner.Views
{
    public partial class DisclaimerWindow : Window
    {
        public DisclaimerWindow()
        {
            InitializeComponent();
            // Runs after InitializeComponent, since the named controls it sets exist only once the
            // XAML is loaded.
            UpdateUIText();
        }

        private void OkButton_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        // for possibly delayed initialization
        private void UpdateUIText()
        {
            DisclaimerWindow_Title.Title = Strings.DisclaimerWindow_Title;
            Disclaimer_Title.Text = Strings.Disclaimer_Title;
            DisclaimerWindow_Message.Text = Strings.DisclaimerWindow_Message;
            DisclaimerWindow_Ok.Content = Strings.DisclaimerWindow_Ok;
        }
    }
}
