using System;
using System.Drawing;
using System.Collections.Generic;
using System.Xml;
using qualelia.View.Utility;

namespace qualelia.View.FFT
{
    // class that manages the layout of the chart, e.g. dimensions and alignment
    class LayoutManager
    {
        // free space at the borders of the chart area
        private const int SideSpace = 2;
        // minimum size of the back plane in pixels
        private static Size MinPlanePixSize = new Size(20, 20);

        // owner
        Manager manager;

        // settings
        LayoutSettings settings;

        // front (visible) plane
        Size planeSize; // total side of plane, excrl. borders etc
        SizeF planeOffset; // pixel offset for back plane, plane 0 has offset 0
        Point backPlaneCenter; // X and Y coords of back plane
        Point backPlaneOrigin; // X and Y coords at first that the back plane is visible (left, top)

        public LayoutManager(Manager manager)
        {
            this.manager = manager;
            settings = new LayoutSettings();
        }

        // copy of the current settings
        public LayoutSettings CreateSettings()
        {
            return settings.Clone();
        }

        // properties
        public bool ShowPlanes
        {
            get { return settings.showPlanes; }
            set { settings.showPlanes = value; }
        }

        public Alignment BaseAlign
        {
            get { return settings.baseAlign; }
        }
        public Alignment ValueAlign
        {
            get { return settings.ValueAlign; }
        }
        public bool BaseFlipped
        {
            get { return settings.baseFlipped; }
        }
        public bool ValueFlipped
        {
            get { return settings.valueFlipped; }
        }
        public bool HorFlipped
        {
            get { return settings.baseAlign == Alignment.Horizontal ? settings.baseFlipped : settings.valueFlipped; }
        }
        public bool VerFlipped
        {
            get { return settings.baseAlign == Alignment.Horizontal ? settings.valueFlipped : settings.baseFlipped; }
        }
        public int PlaneCount
        {
            get { return settings.showPlanes ? settings.planeCount : 1; }
        }
        public Size PlaneSize
        {
            get { return planeSize; }
        }
        public Position PerspHorPos
        {
            get { return settings.fctBackPlaneCenterV < 0.5 ? Position.BottomRight : Position.TopLeft; }
        }
        public Position PerspVerPos
        {
            get { return settings.fctBackPlaneCenterH < 0.5 ? Position.BottomRight : Position.TopLeft; }
        }
        public Position GetBasePos(Position prefPos)
        {
            // text positions of legends for 2D charts
            if (PlaneCount <= 1)
                return prefPos; // normal

            // Perspective -> always same text pos
            return settings.baseAlign == Alignment.Horizontal ? PerspHorPos : PerspVerPos;
        }
        public Position GetValuePos(Position prefPos)
        {
            // text positions of legends for 2D charts
            if (PlaneCount <= 1)
                return prefPos; // normal

            // Perspective -> always same text pos
            return settings.baseAlign == Alignment.Horizontal ? PerspVerPos : PerspHorPos;
        }
        public DoubleTickList HorTickList // the tick list for the X axis direction
        {
            get { return this.BaseAlign == Alignment.Horizontal ? manager.AbManager.TickList : manager.AcManager.ValueAxes[0].Layout.TickList; }
        }
        public DoubleTickList VerTickList // the tick list for the Y axis direction
        {
            get { return this.BaseAlign == Alignment.Horizontal ? manager.AcManager.ValueAxes[0].Layout.TickList : manager.AbManager.TickList; }
        }
        // back plane position
        public Point BackPlaneOrigin
        {
            get { return backPlaneOrigin; }
        }
        public Point BackPlaneCenter
        {
            get { return backPlaneCenter; }
        }
        // offset of back planes (untill back), with int of plane number from back => index in list
        public Size GetPlaneOffset(int iFromBack)
        {
            if (PlaneCount <= 1)
                return Size.Empty;
            return Size.Round(
                new SizeF(backPlaneOrigin.X + iFromBack * planeOffset.Width,
                    backPlaneOrigin.Y + iFromBack * planeOffset.Height)
            );
        }
        public Size FrontPlaneOffset
        {
            get { return GetPlaneOffset(PlaneCount - 1); }
        }
        // bounds of the front plane
        public Rectangle FrontPlaneBounds
        {
            get { return new Rectangle(new Point(GetPlaneOffset(PlaneCount - 1)), planeSize); }
        }
        // set the center of the back plane => relative to chart and within limits
        public void SetBackPlaneCenter(Point pChart)
        {
            // if there is only 1 plane => nothing to control
            if (this.PlaneCount <= 1)
                return;

            // limit the position to inside the chart
            Size szChart = manager.Chart.Size;
            // do not allow the back plane to disappear at the sides, use min plane size
            int xmin = MinPlanePixSize.Width / 2, ymin = MinPlanePixSize.Height / 2;
            pChart.X = Math.Min(szChart.Width - xmin, Math.Max(xmin, pChart.X));
            pChart.Y = Math.Min(szChart.Height - ymin, Math.Max(ymin, pChart.Y)); 

            // calculate fraction
            settings.fctBackPlaneCenterH = pChart.X / (double)szChart.Width;
            settings.fctBackPlaneCenterV = pChart.Y / (double)szChart.Height;

            // recalc position
            this.UpdateHorPlaneData(szChart.Width);
            this.UpdateVertPlaneData(szChart.Height);
            manager.UpdateAxisPositions(); // prng value axes require repositioning
        }
        private void UpdateHorPlaneData(int width)
        {
            if (this.PlaneCount > 1)
            {
                backPlaneCenter.X = (int)(width * settings.fctBackPlaneCenterH);
                int side = Math.Min(backPlaneCenter.X, width - backPlaneCenter.X);
                backPlaneOrigin.X = backPlaneCenter.X - side;
                planeSize.Width = side * 2;
                planeOffset.Width = ((width - planeSize.Width) /
                    (float)(PlaneCount - 1)) * (settings.fctBackPlaneCenterH < 0.5 ? 1 : -1);
            }
            else
            {
                planeSize.Width = width;
                planeOffset.Width = 0;
                backPlaneOrigin.X = 0;
            }
        }
        private void UpdateVertPlaneData(int height)
        {
            if (this.PlaneCount > 1)
            {
                backPlaneCenter.Y = (int)(height * settings.fctBackPlaneCenterV);
                int side = Math.Min(backPlaneCenter.Y, height - backPlaneCenter.Y);
                backPlaneOrigin.Y = backPlaneCenter.Y - side;
                planeSize.Height = side * 2;
                planeOffset.Height = ((height - planeSize.Height) /
                    (float)(PlaneCount - 1)) * (settings.fctBackPlaneCenterV < 0.5 ? 1 : -1); 
            }
            else
            {
                planeSize.Height = height;
                planeOffset.Height = 0;
                backPlaneOrigin.Y = 0;
            }
        }
        
