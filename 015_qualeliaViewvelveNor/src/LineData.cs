/*
 * Holds one row of a timeline: a set of date ranges, the envelope around them, and the pixel
 * rectangles used to draw them. A range is either merged with the ranges it overlaps or appended
 * as it is. Both paths widen the envelope and mark the list unsorted. CalcVisuals must run before
 * Paint, because Paint only draws the rectangles and baseline position that CalcVisuals or SetTop
 * last stored.
 */
using System;
using System.Drawing;
using System.Collections.Generic;

namespace qualelia.View.velveNor
{
  class LineData
  {
    #region Private data

    string name;
    bool sorted;
    bool selected;
    DateTime dtCurrent;
    DateTime dtMinRing;
    LineRange totalRange;
    List<LineRange> ranges;
    List<Rectangle> paintRects;

    /// <summary>
    /// Y coordinate of the baseline drawn under the bars, set by CalcVisuals or SetTop.
    /// </summary>
    int bottom;

    #endregion

    #region Construction
    public LineData()
    {
      name = "";
      sorted = false;
      selected = true;
      dtCurrent = DateTime.MinValue;
      dtMinRing = DateTime.MaxValue;
      totalRange = new LineRange();
      ranges = new List<LineRange>();
      paintRects = new List<Rectangle>();
    }
    #endregion

    #region Private logic
    /// <summary>
    /// Widens totalRange to cover newRange. It must run before newRange is stored, because an empty
    /// list makes the default range get replaced rather than widened.
    /// </summary>
    private void PreAdd(LineRange newRange)
    {
      if (ranges.Count == 0)
      {
        totalRange = newRange;
        return;
      }
      totalRange = new LineRange(
        newRange.Begin < totalRange.Begin ? newRange.Begin : totalRange.Begin,
        newRange.End > totalRange.End ? newRange.End : totalRange.End);
    }
    #endregion

    #region Public logic

    public void Add(LineRange newRange)
    {
      sorted = false;
      PreAdd(newRange);

      // Collects newRange plus each stored range it intersects and removes those in place, with
      // i-- so the shifted index is checked again. Their union is then stored as one range.
      List<LineRange> intersecting = new List<LineRange>();
      intersecting.Add(newRange);
      for (int i = 0; i < ranges.Count; i++)
      {
        if (newRange.Intersects(ranges[i]))
        {
          intersecting.Add(ranges[i]);
          ranges.RemoveAt(i);
          i--;
        }
      }
      ranges.Add(LineRange.Union(intersecting));
    }

    /// <summary>
    /// Appends without merging, so the caller must make sure newRange overlaps nothing already
    /// stored.
    /// </summary>
    public void AddNonIntersecting(LineRange newRange)
    {
      sorted = false;
      PreAdd(newRange);
      ranges.Add(newRange);
    }

    public LineRange TotalRange
    {
      get { return totalRange; }
    }

    public TimeSpan TotalSpan
    {
      get
      {
        // Zero while empty, since totalRange then still holds its default.
        if (ranges.Count == 0) return TimeSpan.FromTicks(0);
        return totalRange.End - totalRange.Begin;
      }
    }

    public DateTime CurrentTime { get { return dtCurrent; } set { dtCurrent = value; } }

    public DateTime MinTempRing { get { return dtMinRing; } set { dtMinRing = value; } }
    public string Name
    {
      get { return name; }
      set { name = string.IsNullOrEmpty(value) ? "" : value; }
    }

    public bool Selected { get { return selected; } set { selected = value; } }

