/*
 * Builds, in code, a window whose canvas has one bordered tile per flyway of the current layout.
 * Each tile sits at its display grid position, is sized by its grid size at 40 pixels per cell and
 * is labelled with its ID. Tiles are red for an error or a faulty link, green for the master and
 * grey otherwise, and the canvas grows to reach the right and bottom edge of the furthest tile.
 * GetImage then lays the canvas out and renders it to PNG bytes; with no layout nothing is drawn
 * and the image stays null.
 */
using RALVEVIK;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace NORDATIX
{
    /// <summary>
    /// Picture of the configured flyway layout (IDs, master flyway, flyways in error) for the diagnostics download.
    /// </summary>
    internal class FlywayHDMIConnectionDiagnostics : Window
    {
        private const double CellPixels = 40;
        private readonly Canvas _canvas = new Canvas { Background = Brushes.White };
        private readonly List<FlywayDetailsForHDMIConnection> _flyways = new List<FlywayDetailsForHDMIConnection>();

        internal FlywayHDMIConnectionDiagnostics(SysConfigurationWorker sysConfigWorker)
        {
            Title = "Flyway HDMI Connections";
            SizeToContent = SizeToContent.WidthAndHeight;
            Content = _canvas;
            IFlywayFullSettings layout = sysConfigWorker?.GetCurrentLayoutSettings();
            // A null worker or layout leaves the window empty, and GetImage then returns a
            // snapshot without an image.
            if (layout == null)
            {
                return;
            }
            foreach (FlywayGridPosition position in layout.GetFlywaysGridPositions())
            {
                _flyways.Add(new FlywayDetailsForHDMIConnection(position, layout) { IsMaster = position.IsMasterNode });
            }
            foreach (FlywayDetailsForHDMIConnection flyway in _flyways)
            {
                // The error test comes first, so a master flyway in error is drawn red, not green.
                Border tile = new Border
                {
                    Width = flyway.GridSizeX * CellPixels,
                    Height = flyway.GridSizeY * CellPixels,
                    BorderBrush = Brushes.Black,
                    BorderThickness = new Thickness(1),
                    Background = flyway.Error != 0 || flyway.IsFlywayLinkFaulty ? Brushes.IndianRed : flyway.IsMaster ? Brushes.LightGreen : Brushes.LightGray,
                    Child = new TextBlock { Text = flyway.FlywayID.ToString(), HorizontalAlignment = HorizontalAlignment.Center, VerticalAlignment = VerticalAlignment.Center }
                };
                Canvas.SetLeft(tile, flyway.DisplayGridX * CellPixels);
                Canvas.SetTop(tile, flyway.DisplayGridY * CellPixels);
                _canvas.Children.Add(tile);
                // Width is NaN until it is first set, so it counts as 0. For example, a tile at
                // DisplayGridX 2 with GridSizeX 3 pushes the width to at least (2 + 3) × 40 = 200
                // pixels.
                _canvas.Width = System.Math.Max(double.IsNaN(_canvas.Width) ? 0 : _canvas.Width, (flyway.DisplayGridX + flyway.GridSizeX) * CellPixels);
                _canvas.Height = System.Math.Max(double.IsNaN(_canvas.Height) ? 0 : _canvas.Height, (flyway.DisplayGridY + flyway.GridSizeY) * CellPixels);
            }
        }

        /// <summary>
        /// The drawn layout as a PNG (no image when there is no layout).
        /// </summary>
        public Task<PMNETDiagnosisSnapshot> GetImage()
        {
            PMNETDiagnosisSnapshot snapshot = new PMNETDiagnosisSnapshot();
            if (_flyways.Count > 0)
            {
                // Measuring and arranging by hand gives the canvas and tiles a layout even if the
                // window was never shown, and RenderTargetBitmap needs that layout to draw them.
                _canvas.Measure(new Size(_canvas.Width, _canvas.Height));
                _canvas.Arrange(new Rect(0, 0, _canvas.Width, _canvas.Height));
                // At 96 DPI one device-independent unit is one pixel, so the bitmap has exactly
                // the canvas size.
                RenderTargetBitmap bitmap = new RenderTargetBitmap((int)_canvas.Width, (int)_canvas.Height, 96, 96, PixelFormats.Pbgra32);
                bitmap.Render(_canvas);
                PngBitmapEncoder encoder = new PngBitmapEncoder();
                encoder.Frames.Add(BitmapFrame.Create(bitmap));
                using (MemoryStream stream = new MemoryStream())
                {
                    encoder.Save(stream);
                    snapshot.PngImage = stream.ToArray();
                }
            }
            return Task.FromResult(snapshot);
        }
    }
}
