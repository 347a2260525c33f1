using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Shapes;

namespace Code_Visualisierer.Helpers
{
    /// <summary>
    /// Layout helpers for sizing a drawn diagram canvas.
    /// </summary>
    public static class CanvasTools
    {
        /// <summary>
        /// The callback fires asynchronously after the Loaded event, not before this method
        /// returns.
        /// </summary>
        public static void Measure(Canvas canvasToMeasure, Action<double, double> onMeasured, DependencyObject parentVisualTree)
        {
            // Step 1: Wrap the canvas in a Viewbox
            var viewbox = new Viewbox
            {
                Stretch = Stretch.None,
                Child = canvasToMeasure
            };

            // Step 2: Wrap the Viewbox in a hidden Grid (so it's part of the visual tree); hidden,
            // unlike collapsed, is still measured and arranged
            var measurerGrid = new Grid
            {
                Visibility = Visibility.Hidden
            };
            // The canvas gets a new logical parent here, so it must not already sit in another
            // panel or the add throws.
            measurerGrid.Children.Add(viewbox);

            // Step 3: Attach to the visual tree (temporarily)
            if (parentVisualTree is Panel panel)
            {
                // Measuring needs a live visual tree; the helper grid stays attached to the panel
                // until the size is read.
                panel.Children.Add(measurerGrid);
            }
            else
            {
                throw new ArgumentException("parentVisualTree muss ein Panel sein (z.\u202FB. Grid, StackPanel).");
            }

            // Step 4: Measure after visual layout
            viewbox.Loaded += (_, __) =>
            {
                viewbox.UpdateLayout();
                double actualWidth = canvasToMeasure.ActualWidth;
                double actualHeight = canvasToMeasure.ActualHeight;

                // The helper grid leaves the panel and hands the canvas back, so repeated calls
                // leave no elements or handlers behind.
                panel.Children.Remove(measurerGrid);
                viewbox.Child = null;

                onMeasured(actualWidth, actualHeight);
            };
        }

        public static void ResizeCanvasToContent(Canvas canvas)
        {
            // Starting at 0 means content at negative coordinates never shrinks the canvas below
            // the origin.
            double maxRight = 0;
            double maxBottom = 0;

            foreach (UIElement child in canvas.Children)
            {
                double right = 0, bottom = 0;

                if (child is FrameworkElement fe)
                {
                    double left = Canvas.GetLeft(fe);
                    double top = Canvas.GetTop(fe);
                    if (double.IsNaN(left)) left = 0;
                    if (double.IsNaN(top)) top = 0;

                    // Falls back to the declared size when the element has not been laid out yet.
                    double width = fe.ActualWidth > 0 ? fe.ActualWidth : fe.Width;
                    double height = fe.ActualHeight > 0 ? fe.ActualHeight : fe.Height;

                    right = left + width;
                    bottom = top + height;
                }

                // A Line is also a FrameworkElement; its endpoints override the Left/Width result
                // computed above.
                if (child is Line line)
                {
                    // Lines: use start and end point instead
                    right = Math.Max(line.X1, line.X2);
                    bottom = Math.Max(line.Y1, line.Y2);
                }

                if (right > maxRight) maxRight = right;
                if (bottom > maxBottom) maxBottom = bottom;
            }

            // Example: a gate at Left 290, Width 100 gives width 390.
            canvas.Width = maxRight;
            canvas.Height = maxBottom;
        }

        public static (double Width, double Height) ComputeCanvasBounds(Canvas canvas)
        {
            double maxRight = 0;
            double maxBottom = 0;

            foreach (UIElement child in canvas.Children)
            {
                double left = 0;
                double top = 0;
                double width = 0;
                double height = 0;

                if (child is FrameworkElement fe)
                {
                    left = Canvas.GetLeft(fe);
                    top = Canvas.GetTop(fe);
                    if (double.IsNaN(left)) left = 0;
                    if (double.IsNaN(top)) top = 0;

                    // Only declared sizes count here; unset (NaN) sizes contribute zero width or
                    // height.
                    width = fe.Width > 0 ? fe.Width : 0;
                    height = fe.Height > 0 ? fe.Height : 0;

                    double right = left + width;
                    double bottom = top + height;

                    if (right > maxRight) maxRight = right;
                    if (bottom > maxBottom) maxBottom = bottom;
                }

                if (child is Shape shape)
                {
                    // Lines: fallback to X2/Y2
                    if (shape is Line line)
                    {
                        double lineRight = Math.Max(line.X1, line.X2);
                        double lineBottom = Math.Max(line.Y1, line.Y2);

                        if (lineRight > maxRight) maxRight = lineRight;
                        if (lineBottom > maxBottom) maxBottom = lineBottom;
                    }
                }
            }

            return (maxRight, maxBottom);
        }

        public static Rect GetRenderedBounds(Canvas canvas)
        {
            canvas.UpdateLayout();  // Ensure rendering completed
            // The bounds include the content's offset and can start at negative coordinates.
            return VisualTreeHelper.GetDescendantBounds(canvas);
        }
        public static Rect GetFullCanvasBounds(Canvas canvas)
        {
            canvas.UpdateLayout();

            // Visuelle Bounds ermitteln
            var rect = VisualTreeHelper.GetDescendantBounds(canvas);

            // Größe um den Versatz korrigieren
            double width = rect.Width + Math.Abs(rect.X);
            // Example: content bounds at X = -20 with Width 400 give a total width of 420.
            double height = rect.Height + Math.Abs(rect.Y);

            // Rückgabe berichtigte Größe
            return new Rect(0, 0, width, height);
        }
    }
}
