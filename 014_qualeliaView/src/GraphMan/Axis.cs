using System;
using System.Drawing;
using System.Windows.Forms;
using System.Xml;
using qualelia.Utility;
using qualelia.View.Common;
using qualelia.View.Utility;
using System.Collections.Generic;

namespace qualelia.View.GraphMan
{
	public abstract class Axis
	{
        internal AxisLayout layout;

        internal AxisControl control;

		protected Rectangle rectAll;

		protected bool bReverse;

		protected double scaleGain;

		protected double scaleOffset;

		protected List<Scale> scaleStack;

		public abstract GraphManager manager { get; }

        #region abstract

        public abstract AxisType AxisType { get; }

        /// <summary>
        /// Calculate size of axis and channel length in one pass.
        /// </summary>
        /// <param name="g"></param>
        /// <param name="rectOuter">Outer size of axis.</param>
        /// <param name="rectInner">Inner size of axis = channels.</param>
        /// <returns>size of axis (width on Y, height on X).</returns>
        public abstract int OnLayout(Graphics g, Rectangle rectOuter, Rectangle rectInner);

        /// <summary>
        /// Force update of scalefactors of axis and its signals when zoom, change of units of axis, 
        /// or change of size of axis.
        /// </summary>
        public abstract void OnChange();

        /// <summary>
        /// Calculate the scalingvalues of the axis. Gain and offset for
        /// the transformation of nonpixel values to pixel values.
        /// </summary>
        protected abstract void UpdateScalingFactors();

        #endregion


        public Rectangle RectAll
		{
			get { return rectAll; }
			set 
			{ 
				rectAll = value;
				if (control != null) control.Bounds = rectAll;
			}
		}

		public GdiResources gdi
		{
			get { return manager.Gdi; }
		}

		public virtual ScientificMode DisplayMode 
		{ 
			get { return ScientificMode.Auto; }
			set { }
		}

        /// <summary>
        /// zoomed horizontal Start.
        /// </summary>
		public double X
		{
			get { return ZoomedScale.X; }
		}

		/// <summary>
		/// zoomed vertical Start
		/// </summary>
		public double Y
		{
			get { return ZoomedScale.Y; }
		}
		
		/// <summary>
		/// Y only
		/// </summary>
		public bool Reverse
		{
			get { return bReverse; }
		}

		/// <summary>
		/// Vertical or horizontal pixels between Start and ey
		/// </summary>
		public int pixelRange
		{
			get
			{
                if (layout != null)
                {
                    return layout.pixelRange;
                }
                return 1;
            }
		}

		/// <summary>
		/// X and Y only
		/// </summary>
		public virtual bool Visible { get { return true; } }

        /// <summary>
		/// X and Y only
		/// </summary>
		public virtual bool AllowScaleChanges {get {return true;} }

        public Axis(Scale scale)
        {
            scaleStack = new List<Scale>();
            if (scale != null)
            {
                scaleStack.Add(scale);
            }
        }

        /// <summary>
        /// Do what has to be done at the end of a call to GraphManager::OnLayout().
        /// The sizing of the axis has been set.
        /// </summary>
        public virtual void OnEndLayout()
        {
            if (control != null) control.Visible = true;
            UpdateScalingFactors();
        }

        /// <summary>
        /// Do what has to be done when the axis is deleted, i.e. when the channel
        /// is deleted, or the axis is moved to another graph.
        /// </summary>
        public virtual void OnRemove()
        {
            if (control != null)
            {
                manager.SuspendLayout();
                manager.Controls.Remove(control);
                control.Dispose();
                control = null;
                manager.ResumeLayout(false);
            }
        }

        /// <summary>
        /// Create the control and add it to the manager.
        /// </summary>
        protected virtual void CreateControl()
        {
            if (control == null)
            {
                manager.SuspendLayout();
                control = new AxisControl(this);
                manager.Controls.Add(control);
                manager.ResumeLayout(false);
            }
        }

