/*
 * Hosts a diagram canvas that the user can zoom and pan, lists a legend, and exports the canvas as
 * a PNG. Zoom follows one path: the buttons and Ctrl+wheel change ZoomSlider.Value, and the
 * slider's ValueChanged handler copies that value into the shared ScaleTransform. Panning writes
 * the shared TranslateTransform while the canvas holds mouse capture, which starts on left button
 * down and ends on button up. The constructor combines both transforms into the canvas's
 * RenderTransform, so every later handler only changes their values.
 */
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Code_Visualisierer.Zeichner_Modul.Helpers;

namespace Code_Visualisierer
{
    /// <summary>
    /// Interaktionslogik für PopupWindow.xaml
    /// </summary>
    public partial class PopupWindow : Window
    {
        /// <summary>
        /// Shared zoom state. Both axes always get the same value, so the canvas scales evenly
        /// about its top-left corner, because CenterX and CenterY stay 0.
        /// </summary>
        private readonly ScaleTransform _scaleTransform = new ScaleTransform();
        /// <summary>
        /// Shared pan offset. Only DiagramCanvas_MouseMove changes it.
        /// </summary>
        private readonly TranslateTransform _translateTransform = new TranslateTransform();

        public PopupWindow()
        {
            InitializeComponent();

            // Kombiniere ScaleTransform und TranslateTransform
            var transformGroup = new TransformGroup();
            // Scale is added before translate, so the group scales first and then shifts. The pan
            // offset is therefore not multiplied by the zoom factor, and a drag moves the canvas
            // exactly with the mouse at any zoom.
            transformGroup.Children.Add(_scaleTransform);
            transformGroup.Children.Add(_translateTransform);
            DiagramCanvas.RenderTransform = transformGroup;

            // Event-Handler
            ZoomSlider.ValueChanged += ZoomSlider_ValueChanged;
            ZoomInButton.Click += ZoomInButton_Click;
            ZoomOutButton.Click += ZoomOutButton_Click;
            DiagramCanvas.MouseLeftButtonDown += DiagramCanvas_MouseLeftButtonDown; // Start Drag
            DiagramCanvas.MouseLeftButtonUp += DiagramCanvas_MouseLeftButtonUp;     // End Drag
            DiagramCanvas.MouseMove += DiagramCanvas_MouseMove;                     // Dragging
            DiagramCanvas.MouseWheel += DiagramCanvas_MouseWheel;                   // 🟢 Mausrad-Zoom
        }

        /// <summary>
        /// Copies the slider's starting value into the label and the transform, because
        /// ValueChanged does not fire for the value the slider starts with. The added lambda keeps
        /// the label in step on later changes, alongside ZoomSlider_ValueChanged.
        /// </summary>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // Initialisiere ZoomValueText basierend auf dem aktuellen Zoom-Wert
            ZoomValueText.Text = $"{ZoomSlider.Value:F2}x";

            // Aktualisiere ZoomValueText, wenn der Slider verändert wird
            ZoomSlider.ValueChanged += (s, ev) => ZoomValueText.Text = $"{ZoomSlider.Value:F2}x";

            // Initialisiere die Transformation, um die aktuellen Werte des Sliders zu übernehmen
            _scaleTransform.ScaleX = ZoomSlider.Value;
            _scaleTransform.ScaleY = ZoomSlider.Value;
        }


        #region Zoom-Steuerung

