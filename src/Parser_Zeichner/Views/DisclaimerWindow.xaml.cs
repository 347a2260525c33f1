/*
 * Code-behind for a disclaimer dialog. It hooks itself into the theme manager, fills its title,
 * heading, message and button label from localized resource strings, and closes when OK is
 * clicked.
 */
using System.Windows;
using Code_Visualisierer.Helpers;
using Code_Visualisierer.Resources;

namespace Parser_Zeichner.Views
{
    public partial class DisclaimerWindow
    {
        public DisclaimerWindow()
        {
            InitializeComponent();
            ThemeManager.Attach(this);
            // Texts are set after InitializeComponent, because the named controls exist only once
            // the markup is loaded.
            UpdateUIText();
        }
        private void OkButton_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private void UpdateUIText()
        {
            DisclaimerWindow_Title.Title = Strings.DisclaimerWindow_Title;
            Disclaimer_Title.Text = Strings.Disclaimer_Title;
            DisclaimerWindow_Message.Text = Strings.DisclaimerWindow_Message;
            DisclaimerWindow_Ok.Content = Strings.DisclaimerWindow_Ok;
        }
    }
}
