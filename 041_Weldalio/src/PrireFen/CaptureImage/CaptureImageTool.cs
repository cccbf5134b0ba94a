using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Windows.Forms;

namespace PrireFen.CaptureImage
{
    /// <summary>
    /// The screen-capture dialog: it shows a still of the whole screen, the user drags the area to
    /// keep, and a double click or Enter saves that area as a PNG in the temp folder (SavePath, with
    /// its file name in Filename) and closes with OK. Escape or a right click closes with Cancel.
    /// </summary>
    public class CaptureImageTool : Form
    {
        private readonly Bitmap screen;
        private Point start;
        private Rectangle selection = Rectangle.Empty;
        private bool selecting;

        public string SavePath { get; private set; } = string.Empty;

        public string Filename { get; private set; } = string.Empty;

        public CaptureImageTool()
        {
            var bounds = SystemInformation.VirtualScreen;
            screen = new Bitmap(bounds.Width, bounds.Height);
            using (var g = Graphics.FromImage(screen))
            {
                g.CopyFromScreen(bounds.Location, Point.Empty, bounds.Size);
            }
            FormBorderStyle = FormBorderStyle.None;
            StartPosition = FormStartPosition.Manual;
            Bounds = bounds;
            TopMost = true;
            ShowInTaskbar = false;
            Cursor = Cursors.Cross;
            DoubleBuffered = true;
            KeyPreview = true;
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            e.Graphics.DrawImage(screen, Point.Empty);
            using (var shade = new SolidBrush(Color.FromArgb(100, Color.Black)))
            using (var outside = new Region(ClientRectangle))
            {
                outside.Exclude(selection);
                e.Graphics.FillRegion(shade, outside);
            }
            if (selection.Width > 0 && selection.Height > 0)
            {
                using (var pen = new Pen(Color.DodgerBlue))
                {
                    e.Graphics.DrawRectangle(pen, selection);
                }
            }
        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Right)
            {
                Cancel();
                return;
            }
            if (e.Button == MouseButtons.Left && !selection.Contains(e.Location))
            {
                selecting = true;
                start = e.Location;
                selection = Rectangle.Empty;
                Invalidate();
            }
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            if (selecting)
            {
                selection = Rectangle.FromLTRB(Math.Min(start.X, e.X), Math.Min(start.Y, e.Y), Math.Max(start.X, e.X), Math.Max(start.Y, e.Y));
                Invalidate();
            }
        }

        protected override void OnMouseUp(MouseEventArgs e)
        {
            selecting = false;
        }

        protected override void OnMouseDoubleClick(MouseEventArgs e)
        {
            if (selection.Contains(e.Location))
            {
                Save();
            }
        }

        protected override void OnKeyDown(KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Escape)
            {
                Cancel();
            }
            else if (e.KeyCode == Keys.Enter)
            {
                Save();
            }
        }

        private void Save()
        {
            if (selection.Width <= 0 || selection.Height <= 0)
            {
                return;
            }
            Filename = "capture_" + DateTime.Now.ToString("yyyyMMddHHmmssfff") + ".png";
            SavePath = Path.Combine(Path.GetTempPath(), Filename);
            using (var part = screen.Clone(selection, screen.PixelFormat))
            {
                part.Save(SavePath, ImageFormat.Png);
            }
            DialogResult = DialogResult.OK;
        }

        private void Cancel()
        {
            DialogResult = DialogResult.Cancel;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                screen.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}
