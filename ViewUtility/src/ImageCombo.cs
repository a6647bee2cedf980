/*
 * A combo box that owner-draws its items. An ImageComboItem pairs display text with an index into
 * the combo's ImageList, and OnDrawItem draws that image, vertically centred, to the left of the
 * text. Items of any other type, or ones whose index lies outside the image list, are drawn as
 * text only, starting at the same left margin.
 */
using System.Drawing;
using System.Windows.Forms;

namespace qualelia.View.Utility
{
    /// <summary>An item of an <see cref="ImageCombo"/>: text and index into its image list.</summary>
    public class ImageComboItem
    {
        private readonly string text;
        private readonly int imageIndex;

        public ImageComboItem(string text, int imageIndex)
        {
            this.text = text;
            this.imageIndex = imageIndex;
        }

        public string Text { get { return text; } }

        public int ImageIndex { get { return imageIndex; } }

        public override string ToString()
        {
            return text;
        }
    }

    /// <summary>A combo box drawing each item's image from ImageList before its text.</summary>
    public class ImageCombo : ComboBox
    {
        private ImageList imageList;

        public ImageCombo()
        {
            // Owner drawing makes the control call OnDrawItem for each item; without it the images
            // would not be drawn.
            DrawMode = DrawMode.OwnerDrawFixed;
        }

        public ImageList ImageList
        {
            get { return imageList; }
            set { imageList = value; }
        }

        protected override void OnDrawItem(DrawItemEventArgs e)
        {
            e.DrawBackground();
            e.DrawFocusRectangle();
            // Index can be -1, for example when the edit area has no selection, so only the
            // background and focus are painted then.
            if (e.Index < 0 || e.Index >= Items.Count)
                return;
            object item = Items[e.Index];
            ImageComboItem ici = item as ImageComboItem;
            int x = e.Bounds.Left + 2;
            if (ici != null && imageList != null && ici.ImageIndex >= 0 && ici.ImageIndex < imageList.Images.Count)
            {
                Image img = imageList.Images[ici.ImageIndex];
                // Centres the image in the row: with a 20-pixel row and 16-pixel images, y is Top
                // + 2.
                int y = e.Bounds.Top + (e.Bounds.Height - imageList.ImageSize.Height) / 2;
                e.Graphics.DrawImage(img, x, y, imageList.ImageSize.Width, imageList.ImageSize.Height);
                x += imageList.ImageSize.Width + 2;
            }
            // A null e.Font falls back to the combo's own Font, and text wider than the row is cut
            // with an ellipsis.
            TextRenderer.DrawText(e.Graphics, item.ToString(), e.Font ?? Font,
                new Rectangle(x, e.Bounds.Top, e.Bounds.Right - x, e.Bounds.Height), e.ForeColor,
                TextFormatFlags.VerticalCenter | TextFormatFlags.Left | TextFormatFlags.EndEllipsis);
            base.OnDrawItem(e);
        }
    }
}
