using System.Windows;

namespace Code_Visualisierer
{
    public partial class App : Application
    {
        protected override void OnStartup(StartupEventArgs e)
        {
            base.OnStartup(e);

            // Apply last saved language
            Helpers.LanguageHelper.ApplyLanguageFromRegistry("de");
            // Language and theme are applied before the main window is built, so it starts with
            // them. Command-line arguments are passed on to the window.
            Helpers.ThemeManager.LoadPreference();

            // Launch the main window with arguments
            var mainWindow = new MainWindow(e.Args);
            mainWindow.Show();
        }
    }
}
