using System.Drawing;
using System.Windows.Forms;

namespace qualelia.View.Utility
{
    /// <summary>
    /// Common base of printable view controls and their children: tells the paint code
    /// whether it is drawing for the printer.
    /// </summary>
    public class CustomPrintControlBase : Control
    {
        public CustomPrintControlBase()
        {
            SetStyle(ControlStyles.OptimizedDoubleBuffer | ControlStyles.AllPaintingInWmPaint | ControlStyles.UserPaint, true);
        }

        public virtual bool Printing
        {
            get { return false; }
        }
    }

    /// <summary>
    /// A view control that prints itself: <see cref="Print"/> sizes the control to the print
    /// rectangle, lets the derived class draw with <see cref="PrintTo"/> and restores the screen
    /// state afterwards (<see cref="PostPrint"/>).
    /// </summary>
    public class CustomPrintControl : CustomPrintControlBase
    {
        private bool printing;

        public override bool Printing
        {
            get { return printing; }
        }

        public void Print(Graphics printGfx, Rectangle printRect)
        {
            Rectangle oldBounds = Bounds;
            Control parent = Parent;
            if (parent != null)
                parent.SuspendLayout();
            printing = true;
            try
            {
                PrintTo(printGfx, printRect);
            }
            finally
            {
                printing = false;
                if (Bounds != oldBounds)
                    Bounds = oldBounds;
                if (parent != null)
                    parent.ResumeLayout(false);
                PostPrint();
                Invalidate(true);
            }
        }

        /// <summary>
        /// Draws the control for the printer. The base sizes the control to the print rectangle so
        /// the layout is done for the printed size.
        /// </summary>
        protected virtual void PrintTo(Graphics printGfx, Rectangle printRect)
        {
            if (Size != printRect.Size)
                Size = printRect.Size;
        }

        /// <summary>Called after printing to restore the screen layout.</summary>
        protected virtual void PostPrint()
        {
        }
    }

    /// <summary>
    /// A child control of a <see cref="CustomPrintControl"/>; it prints while its parent does.
    /// </summary>
    public class CustomPrintControlChild : CustomPrintControlBase
    {
        private readonly CustomPrintControl printParent;

        public CustomPrintControlChild(CustomPrintControl parent)
        {
            printParent = parent;
        }

        public override bool Printing
        {
            get { return printParent != null && printParent.Printing; }
        }

        /// <summary>
        /// While printing, the control's rectangle in the coordinates of the printing parent (all
        /// children paint on its one print Graphics); otherwise the usual client rectangle.
        /// </summary>
        public new Rectangle ClientRectangle
        {
            get
            {
                Rectangle rc = base.ClientRectangle;
                if (!Printing)
                    return rc;
                for (Control c = this; c != null && c != printParent; c = c.Parent)
                    rc.Offset(c.Left, c.Top);
                return rc;
            }
        }
    }
}
