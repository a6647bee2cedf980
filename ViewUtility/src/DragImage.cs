/*
 * Shows an image that follows the mouse during a drag: a borderless, top-most, disabled window
 * with 75% opacity, where the given colour is left transparent. A 20 ms timer keeps it at the
 * cursor. Only one image is current; creating another disposes the previous one. The static
 * visibility flag set by ShowImage also holds for images created later.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace qualelia.View.Utility
{
    /// <summary>
    /// An image that follows the mouse while something is dragged: a small borderless window
    /// (the transparent colour left out) kept at the cursor by a timer until disposed.
    /// ShowImage hides and shows the current drag image, e.g. while a view repaints below it.
    /// </summary>
    public class DragImage : IDisposable
    {
        private static DragImage current;
        /// <summary>
        /// Static, so hiding stays in force across drag images until ShowImage(true).
        /// </summary>
        private static bool show = true;

        private Form window;
        private Timer timer;
        /// <summary>
        /// The image point placed under the cursor; the short constructor uses the centre, e.g.
        /// (16, 16) for a 32x32 image.
        /// </summary>
        private readonly Point hotSpot;

        public DragImage(Bitmap image, Color transparent)
            : this(image, transparent, new Point(image.Width / 2, image.Height / 2))
        {
        }

        public DragImage(Bitmap image, Color transparent, Point hotSpot)
        {
            this.hotSpot = hotSpot;
            window = new Form();
            window.FormBorderStyle = FormBorderStyle.None;
            window.ShowInTaskbar = false;
            window.StartPosition = FormStartPosition.Manual;
            window.TopMost = true;
            // A disabled window takes no input, so the drag and drop targets below keep working.
            window.Enabled = false;
            window.BackColor = transparent;
            window.TransparencyKey = transparent;
            window.BackgroundImage = image;
            window.BackgroundImageLayout = ImageLayout.None;
            window.Size = image.Size;
            window.Opacity = 0.75;
            timer = new Timer();
            timer.Interval = 20;
            timer.Tick += new EventHandler(timer_Tick);
            if (current != null)
                current.Dispose();
            current = this;
            MoveToCursor();
            timer.Start();
            // Shows the window only if the static flag allows it.
            UpdateVisibility();
        }

        /// <summary>Shows or hides the current drag image.</summary>
        public static void ShowImage(bool visible)
        {
            show = visible;
            if (current != null)
                current.UpdateVisibility();
        }

        private void UpdateVisibility()
        {
            if (window == null)
                return;
            if (show && !window.Visible)
            {
                // Moved first, so the window does not appear briefly at its old spot.
                MoveToCursor();
                window.Show();
            }
            else if (!show && window.Visible)
                window.Hide();
        }

        private void MoveToCursor()
        {
            Point p = Cursor.Position;
            window.Location = new Point(p.X - hotSpot.X, p.Y - hotSpot.Y);
        }

        private void timer_Tick(object sender, EventArgs e)
        {
            // A hidden window is not moved; it is placed again when shown.
            if (window != null && window.Visible)
                MoveToCursor();
        }

        public void Dispose()
        {
            // Only the current image resets the static reference; disposing an older one leaves
            // the newer one current.
            if (current == this)
                current = null;
            if (timer != null)
            {
                timer.Stop();
                timer.Dispose();
                timer = null;
            }
            if (window != null)
            {
                // The bitmap stays the caller's and is detached before the window is disposed.
                window.BackgroundImage = null;
                window.Dispose();
                window = null;
            }
        }
    }
}