        /// <summary>
        /// paint the contol in a graphics of the manager.
        /// </summary>
        /// <param name="g">parent graphics</param>
        /// <param name="rect"></param>
        public virtual void OnPaint(Graphics g, Rectangle rect)
        {
            if (layout != null) layout.OnPaint(g, rect);
        }

		public virtual void GetScalingFactors(out double gain, out double offset)
		{
			gain = scaleGain;
			offset = scaleOffset;
		}
		/// <summary>
		/// DFD-value to to pixel-value transformation
		/// </summary>
		/// <param name="val"></param>
		/// <returns></returns>
		public virtual double ScaleToPixel(double val)
		{
			return (val * scaleGain + scaleOffset);
		}
		/// <summary>
		/// pixel value to dfd-value transformation
		/// </summary>
		/// <param name="val"></param>
		/// <returns></returns>
		public virtual double PixelToScale(double val)
		{
			return (val - scaleOffset) / scaleGain; 
		}
		/// <summary>
		/// compare start and End values of zoomed scale
		/// </summary>
		/// <param name="axis"></param>
		/// <returns></returns>
		public virtual bool IsEqual(Axis axis)
		{
			return ZoomedScale.IsEqualRange(axis.Zoomed);
		}

        #region Scale

		/// <summary>
		/// not zoomed
		/// </summary>
        public Scale Unzoomed
		{
			get	{ return scaleStack[0].Clone(); }
			set
			{
                bool bUpdate = IsZoomed || !scaleStack[0].Equals(value);
				if (bUpdate)
				{
                    ZoomLevel = 0;
					scaleStack[0] = value.Clone();
					OnChange();
				}
			}
		}

		/// <summary>
		/// zoomed
		/// </summary>
        public Scale Zoomed
		{
			get	{ return scaleStack[ZoomLevel].Clone(); }
			set
			{
                if (value == null) return;
				if (!scaleStack[ZoomLevel].Equals(value))
				{
					scaleStack[ZoomLevel] = value.Clone();
					OnChange();
				}
			}
		}

        internal Scale ZoomedScale
        {
            get { return scaleStack[ZoomLevel]; }
        }

        /// <summary>
        /// Zoomlevel
        /// </summary>
        public virtual int ZoomLevel
        {
            get { return scaleStack.Count - 1; }
            set 
            {
                value = Math.Max(0, value);
                if (value != ZoomLevel)
                {
                    while (value > ZoomLevel) scaleStack.Add(Zoomed);
                    while (value < ZoomLevel) scaleStack.RemoveAt(ZoomLevel);
                    OnChange();
                }
            }
        }
        /// <summary>
        /// ZoomLevel > 0
        /// </summary>
        public bool IsZoomed
        {
            get { return ZoomLevel > 0; }
        }

        /// <summary>
        /// ZoomLevel -= 1 if zoomed. Zoomlevel is not allowed to be &lt;0.
        /// </summary>
        public void ZoomOut()
        {
            if (IsZoomed) ZoomLevel -= 1;
        }

        /// <summary>
        /// ZoomLevel = 0.
        /// </summary>
        public void ZoomOutAll()
        {
          ZoomLevel = 0;
        }

        /// <summary>
        /// scaleStack.Add(Zoomed.Zoom(xFrom, xTo));  OnChange().
        /// </summary>
        public virtual void ZoomIn(double xFrom, double xTo)
        {
            scaleStack.Add(Zoomed.Zoom(xFrom, xTo));
            OnChange();
        }
        /// <summary>
        /// ZoomedScale.Zoom(mouseWheel); OnChange().
        /// </summary>
        /// <param name="mouseWheel"></param>
        /// <returns>Resulting scale</returns>
        public virtual Scale Zoom(int mouseWheel)
        {
            Scale nz = ZoomedScale;
            nz.Zoom(mouseWheel);
            OnChange();
            return nz;
        }

        /// <summary>
        /// zero implementation in Axis class.
        /// </summary>
        public virtual void AutoScale() { }