        // recalculate the dimensions of a single chart 
        public void DoLayout()
        {
            using (Graphics g = manager.View.CreateGraphics())
                InternalLayout(g, true, true);
        }
        // recalculate the dimensions of a chart from a given graphics
        public void DoLayout(Graphics gfx)
        {
            InternalLayout(gfx, true, true);
        }
        public void DoLayout(Graphics gfx, Alignment calcAlign)
        {
            InternalLayout(gfx, calcAlign == Alignment.Horizontal, calcAlign == Alignment.Vertical);
        }
        private void InternalLayout(Graphics gfx, bool calcHor, bool calcVert)
        {
            // cached top, right, bottom and left
            Rectangle rct = manager.Bounds;
            int T = rct.Top + SideSpace, L = rct.Left + SideSpace,
                R = rct.Right - SideSpace, B = rct.Bottom - SideSpace;
            List<Axis> topAxes = manager.TopAxes, leftAxes = manager.LeftAxes,
                rightAxes = manager.RightAxes, botAxes = manager.BottomAxes;
            int axisHeight = manager.HorAxisHeight(gfx);
            int origTop = T + topAxes.FindAll(delegate(Axis a) { return a.Control.Visible; }).Count * axisHeight;
            int origBottom = B - botAxes.FindAll(delegate(Axis a) { return a.Control.Visible; }).Count * axisHeight;
            // check if needs to recalc the back plane offset in Y order to get proper y-size
            this.UpdateVertPlaneData(origBottom - origTop);
            if (this.PlaneCount > 1)
            {
                // find out if back plane is top or bottom
                if (settings.fctBackPlaneCenterV < 0.5)
                    origTop = origBottom - planeSize.Height; // back plane at bottom
                else
                    origBottom = origTop + planeSize.Height;
            }

            if (BaseAlign == Alignment.Vertical)
            {
                // position tick axis
                if (calcVert)
                {
                    Axis tick = manager.AbManager.TickAxis;
                    tick.Control.Bounds = new Rectangle(tick.Control.Left, origTop,
                        tick.Control.Width, origBottom - origTop);
                    tick.CurrentScale.UpdatePixelRatio(tick.Control.PixelMin, tick.Control.PixelMax);
                    manager.AbManager.UpdateTickList();
                }
            }

            // position left and right axes
            // leftside axes
            foreach (Axis a in leftAxes)
            {
                a.Control.Location = new Point(L, origTop);
                a.Control.Height = origBottom - origTop;
                if (calcVert)
                {
                    a.CurrentScale.UpdatePixelRatio(a.Control.PixelMin, a.Control.PixelMax);
                    a.Layout.DoLayout(gfx);
                }
                if (a.Control.Visible)
                    L += a.Control.Width;
            }
            // rightside axes
            foreach (Axis a in rightAxes)
            {
                a.Control.Top = origTop;
                a.Control.Height = origBottom - origTop;
                if (calcVert)
                {
                    a.CurrentScale.UpdatePixelRatio(a.Control.PixelMin, a.Control.PixelMax);
                    a.Layout.DoLayout(gfx);
                }
                a.Control.Left = R - a.Control.Width;
                if (a.Control.Visible)
                    R -= a.Control.Width;
            }
            // check if needs to recalc the back plane offset in X order to get proper x-size
            this.UpdateHorPlaneData(R - L);
            int origLeft = L, origRight = R;
            if (this.PlaneCount > 1)
            {
                // find out if back plane is left or right
                if (settings.fctBackPlaneCenterH < 0.5)
                    origLeft = origRight - planeSize.Width; // back plane at left
                else
                    origRight = origLeft + planeSize.Width;
            }

            if (BaseAlign == Alignment.Horizontal)
            {
                // position the tickaxis
                if (calcHor)
                {
                    Axis tick = manager.AbManager.TickAxis;
                    tick.Control.Bounds = new Rectangle(origLeft, tick.Control.Top,
                        origRight - origLeft, tick.Control.Height);
                    tick.CurrentScale.UpdatePixelRatio(tick.Control.PixelMin, tick.Control.PixelMax);
                    manager.AbManager.UpdateTickList();
                }
            }

            // top axes
            foreach (Axis a in topAxes)
            {
                a.Control.Location = new Point(origLeft, T);
                a.Control.Width = origRight - origLeft;
                if (calcHor)
                {
                    a.CurrentScale.UpdatePixelRatio(a.Control.PixelMin, a.Control.PixelMax);
                    a.Layout.DoLayout(gfx);
                }
                if (a.Control.Visible)
                    T += a.Control.Height;
            }
            // bottom axes
            foreach (Axis a in botAxes)
            {
                a.Control.Location = new Point(origLeft, B - axisHeight);
                a.Control.Width = origRight - origLeft;
                if (calcHor)
                {
                    a.CurrentScale.UpdatePixelRatio(a.Control.PixelMin, a.Control.PixelMax);
                    a.Layout.DoLayout(gfx);
                }
                if (a.Control.Visible)
                    B -= a.Control.Height;
            }
            // chart
            manager.Chart.Bounds = new Rectangle(L, T, R - L, B - T);
            manager.MarkerManager.UpdateBounds(gfx);
        }

