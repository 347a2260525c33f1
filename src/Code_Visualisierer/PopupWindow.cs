using Code_Visualisierer.Simulation;
using Code_Visualisierer.Zeichner_Modul.Helpers;
using Code_Visualisierer.Helpers;
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Automation;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace Code_Visualisierer
{
    public partial class PopupWindow : Window
    {
        private Point _origin;
        private Point _start;
        private bool _reflowingText;

        private readonly ScaleTransform _scaleTransform = new();
        private readonly TranslateTransform _translateTransform = new();

        public PopupWindow()
        {
            InitializeComponent();
            ThemeManager.Attach(this, RefreshTheme);
            ThemeManager.Bind(LegendListView, Control.ForegroundProperty, "Text");
            UpdateAlignmentButton();
            UpdateSimplificationButton();
            // Escape is marked handled only when a selection was actually cleared; otherwise it
            // keeps routing.
            PreviewKeyDown += (_, args) =>
            {
                if (args.Key == Key.Escape && GateController.ClearSelection(DiagramCanvas))
                    args.Handled = true;
            };
            ToolbarPanel.SizeChanged += (_, args) => UpdateToolbarLayout(args.NewSize.Width);
            InitializeSimulator(); // Needs the loaded main grid and general buttons.
            // Scale comes before translate, so pan offsets are in window units and stay the same
            // at any zoom.
            var transformGroup = new TransformGroup();
            transformGroup.Children.Add(_scaleTransform);
            transformGroup.Children.Add(_translateTransform);
            DiagramCanvas.RenderTransform = transformGroup;
            // Sizing waits until the window handle exists and runs before the window is shown,
            // because the work area and chrome metrics are read from the window.
            SourceInitialized += (_, __) =>
            {
                var (workArea, chrome) = DiagramWindowSizing.GetWindowMetrics(this);
                var initialSize = CalculateInitialSize(workArea, chrome);
                Width = initialSize.Width;
                Height = initialSize.Height;
                // WindowStartupLocation centred the window for its XAML size before this handler,
                // so it is centred again for the new size: on its owner, or on the work area when
                // there is none or the owner is not in its normal state. The top-left edge is kept
                // inside the work area first.
                if (WindowStartupLocation == WindowStartupLocation.Manual) return;
                var area = SystemParameters.WorkArea;
                var around = Owner is { WindowState: WindowState.Normal } owner
                    ? new Rect(owner.Left, owner.Top, owner.ActualWidth, owner.ActualHeight) : area;
                Left = Math.Max(area.Left, Math.Min(around.Left + (around.Width - Width) / 2, area.Right - Width));
                Top = Math.Max(area.Top, Math.Min(around.Top + (around.Height - Height) / 2, area.Bottom - Height));
            };
            ZoomSlider.ValueChanged += ZoomSlider_ValueChanged;
            ZoomInButton.Click += ZoomInButton_Click;
            ZoomOutButton.Click += ZoomOutButton_Click;
            DiagramCanvas.MouseLeftButtonDown += DiagramCanvas_MouseLeftButtonDown;
            DiagramCanvas.MouseLeftButtonUp += DiagramCanvas_MouseLeftButtonUp;
            DiagramCanvas.MouseMove += DiagramCanvas_MouseMove;
            DiagramCanvas.MouseWheel += DiagramCanvas_MouseWheel;
            DiagramScrollViewer.ScrollChanged += (_, args) =>
            {
                // Only a width change needs a reflow; scrolling alone does not alter the available
                // text width.
                if (args.ViewportWidthChange != 0.0)
                    ReflowTextToViewport();
            };
            UpdateZoomExtent();
        }



        /// <summary>Searches for the smallest window that fits the diagram and toolbar.</summary>
        internal Size CalculateInitialSize(Size workArea,
            Size chrome)
        {
            UpdateZoomExtent();
            // The natural width is scaled by the current zoom and stays fixed across the passes
            // below; only the height changes as text reflows. The 16 adds a margin on each axis.
            var diagramWidth = GateController.GetNaturalDiagramWidth(DiagramCanvas) * ZoomSlider.Value;
            var contentSize = new Size(diagramWidth + 16,
                DiagramViewport.Height + 16);
            var size = DiagramWindowSizing.Calculate(workArea, contentSize, chrome, 0,
                SystemParameters.VerticalScrollBarWidth, SystemParameters.HorizontalScrollBarHeight);

            // Five passes bound the search, because the toolbar wrapping, the scrollbars and the
            // reflowed text affect each other and may not settle.
            for (var iteration = 0; iteration < 5; iteration++)
            {
                // Output alignment changes the button row wrapping. We tentatively
                // estimate the toolbar height from the next window width to be
                // able to calculate the matching canvas height in the same pass.
                UpdateToolbarLayout(Math.Max(1, size.Width - chrome.Width
                                                         - ToolbarPanel.Margin.Left - ToolbarPanel.Margin.Right));
                ToolbarPanel.Measure(new Size(Math.Max(1, size.Width - chrome.Width),
                    double.PositiveInfinity));
                // The legend row below the diagram takes height like the toolbar; even an empty
                // legend shows its column headers.
                LegendListView.Measure(new Size(Math.Max(1, size.Width - chrome.Width),
                    double.PositiveInfinity));
                var barsHeight = ToolbarPanel.DesiredSize.Height + LegendListView.DesiredSize.Height;
                var viewportWidth = Math.Max(1, size.Width - chrome.Width);
                var viewportHeight = size.Height - chrome.Height - barsHeight;
                // A horizontal scrollbar takes height and a vertical scrollbar takes
                // width. WPF can infer this in the opposite order while the scroll bar
                // becomes visible; an initial size must therefore be deterministic.
                if (diagramWidth > viewportWidth + .01) viewportHeight -= SystemParameters.HorizontalScrollBarHeight;
                if (contentSize.Height > viewportHeight + .01) viewportWidth = Math.Max(1,
                    viewportWidth - SystemParameters.VerticalScrollBarWidth);
                // Dividing by zoom converts viewport width into canvas units: 800 wide at zoom 2
                // leaves 400 for text.
                GateController.ReflowExpressionText(DiagramCanvas, viewportWidth / ZoomSlider.Value);
                UpdateZoomExtent();
                contentSize = new Size(diagramWidth + 16,
                    DiagramViewport.Height + 16);
                size = DiagramWindowSizing.Calculate(workArea, contentSize, chrome,
                    barsHeight, SystemParameters.VerticalScrollBarWidth,
                    SystemParameters.HorizontalScrollBarHeight);
            }

            // Large diagrams may shrink on both axes while the scroll viewer remains the interface.
            var maxWidth = Math.Max(1, Math.Min(1600, workArea.Width * 0.9));
            var maxHeight = Math.Max(1, Math.Min(900, workArea.Height * 0.9));
            // The cap is 1600 by 900 or 90% of the work area, whichever is smaller, but never
            // below 1. Sizes are rounded up to whole units.
            return new Size(Math.Min(maxWidth, Math.Ceiling(size.Width)),
                Math.Min(maxHeight, Math.Ceiling(size.Height)));
        }

        /// <summary>
        /// Recomputes the stretchable output labels after the window size, zoom,
        /// or viewport scrollbar state deliberately changes. All horizontal
        /// content also remains scrollable during resizing.
        /// </summary>
        internal void ReflowTextToViewport()
        {
            // The flag blocks re-entry while the extent update below is still running. A viewport
            // width of zero or less skips the reflow entirely.
            if (_reflowingText || DiagramScrollViewer.ViewportWidth <= 0) return;
            _reflowingText = true;
            try
            {
                // The extent is updated only when the reflow reports that the text changed.
                if (GateController.ReflowExpressionText(DiagramCanvas,
                    DiagramScrollViewer.ViewportWidth / ZoomSlider.Value))
                    UpdateZoomExtent();
            }
            finally
            {
                _reflowingText = false;
            }
        }

        private void UpdateZoomExtent()
        {
            _scaleTransform.ScaleX = ZoomSlider.Value;
            _scaleTransform.ScaleY = ZoomSlider.Value;
            ZoomValueText.Text = $"{ZoomSlider.Value:F2}x";

            // A RenderTransform does not affect layout, so the viewport canvas is sized to the
            // scaled extent for the scroll viewer to scroll. For example, a 1000-wide canvas at
            // zoom 1.5 needs 1500.
            DiagramViewport.Width = DiagramCanvas.Width * ZoomSlider.Value;
            DiagramViewport.Height = DiagramCanvas.Height * ZoomSlider.Value;
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            UpdateZoomExtent();
        }

        private void UpdateAlignmentButton()
        {
            var outputsRight = GateController.GetOutputAlignment(DiagramCanvas);
            AlignmentButton.IsChecked = outputsRight;
            AlignmentButton.Content = LanguageHelper.GetStringFromTranslation(
                outputsRight ? "DiagramAlignmentRight" : "DiagramAlignmentLeft");
            AlignmentButton.ToolTip = LanguageHelper.GetStringFromTranslation(
                outputsRight ? "DiagramAlignmentRightHint" : "DiagramAlignmentLeftHint");
            AutomationProperties.SetName(AlignmentButton,
                (string)AlignmentButton.Content);
        }

        /// <summary>Prevents buttons from clipping when the German labels exceed the minimum width.</summary>
        private void UpdateToolbarLayout(double width)
        {
            // Measured with unlimited space to get each group's natural single-row width.
            ToolbarCommands.Measure(new Size(double.PositiveInfinity, double.PositiveInfinity));
            ViewButtons.Measure(new Size(double.PositiveInfinity, double.PositiveInfinity));
            // When both groups do not fit side by side, the view buttons span the
            // full width on top and the commands move to the row below.
            var wrap = width < ToolbarCommands.DesiredSize.Width + ViewButtons.DesiredSize.Width;
            Grid.SetColumn(ViewButtons, wrap ? 0 : 1);
            Grid.SetColumnSpan(ViewButtons, wrap ? 2 : 1);
            // When wrapped, the view buttons are capped to the row width, so their WrapPanel
            // breaks lines instead of clipping.
            ViewButtons.MaxWidth = wrap ? Math.Max(1, width - ViewButtons.Margin.Left) : double.PositiveInfinity;
            ViewButtons.HorizontalAlignment = HorizontalAlignment.Right;
            Grid.SetRow(ToolbarCommands, wrap ? 1 : 0);
            Grid.SetColumnSpan(ToolbarCommands, wrap ? 2 : 1);
            ToolbarCommands.Margin = wrap ? new Thickness(0, 6, 0, 0) : new Thickness(0);
        }

        private void ThemeButton_Click(object sender, RoutedEventArgs e)
        {
            ThemeManager.SetDark(!ThemeManager.IsDark);
        }

        /// <summary>Refreshes the window chrome and the simulator colours after a theme change.</summary>
        private void RefreshTheme()
        {
            ThemeButton.IsChecked = ThemeManager.IsDark;
            ThemeButton.Content = ThemeManager.IsDark ? "☾" : "☀";
            ThemeButton.ToolTip = LanguageHelper.GetStringFromTranslation("ThemeToggleHint");
            AutomationProperties.SetName(ThemeButton, LanguageHelper.GetStringFromTranslation(
                ThemeManager.IsDark ? "ThemeDark" : "ThemeLight"));
            GateController.Selection(DiagramCanvas).RefreshTheme();
            // Simulator colours are rebound only while a session runs. SetSimulatorButton(true)
            // restores the active button brushes.
            if (_simulatorBinding != null)
            {
                _simulatorBinding.Refresh();
                RefreshSimulatorValues(false);
                SetSimulatorButton(true);
            }
        }

        private void UpdateSimplificationButton()
        {
            var simplified = GateController.GetSimplified(DiagramCanvas);
            SimplificationButton.IsChecked = simplified;
            SimplificationButton.Content = LanguageHelper.GetStringFromTranslation(
                simplified ? "DiagramSimplificationOn" : "DiagramSimplificationOriginal");
            SimplificationButton.ToolTip = LanguageHelper.GetStringFromTranslation(
                simplified ? "DiagramSimplificationOnHint" : "DiagramSimplificationOriginalHint");
            AutomationProperties.SetName(SimplificationButton,
                (string)SimplificationButton.Content);
        }

        private void SimplificationButton_Click(object sender, RoutedEventArgs e)
        {
            GateController.SetSimplified(DiagramCanvas, SimplificationButton.IsChecked == true);
            UpdateSimplificationButton();
            // Simplification changes which symbols are drawn, so the legend is rebuilt.
            SetLegendItems(LabelDrawer.LabelLegend);
            ReflowTextToViewport();
            UpdateZoomExtent();
        }

        private void AlignmentButton_Click(object sender, RoutedEventArgs e)
        {
            GateController.SetOutputAlignment(DiagramCanvas, AlignmentButton.IsChecked == true);
            UpdateAlignmentButton();
            // The alignment changes the available text width.
            ReflowTextToViewport();
            UpdateZoomExtent();
        }

        private void ZoomSlider_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            if (_scaleTransform is not null)
            {
                UpdateZoomExtent();
                ReflowTextToViewport();
            }
        }

        private void ZoomInButton_Click(object sender, RoutedEventArgs e)
        {
            // The slider coerces its value into the 0.1 to 3 range, so repeated clicks stop at the
            // limits.
            ZoomSlider.Value += 0.1;
        }

        private void ZoomOutButton_Click(object sender, RoutedEventArgs e)
        {
            ZoomSlider.Value -= 0.1;
        }

        private void DiagramCanvas_MouseWheel(object sender, MouseWheelEventArgs e)
        {
            // Only Ctrl plus the wheel zooms, one 0.1 step per event whatever the size of the
            // delta.
            if (Keyboard.IsKeyDown(Key.LeftCtrl) || Keyboard.IsKeyDown(Key.RightCtrl))
            {
                ZoomSlider.Value += e.Delta > 0 ? 0.1 : -0.1;
                // Handled, so the scroll viewer does not scroll the view as well.
                e.Handled = true;
            }
        }

        private void DiagramCanvas_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Positions are taken relative to the window, not the canvas. The canvas itself moves
            // with the translation and would shift the reference point while dragging.
            _start = e.GetPosition(this);
            _origin = new Point(_translateTransform.X, _translateTransform.Y);
            DiagramCanvas.CaptureMouse();
        }

        private void DiagramCanvas_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            DiagramCanvas.ReleaseMouseCapture();
        }

        private void DiagramCanvas_MouseMove(object sender, MouseEventArgs e)
        {
            if (DiagramCanvas.IsMouseCaptured)
            {
                // Update the translation transform based on mouse movement
                var vector = _start - e.GetPosition(this);
                _translateTransform.X = _origin.X - vector.X;
                _translateTransform.Y = _origin.Y - vector.Y;
            }
        }

        public void SetLegendItems(List<LegendItem> legendItems)
        {
            // LabelDrawer adds an item on every shortened draw, so a label drawn twice is listed
            // once, by its (ShortLabel, FullLabel) pair.
            LegendListView.ItemsSource = legendItems.DistinctBy(item => (item.ShortLabel, item.FullLabel)).ToList();
        }

        private void SaveDiagram_Click(object sender, RoutedEventArgs e)
        {
            var dlg = new SaveFileDialog
            {
                Filter = "PNG Bild (*.png)|*.png",
                FileName = "diagram.png",
                DefaultExt = ".png",
                AddExtension = true,
                OverwritePrompt = true
            };

            if (dlg.ShowDialog(this) != true) return;

            // Forces layout so the actual sizes below are current. A canvas with a zero or NaN
            // actual size falls back to its set Width and Height.
            DiagramCanvas.UpdateLayout();

            double w = double.IsNaN(DiagramCanvas.ActualWidth) || DiagramCanvas.ActualWidth == 0
                ? DiagramCanvas.Width : DiagramCanvas.ActualWidth;
            double h = double.IsNaN(DiagramCanvas.ActualHeight) || DiagramCanvas.ActualHeight == 0
                ? DiagramCanvas.Height : DiagramCanvas.ActualHeight;

            // Written so that a NaN size, which fails every comparison, stops here too.
            if (!(w > 0 && h > 0))
            {
                MessageBox.Show("Canvas-Größe ist 0 – bitte prüfen.");
                return;
            }

            int pixelWidth = (int)Math.Ceiling(w);
            int pixelHeight = (int)Math.Ceiling(h);

            // At 96 DPI, one pixel equals one device-independent unit.
            var rtb = new RenderTargetBitmap(pixelWidth, pixelHeight, 96, 96, PixelFormats.Pbgra32);

            var dv = new DrawingVisual();
            using (var dc = dv.RenderOpen())
            {
                // The white rectangle is drawn first so the PNG gets an opaque background.
                dc.DrawRectangle(Brushes.White, null, new Rect(0, 0, w, h));
                dc.DrawRectangle(new VisualBrush(DiagramCanvas), null, new Rect(0, 0, w, h));
            }
            rtb.Render(dv);

            var encoder = new PngBitmapEncoder();
            encoder.Frames.Add(BitmapFrame.Create(rtb));

            // FileMode.Create truncates an existing file; the dialog has already confirmed the
            // overwrite.
            using var fs = new FileStream(dlg.FileName, FileMode.Create, FileAccess.Write);
            encoder.Save(fs);
        }
    }
}