        #endregion
		public void SaveToXml(XmlTextWriter xmlOut)
		{
			xmlOut.WriteStartElement("Axis");
			xmlOut.WriteAttributeString("Type",((int)this.AxisType).ToString());
            if (this is XAxis)
            {
                ((XAxis)this).ManualScale.SaveToXml(xmlOut);
            }
            else
            {
                ZoomedScale.SaveToXml(xmlOut);
            }

			InternalSaveToXml(xmlOut);

			xmlOut.WriteEndElement();
		}

		protected virtual void InternalSaveToXml(XmlTextWriter xmlOut)
		{}

		public static Axis LoadFromXml(XmlNode axisNode, GraphManager manager, Graph graph, Int32 version)
		{
			if (axisNode.Name != "Axis") axisNode = axisNode["Axis"];

			string typeString = axisNode.Attributes["Type"].Value;

			AxisType typ;
			
			if (version < 4)
				typ = (AxisType)Enum.Parse(typeof(AxisType), typeString);
			else
				typ = (AxisType)Int32.Parse(typeString);

            if (manager.PlrMode)
            {
                if (typ == AxisType.Time || typ == AxisType.FixedTime)
                    typ = (Preferences.PlrXAxis.Mode == PlrXAxisMode.Time) ? AxisType.PlrTime : AxisType.PlrLength;
            }
            else
            {
                if (typ == AxisType.PlrLength || typ == AxisType.PlrTime)
                    typ = AxisType.Time;
            }

			Axis axis = null;

			switch(typ)
			{
				case AxisType.Time:
					ScaleTime scaleTime = ScaleTime.LoadFromXml(axisNode);
					axis = new TimeAxis(manager,scaleTime);
					break;
				case AxisType.FixedTime:
					ScaleTime scaleFixedTime = ScaleTime.LoadFromXml(axisNode);
					axis = new FixedTimeAxis(manager,scaleFixedTime);
					break;
				case AxisType.Y:
					ScaleDouble scale = ScaleDouble.LoadFromXml(axisNode);
					axis = new YAxis(graph, scale);
					break;
				case AxisType.Z:
					axis = graph.yAxises[0];
					axis.scaleStack[0] = ScaleDouble.LoadFromXml(axisNode);
					break;
				case AxisType.Color:
					axis = ((Graph2D)graph).ColorAxis;
					axis.scaleStack[0] = ScaleDouble.LoadFromXml(axisNode);
					break;
				case AxisType.PlrTime:
					SegmentedScaleTime plrScaletime = SegmentedScaleTime.LoadFromXml(axisNode);
					axis = new PlrXAxis(manager,plrScaletime);
					break;
				case AxisType.PlrLength:
					SegmentedScaleLength plrScaleLength = SegmentedScaleLength.LoadFromXml(axisNode);
					axis = new PlrLengthAxis(manager,plrScaleLength);
					break;
				case AxisType.TimeLimited:
					LimitedScaleTime lScaletime = LimitedScaleTime.LoadFromXml(axisNode);
					axis = new TimeAxis(manager,lScaletime);
					break;
				default:
					throw new Exception();
			}

            axis.InternalLoadFromXml(axisNode, version);
			return axis;
		}

		/// <summary>
		/// Do nothing, other than Signal class
		/// </summary>
		/// <param name="axisNode"></param>
		/// <param name="version"></param>
        protected virtual void InternalLoadFromXml(XmlNode axisNode, Int32 version)
		{}

		/// <summary>
		/// Called, when all channels need to be added, Dfd dialog, save
		/// Only for Signal classes.
		/// </summary>
		/// <param name="channels"></param>
        public virtual void GetAllChannels(List<string> channels)
		{}

        /// <summary>
        /// Print this object.
        /// </summary>
        /// <param name="printGfx"></param>
        public virtual void Print(Graphics printGfx)
        {
            if (control != null)
            {
                control.PaintAxis(printGfx, control.Bounds);
            }
        }
	}
}