    public void CalcVisuals(TimeLine line, int top, int height)
    {
      paintRects.Clear();
      bottom = top + height;
      LineRange view = line.Range;
      // bottom is set before this return, so Paint still draws the baseline for an empty row.
      if (ranges == null || ranges.Count == 0) return;

      // Sorting is put off until drawing and skipped until the next Add.
      if (!sorted)
      {
        ranges.Sort();
        sorted = true;
      }

      int newStart, newEnd;
      int maxXpx = -1;
      // With the ranges sorted, a range whose end pixel is not past the furthest end already drawn
      // is covered on screen and gets no rectangle.
      foreach (LineRange range in ranges)
      {
        if (view.Intersects(range))
        {
          newEnd = line.TransFormToPixel(range.End);
          if (newEnd > maxXpx)
          {
            newStart = line.TransFormToPixel(range.Begin);
            if (newStart < 0) newStart = 0;
            if (newEnd > line.Width) newEnd = line.Width;
            // Keeps a width of at least one pixel, so a range that falls inside a single pixel
            // stays visible.
            if (newStart == newEnd) newEnd++;
            paintRects.Add(new Rectangle(newStart, top, newEnd - newStart, height));
          }
          maxXpx = newEnd;
        }
      }
    }

    /// <summary>
    /// Moves the existing rectangles to a new row position without recomputing their x extent.
    /// </summary>
    public void SetTop(int top, int height)
    {
      bottom = top + height;
      for (int i = 0; i < paintRects.Count; i++)
      {
        paintRects[i] = new Rectangle(paintRects[i].X, top, paintRects[i].Width, height);
      }
    }

    public void Paint(Graphics gfx, int pxTemp)
    {
      Pen myPermPen, myTempPen;
      Brush myPermBrush, myTempBrush;
      if (selected)
      {
        myPermPen = TimeLine.PenPerm;
        myTempPen = TimeLine.PenTemp;
        myPermBrush = TimeLine.BrushPerm;
        myTempBrush = TimeLine.BrushTemp;
      }
      else
      {
        myPermPen = TimeLine.PenPermGray;
        myTempPen = TimeLine.PenTempGray;
        myPermBrush = TimeLine.BrushPermGray;
        myTempBrush = TimeLine.BrushTempGray;
      }

      // Draws only within the clip area, which pxTemp splits: the permanent style goes left of
      // that pixel and the temporary style goes right of it.
      RectangleF rectF = gfx.ClipBounds;
      if (rectF.Right < pxTemp) //only permanent
        gfx.DrawLine(myPermPen, rectF.Left, bottom, rectF.Right, bottom);
      else if (rectF.Left > pxTemp)//only temp
        gfx.DrawLine(myTempPen, rectF.Left, bottom, rectF.Right, bottom);
      else //intersects
      {
        gfx.DrawLine(myPermPen, rectF.Left, bottom, pxTemp, bottom);
        gfx.DrawLine(myTempPen, pxTemp, bottom, rectF.Right, bottom);
      }

      foreach (Rectangle rect in paintRects)
      {
        if (rect.Left <= rectF.Right && rect.Right >= rectF.Left)
        {
          if (rect.Right < pxTemp) //only permanent
          {
            gfx.FillRectangle(myPermBrush, rect);
            gfx.DrawRectangle(myPermPen, rect);
          }
          else if (rect.Left > pxTemp) //only temp
          {
            gfx.FillRectangle(myTempBrush, rect);
            gfx.DrawRectangle(myTempPen, rect);
          }
          else //intersects
          {
            // A bar that straddles pxTemp is filled in two parts and outlined as two boxes, with a
            // one-pixel gap at pxTemp.
            gfx.FillRectangle(myPermBrush, rect.Left, rect.Top, pxTemp - rect.Left, rect.Height);
            gfx.FillRectangle(myTempBrush, pxTemp, rect.Top, rect.Right - pxTemp, rect.Height);
            gfx.DrawRectangle(myPermPen, rect.Left, rect.Top, pxTemp - rect.Left - 1, rect.Height);
            gfx.DrawRectangle(myTempPen, pxTemp + 1, rect.Top, rect.Right - pxTemp, rect.Height);
          }
        }
      }
    }

    #endregion
  }
}
