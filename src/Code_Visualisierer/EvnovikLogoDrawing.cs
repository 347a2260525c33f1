using System.Windows;
using System.Windows.Media;

namespace Code_Visualisierer;

/// <summary>
/// Placeholder for the maker's logo in MainWindow's header: the logo art is not part of this
/// source tree, so a blank image of a fixed logo-like size (160 × 48) stands in for it, the same
/// in both themes.
/// </summary>
internal static class EvnovikLogoDrawing
{
    private static readonly ImageSource Placeholder = CreatePlaceholder();

    internal static ImageSource ForTheme(bool dark) => Placeholder;

    private static ImageSource CreatePlaceholder()
    {
        var image = new DrawingImage(new GeometryDrawing(Brushes.Transparent, null, new RectangleGeometry(new Rect(0, 0, 160, 48))));
        image.Freeze();
        return image;
    }
}