        // take over new settings and determine what needs to be updated
        public void ApplySettings(LayoutSettings newSettings, SettingsActions actions)
        {
            LayoutSettings oldSettings = settings;
            settings = newSettings;

            // alignment changed => realign all axes
            if (oldSettings.baseAlign != settings.baseAlign)
            {
                actions.FullLayout = true;
                foreach (Axis a in manager.AbManager.Axes)
                    a.Layout.Align = settings.baseAlign;
                foreach (AxisValue a in manager.AcManager.ValueAxes)
                    a.Layout.Align = settings.ValueAlign;
                manager.UpdateAxisPositions();
            }
            // flipping of base axes
            if (oldSettings.baseFlipped != settings.baseFlipped)
            {
                actions.FullLayout = true;
                foreach (Axis a in manager.AbManager.Axes)
                    a.Layout.Flipped = settings.baseFlipped;
            }
            // flipping of value axes
            if (oldSettings.valueFlipped != settings.valueFlipped)
            {
                actions.FullLayout = true;
                foreach (AxisValue a in manager.AcManager.ValueAxes)
                    a.Layout.Flipped = settings.valueFlipped;
            }
            // planes switched on or off
            if (oldSettings.showPlanes != settings.showPlanes)
            {
                actions.FullLayout = true;
                manager.UpdateAxisPositions();
                manager.View.BtnIsometryChecked = newSettings.showPlanes;
            }
            else if (settings.showPlanes && oldSettings.planeCount != settings.planeCount)
            {
                actions.FullLayout = true;
            }
        }

        public void SaveToXml(XmlTextWriter xmlOut)
        {
            settings.SaveToXml(xmlOut);
        }
    }
}