        /// <summary>
        /// This is the only place where zoom reaches the canvas; the button and wheel handlers just
        /// move the slider. The slider forces Value into its Minimum–Maximum range, so e.NewValue
        /// is already clamped.
        /// </summary>
        private void ZoomSlider_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            if (_scaleTransform != null)
            {
                _scaleTransform.ScaleX = e.NewValue;
                _scaleTransform.ScaleY = e.NewValue;
            }
        }

        private void ZoomInButton_Click(object sender, RoutedEventArgs e)
        {
            // Zooms in steps of 0.1; for example, from 1.00 the label shows 1.10x. At the slider
            // maximum the forced value stays the same, and no ValueChanged is raised.
            ZoomSlider.Value += 0.1;
        }

        private void ZoomOutButton_Click(object sender, RoutedEventArgs e)
        {
            ZoomSlider.Value -= 0.1;
        }


        private void DiagramCanvas_MouseWheel(object sender, MouseWheelEventArgs e)
        {
            if (Keyboard.IsKeyDown(Key.LeftCtrl) || Keyboard.IsKeyDown(Key.RightCtrl))
            {
                // Only the sign of Delta counts. A single notch (Delta 120) and a multi-notch
                // event (Delta 240) both change the zoom by exactly 0.1.
                double zoomIncrement = e.Delta > 0 ? 0.1 : -0.1;
                ZoomSlider.Value += zoomIncrement;
            }
        }
        #endregion

        #region Drag-Steuerung

        /// <summary>
        /// _start is the mouse position at the press, in window coordinates, and _origin is the pan
        /// offset at that moment. Each move is computed from these two values instead of step by
        /// step, so no error builds up.
        /// </summary>
        private Point _start;
        private Point _origin;

        private void DiagramCanvas_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            _start = e.GetPosition(this);
            _origin = new Point(_translateTransform.X, _translateTransform.Y);
            // Capturing keeps MouseMove and MouseLeftButtonUp coming to the canvas even after the
            // pointer leaves it. IsMouseCaptured also serves as the dragging flag.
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
                // Example: the button was pressed at (100,100) with offset (0,0), and the mouse is
                // now at (130,90). Diff is (-30,10), so the offset becomes (30,-10) and the canvas
                // follows the mouse.
                var diff = _start - e.GetPosition(this);
                _translateTransform.X = _origin.X - diff.X;
                _translateTransform.Y = _origin.Y - diff.Y;
            }
        }
        #endregion





        /// <summary>
        /// Setzt die Legende basierend auf generierten Labels. Filtert Duplikate und aktualisiert die ListView.
        /// </summary>
        public void SetLegendItems(List<LegendItem> legendItems)
        {
            // 1) Duplikate anhand (ShortLabel, FullLabel) entfernen
            List<LegendItem> uniqueList = legendItems.DistinctBy(i => (i?.ShortLabel, i?.FullLabel)).ToList();

            // 2) An ListView zuweisen
            LegendListView.ItemsSource = uniqueList;
        }

        /// <summary>
        /// Speichert den aktuellen Canvas als PNG-Bild.
        /// </summary>
        private void SaveDiagram_Click(object sender, RoutedEventArgs e)
        {
            //  Dateidialog anzeigen
            var dlg = new SaveFileDialog
            {
                Filter = "PNG Bild (*.png)|*.png",
                FileName = "diagram.png",
                DefaultExt = ".png",
                AddExtension = true,
                OverwritePrompt = true
            };

            // ShowDialog returns bool?, so comparing with true treats both false and null as a
            // cancel.
            if (dlg.ShowDialog(this) != true)
                return;                            // Benutzer hat abgebrochen

            // 1) Layout des Canvas komplett aktualisieren
            DiagramCanvas.UpdateLayout();

            // 2) Breite & Höhe bestimmen (Fall-back auf .Width/.Height falls ActualWidth=0)
            double cw = double.IsNaN(DiagramCanvas.ActualWidth) || DiagramCanvas.ActualWidth == 0
                        ? DiagramCanvas.Width
                        : DiagramCanvas.ActualWidth;

            double ch = double.IsNaN(DiagramCanvas.ActualHeight) || DiagramCanvas.ActualHeight == 0
                        ? DiagramCanvas.Height
                        : DiagramCanvas.ActualHeight;

            // The test is written as a negated positive check because NaN fails every comparison.
            // If ActualWidth is 0 and Width was never set, cw is NaN; a test like cw <= 0 would
            // let it through, but this one catches it.
            if (!(cw > 0 && ch > 0))
            {
                MessageBox.Show("Canvas-Größe ist 0 – bitte prüfen.");
                return;
            }

            // 3) dynamisch passendes Bitmap anlegen
            int pixelW = (int)Math.Ceiling(cw * 96.0 / 96.0);   // 1:1 Qualität, anpassbar
            // At 96 DPI one device-independent unit is one pixel, so the size is only rounded up.
            // For example, cw 812.3 gives 813 pixels, so no partial pixel at the edge is cut off.
            int pixelH = (int)Math.Ceiling(ch * 96.0 / 96.0);

            var rtb = new RenderTargetBitmap(
                       pixelW, pixelH,
                       96, 96,
                       PixelFormats.Pbgra32);

            // weißer Hintergrund + Canvas zeichnen
            var dv = new DrawingVisual();
            using (var dc = dv.RenderOpen())
            {
                // White is painted first because a Pbgra32 bitmap starts fully transparent.
                // Without it, any area the canvas leaves unpainted would be transparent in the
                // PNG.
                dc.DrawRectangle(Brushes.White,
                                 null,
                                 new Rect(0, 0, cw, ch));   // exakt so groß wie Canvas
                // The VisualBrush draws the canvas into the same rectangle, on top of the white
                // background.
                dc.DrawRectangle(new VisualBrush(DiagramCanvas),
                                 null,
                                 new Rect(0, 0, cw, ch));
            }
            rtb.Render(dv);

            // 4) als PNG sichern
            var encoder = new PngBitmapEncoder();
            // The PNG holds this single frame.
            encoder.Frames.Add(BitmapFrame.Create(rtb));

            // FileMode.Create truncates an existing file; the dialog's OverwritePrompt has already
            // asked the user about that. The using declaration closes the stream when the method
            // returns, after Save has written the data.
            using var fs = new FileStream(dlg.FileName,
                                          FileMode.Create,
                                          FileAccess.Write);
            encoder.Save(fs);
        }


    }
}
