/*
 * Applies the stored language before any window exists, then opens the main window with the
 * command-line arguments.
 */
using System.Windows;
using Code_Visualisierer.Helpers;
using Parser_Zeichner;

namespace Code_Visualisierer
{
    public partial class App : Application
    {
        protected override void OnStartup(StartupEventArgs e)
        {
            base.OnStartup(e);
            // Apply language from registry first to avoid flicker
            LanguageHelper.ApplyLanguageFromRegistry("de");

            var win = new MainWindow(e.Args);
            win.Show();
        }
    }
}
