/*
 * Draws a black horizontal band on a transparent control as reversible screen lines. Drawing the
 * band a second time at the same place undoes it, so a move first repaints the old rectangle and
 * then the new one.
 */
using System.Windows.Forms;
using System.Drawing;

namespace qualelia.View.Common
{
  /// <summary>
  /// Summary description for LineControl.
  /// </summary>
  public class LineControl : Control
  {
    public LineControl()
    {
      lineRect = new Rectangle (0,0,0,0);
    }

    protected override CreateParams CreateParams
    {
      get
      {
        CreateParams cp = base.CreateParams;
        cp.ExStyle|=32; // transparent background

        return cp;
      }
    }

    /// <summary>
    /// Left empty so nothing erases the content beneath the control.
    /// </summary>
    protected override void OnPaintBackground(PaintEventArgs pevent)
    {
    }

    protected override void OnPaint(PaintEventArgs e)
    {
      if (e.ClipRectangle.IsEmpty)
        return;

      if (!lineRect.IsEmpty)
        PaintRect (e.Graphics, lineRect);
    }

    protected void PaintRect (Graphics g, Rectangle r)
    {
      // DrawReversibleLine works in screen coordinates, so both ends are converted first; one line
      // is drawn per row, so a height of 3 covers y, y+1 and y+2.
      Point p1 = PointToScreen (new Point (r.X, r.Y));
      Point p2 = PointToScreen (new Point (r.Right, r.Y));

      int y=p1.Y;
      for (int i=0; i<r.Height; i++)
      {
        p1.Y = p2.Y = y+i;
        ControlPaint.DrawReversibleLine (p1, p2, Color.Black);
      }
    }


    protected Rectangle lineRect;
    public Rectangle LineRect
    {
      set 
      {
        Invalidate(lineRect);
        Update();
        lineRect = value;
        Invalidate();
        Update();
      }

      get
      {
        return lineRect;
      }
    }

    public void MoveToY (int y)
    {
      // Repaints while lineRect still holds the old position, so the band is drawn over itself and
      // disappears before it moves.
      Invalidate(lineRect);
      Update();
      lineRect.Y = y;
      Invalidate (lineRect);
      Update();
    }

    public void MoveToX (int x)
    {
      Invalidate(lineRect);
      Update();
      lineRect.X = x;
      Invalidate (lineRect);
      Update();
    }
  }
}
