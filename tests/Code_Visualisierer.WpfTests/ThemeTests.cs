using System.IO;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using NUnit.Framework;

/// <summary>
/// Window helpers for the WPF tests: show a window without putting it on screen, let its layout
/// and queued dispatcher work settle, and render an element to a PNG beside the test results.
/// </summary>
static class ThemeTests
{
    /// <summary>Shows the window far outside the screen and without activating it.</summary>
    public static void ShowHidden(Window window)
    {
        window.ShowActivated = false;
        window.ShowInTaskbar = false;
        window.WindowStartupLocation = WindowStartupLocation.Manual;
        window.Left = -20000;
        window.Top = -20000;
        window.Show();
        Settle(window);
    }

    /// <summary>Runs the window's layout and every dispatcher operation queued above idle priority.</summary>
    public static void Settle(Window window)
    {
        window.UpdateLayout();
        window.Dispatcher.Invoke(() => { }, DispatcherPriority.ApplicationIdle);
        window.UpdateLayout();
    }

    /// <summary>Renders the element at its current size into a PNG in the test's work directory.</summary>
    public static void Render(FrameworkElement? element, string fileName)
    {
        Assert.That(element, Is.Not.Null);
        var bitmap = new RenderTargetBitmap(Math.Max(1, (int)Math.Ceiling(element!.ActualWidth)),
            Math.Max(1, (int)Math.Ceiling(element.ActualHeight)), 96, 96, PixelFormats.Pbgra32);
        bitmap.Render(element);
        var encoder = new PngBitmapEncoder();
        encoder.Frames.Add(BitmapFrame.Create(bitmap));
        using var stream = File.Create(Path.Combine(TestContext.CurrentContext.WorkDirectory, fileName));
        encoder.Save(stream);
    }
}
