/*
 * Hosts an FFT chart as a WinForms control, with a toolbar whose buttons drive a Manager that owns
 * the axes, layout, markers, legend and painting. Host callbacks (time advance, drag, adding
 * channels, XML load and save, properties, printing) are forwarded to that manager. After a state
 * change the handlers mostly run the same refresh chain: change axis or layout state, recompute
 * layout with a temporary Graphics, update markers, call CalcPaintData, then Invalidate. Play and
 * pause state lives both in the manager and in which of btnPlay or btnPause is enabled, so the
 * Realtime setter and the drag handlers go through the button handlers to keep them matched.
 */
using System;
using System.Drawing;
using System.Collections.Generic;
using System.Windows.Forms;
using qualelia.Client;
using System.Xml;
using qualelia.View.Utility;
using qualelia.Client.View;
using qualelia.Client.Data;
using qualelia.View.FFT.Dialogs;
using qualelia.View.FFT.Properties;
using System.Runtime.CompilerServices;
namespace qualelia.View.FFT
{
	/// <summary>
	/// Main FFTView control
	/// </summary>
	internal class FFTView : CustomPrintControl, IView, IViewWithProperties, IObservedFFT, IPrintable
	{
		public static string PluginViewType = "FFTView";
		private string name = FFTView.PluginViewType;
		/// <summary>
		/// Refresh period reported to the host: 50 ms normally, raised to 250 ms by ShowProperties
		/// while the modal dialog is open and set back to 50 ms afterwards.
		/// </summary>
		private TimeSpan updateTime = TimeSpan.FromMilliseconds(50);
		/// <summary>
		/// Started by OnResize; its tick stops it and runs DoLayout, so the chart is relaid out at
		/// most once per 150 ms tick rather than on every resize event.
		/// </summary>
		private System.Windows.Forms.Timer resizeTimer;
		private ToolStrip toolbar;
		private IViewHost host;
		private DelayProvider provider;
		private Manager manager;
		private ToolStripButton btnMarkers;
		private ToolStripButton btnIsometry;
		private ToolStripButton btnAutoColor;
		private ToolStripButton btnAutoScaleAll;
		private ToolStripButton btnZoomUndo;
		private ToolStripButton btnZoomClear;
		private ToolStripButton btnPlay;
		private ToolStripButton btnPause;
		bool bLocked;
		bool bHidden;
		/// <summary>
		/// Minus one means no time reference has been seen yet; AdvanceTime only records the first
		/// reference it receives.
		/// </summary>
		long prevRef = -1;
		/// <summary>
		/// FFTView constructor
		/// </summary>
		/// <param name="plrHost">Determines whether this is an FFT view in IPlayer</param>
		public FFTView(bool plrHost, IViewHost host)
		{
			AllowDrop = true;
			this.resizeTimer = new System.Windows.Forms.Timer();
			resizeTimer.Interval = 150;
			resizeTimer.Tick += new EventHandler(resizeTimer_Tick);
			toolbar = new ToolStrip();
			InitToolbar();
			Controls.Add(toolbar);
			MinimumSize = new Size( 100,100);
            
			this.host = host;
			provider = new DelayProvider(host);
			// DoLayout, Active and the button handlers all dereference manager, so none of them
			// may run before this assignment.
			manager = new Manager(this, plrHost);
		}
		public DelayProvider Provider { get { return provider; } }


		/// <summary>
		/// retrieves a channel id from the clipboard
		/// </summary>
		/// <param name="data">data from the clipboard</param>
		/// <returns>channelid</returns>
		public string GetChannelIdFromClipboard(System.Windows.Forms.IDataObject data)
		{
			return host.GetChannelIdFromClipboard(data);
		}
	    public IChannelIdParser ChannelParser
	    {
            // Throws InvalidCastException if the host does not implement IViewHost3; the as cast
            // returns null if the service is not an IChannelIdParser.
            get { return ((IViewHost3)host).GetService(typeof(IChannelIdParser)) as IChannelIdParser; }
	    }

		/// <summary>
		/// Initializes the toolbar
		/// </summary>
		private void InitToolbar()
		{
			// The toolbar stays disabled until the Active setter is passed true.
			toolbar.Enabled = false;
			toolbar.AutoSize = true;
			toolbar.Dock = DockStyle.None;
			toolbar.Location = new Point(0, 0);
			toolbar.GripStyle = ToolStripGripStyle.Hidden;
			toolbar.ImageScalingSize = ResourceSettings.ToolbarImages.ImageSize;
			ImageList.ImageCollection images = ResourceSettings.ToolbarImages.Images;

			// Images are taken by position, indexes 0 to 7, so the shared toolbar image list must
			// hold at least eight images in this order.
			btnAutoColor = new ToolStripButton(Resources.AutoColor, images[0], new EventHandler(BtnAutoColorClick));
			btnAutoColor.DisplayStyle = ToolStripItemDisplayStyle.Image;
			btnAutoScaleAll = new ToolStripButton(Resources.AutoScaleAll, images[1], new EventHandler(BtnAutoScaleAllClick));
			btnAutoScaleAll.DisplayStyle = ToolStripItemDisplayStyle.Image;

			btnZoomUndo = new ToolStripButton(Resources.ZoomUndo, images[2], new EventHandler(BtnZoomUndoClick));
			btnZoomUndo.DisplayStyle = ToolStripItemDisplayStyle.Image;
			// Undo and clear stay disabled until OnRectZoom; Play starts disabled and Pause
			// enabled, the same state BtnPlayClick leaves them in.
			btnZoomUndo.Enabled = false;
			btnZoomClear = new ToolStripButton(Resources.ZoomClear, images[3], new EventHandler(BtnZoomClearClick));
			btnZoomClear.DisplayStyle = ToolStripItemDisplayStyle.Image;
			btnZoomClear.Enabled = false;
			btnPlay = new ToolStripButton(Resources.Play, images[4], new EventHandler(BtnPlayClick));
			btnPlay.DisplayStyle = ToolStripItemDisplayStyle.Image;
			btnPlay.Enabled = false;
			btnPause = new ToolStripButton(Resources.Pause, images[5], new EventHandler(BtnPauseClick));
			btnPause.DisplayStyle = ToolStripItemDisplayStyle.Image;

			btnIsometry = new ToolStripButton(Resources.ToggleIsometry, images[6], new EventHandler(BtnIsometryClick));
			btnIsometry.DisplayStyle = ToolStripItemDisplayStyle.Image;
			btnMarkers = new ToolStripButton(Resources.ToggleMarkers, images[7], new EventHandler(BtnMarkersClick));
			btnMarkers.DisplayStyle = ToolStripItemDisplayStyle.Image;

			// Display order differs from creation order: play controls first, then colour, scale
			// and zoom, then a separator before the two toggles.
			toolbar.Items.AddRange(new ToolStripItem[]{
															  btnPlay,
															  btnPause,
															  btnAutoColor,
															  btnAutoScaleAll,
															  btnZoomUndo,
															  btnZoomClear,
															  new ToolStripSeparator(),
															  btnMarkers,
															  btnIsometry});
		}
		
		void BtnAutoColorClick(object sender, System.EventArgs e)
		{
			// Recolouring changes what is drawn and what the legend shows, so paint data and the
			// legend are rebuilt before the repaint is requested.
			manager.AcManager.AutoColor();
			manager.CalcPaintData(null);
			manager.Legend.Update();
			manager.Invalidate();
		}

		public void BtnAutoScaleAllClick(object sender, System.EventArgs e)
		{
			// The Graphics is only used to measure layout and is disposed by the using block.
			using (System.Drawing.Graphics graph = this.CreateGraphics())
			{
				foreach (AxisValue value in manager.AcManager.ValueAxes)
				{
					// Only axes whose AutoScale reports a change get their own layout redone; the
					// overall layout and paint data are always recomputed.
					if (value.AutoScale())
						value.Layout.DoLayout(graph);

				}
				manager.LayoutManager.DoLayout(graph);
				manager.CalcPaintData(null);
				manager.Invalidate();
			}
		}

		public void BtnZoomUndoClick(object sender, System.EventArgs e)
		{
			// Does nothing when no zoom is active.
			if (manager.IsZoomed())
			{
				manager.AbManager.BaseAxis.ZoomUndo();
				foreach (AxisValue value in manager.AcManager.ValueAxes)
					value.ZoomUndo();

				// After one undo step the buttons stay enabled only if the base or a value axis is
				// still zoomed.
				btnZoomClear.Enabled = btnZoomUndo.Enabled = manager.IsZoomed();
				using (System.Drawing.Graphics graph = this.CreateGraphics())
				{
					manager.AbManager.CalcAxes(graph);
					manager.LayoutManager.DoLayout(graph);
					manager.MarkerManager.Update();
					manager.CalcPaintData(null);
					manager.Invalidate();
				}
			}
		}

		public void BtnZoomClearClick(object sender, System.EventArgs e)
		{
			ZoomClear(true);
		}

		void BtnPlayClick(object sender, System.EventArgs e)
		{
			// While playing the marker overlay is turned off; BtnPauseClick turns it back on.
			manager.UnPause(true);
			manager.MarkerManager.UseOverlay = false;
			btnPlay.Enabled = false;
			btnPause.Enabled = true;
		}

		void BtnPauseClick(object sender, System.EventArgs e)
		{
			manager.Pause();
			manager.MarkerManager.UseOverlay = true;
			btnPlay.Enabled = true;
			btnPause.Enabled = false;
		}

		private void BtnMarkersClick(object sender, System.EventArgs e)
		{
			// Markers are reset before the toggle, and the button's checked state is set from the
			// new Enabled value.
			manager.MarkerManager.Reset();
			btnMarkers.Checked = manager.MarkerManager.Enabled = !manager.MarkerManager.Enabled;
		}

		private void BtnIsometryClick(object sender, System.EventArgs e)
		{
			LayoutManager layM = manager.LayoutManager;
			layM.ShowPlanes = !layM.ShowPlanes;
			btnIsometry.Checked = layM.ShowPlanes;
			// Toggling the planes changes where the axes sit, so their positions are recomputed
			// before the layout, marker update and repaint.
			manager.UpdateAxisPositions();
			layM.DoLayout();
			manager.MarkerManager.Update();
			manager.CalcPaintData(null);
			manager.Invalidate();
		}

		/// <summary>
		/// Disables undo and clear unconditionally. With update false the zoom is cleared but
		/// nothing is recomputed or repainted, which is then left to the caller.
		/// </summary>
		public void ZoomClear(bool update)
		{
			btnZoomUndo.Enabled = btnZoomClear.Enabled = false;
			if (manager.IsZoomed())
			{
				manager.AbManager.BaseAxis.ZoomClear();
				foreach (AxisValue value in manager.AcManager.ValueAxes)
					value.ZoomClear();
				if (update)
				{
					using (System.Drawing.Graphics graph = this.CreateGraphics())
					{
						manager.AbManager.CalcAxes(graph);
						manager.LayoutManager.DoLayout(graph);
						manager.MarkerManager.Update();
						manager.CalcPaintData(null);
						manager.Invalidate();
					}
				}
			}
		}

		public void OnRectZoom()
		{
			// Called after a rectangle zoom, which makes both undo and clear available.
			btnZoomClear.Enabled = btnZoomUndo.Enabled = true;
		}

		public bool BtnIsometryChecked
		{
			set { btnIsometry.Checked = value; }
		}

		/// <summary>
		/// Determines if the Toolbar is shown
		/// </summary>
		public bool ShowToolbar
		{
			get { return toolbar.Visible; }
			set
			{
				// Relayout happens only when visibility really changes, because the chart area
				// depends on the toolbar height.
				if (toolbar.Visible != value)
				{
					toolbar.Visible = value;
					DoLayout();
				}
			}
		}

		/// <summary>
		/// Determines whether this FFT is in focus
		/// </summary>
		public bool Active
		{
			set
			{
				// When inactive the toolbar is disabled and the chart and base axes are hidden;
				// markers are enabled only if the toggle is checked and the view is active.
				toolbar.Enabled = value;
				manager.Chart.Visible = value;
				manager.AbManager.Visible = value;
				manager.MarkerManager.Reset();
				manager.MarkerManager.Enabled = ((btnMarkers.Checked) && (value));
			}
			// Activity is read back from the chart's visibility rather than from a separate field.
			get { return manager.Chart.Visible; }
		}

		#region Implementation of IView
		/// <summary>
		/// Main control of the view
		/// </summary>
		public System.Windows.Forms.Control MainControl
		{
			get { return this; }
		}

		/// <summary>
		/// Type of view this control represents
		/// </summary>
		public string ViewType
		{
			get { return FFTView.PluginViewType; }
		}

		/// <summary>
		/// name of the view
		/// </summary>
		public string ViewName
		{
			set { name = value; }
			get { return name; }
		}

		/// <summary>
		/// if the view is locked or not
		/// </summary>
		public bool Locked
		{
			get { return bLocked; }
			set { bLocked = value; }
		}

		/// <summary>
		/// if the view is hidden or not
		/// </summary>
		public bool Hidden
		{
			get { return bHidden; }
			set { bHidden = value; }
		}
		public bool Realtime
		{
			set
			{
				// Going through the button handlers keeps the Play and Pause buttons and the
				// marker overlay consistent with the manager.
				if (value) BtnPlayClick(this, EventArgs.Empty);
				else BtnPauseClick(this, EventArgs.Empty);
			}
			get { return !manager.Paused; }
		}

		public TimeSpan UpdateTime
		{
			get { return updateTime; }
		}

		public void AdvanceTime(long timeRef, bool bTimeResync)
		{
			// From the second call on, zones and labels advance to timeRef and each curve gets the
			// range from the previous reference to this one, for example 1000 then 1500 gives
			// curves the range 1000 to 1500.
			if (prevRef != -1)
			{
				manager.ZoneManager.AdvanceTime(timeRef);
				manager.LabelManager.AdvanceTime(timeRef);
				TimeRange tr = new TimeRange(prevRef, timeRef);
				foreach (Curve curve in manager.AcManager.Curves)
					curve.AdvanceTime(tr);
			}
			prevRef = timeRef;
		}

		private EventHandler beginDrag;
		public event EventHandler BeginDrag
		{
			// Synchronized locks on this instance for the add and remove accessors.
			[MethodImpl(MethodImplOptions.Synchronized)]
			add { beginDrag += value; }
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove { beginDrag -= value; }
		}

		private EventHandler endDrag;
		public event EventHandler EndDrag
		{
			[MethodImpl(MethodImplOptions.Synchronized)]
			add { endDrag += value; }
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove { endDrag -= value; }
		}

		private bool bDrag = false;
		public bool Dragging { get { return bDrag; } }
		public void HandleBeginDrag()
		{
			bDrag = true;
			// Remembers whether the view was playing so HandleEndDrag resumes only in that case;
			// the view is always paused during a drag.
			bDragPlay = !manager.Paused;
			BtnPauseClick(this, EventArgs.Empty);
		}
		bool bDragPlay = false;
		public void HandleEndDrag()
		{
			if (bDragPlay)
				BtnPlayClick(this, EventArgs.Empty);
			bDragPlay = false;
			bDrag = false;
		}

		public void OnChannelsUpdated()
		{
			// Rebuilds the manager from a snapshot of its own current settings so the updated
			// channel data is applied.
			manager.ApplySettings(manager.CreateSettings());
		}

		/// <summary>
		/// Saves this view to XML
		/// </summary>
		/// <param name="xmlOut">XML file to save in</param>
		public void SaveToXml(XmlTextWriter xmlOut)
		{
			xmlOut.WriteStartElement("FFTView");
			manager.SaveToXml(xmlOut);
			xmlOut.WriteEndElement();
		}
		/// <summary>
		/// Loads this view from XML
		/// </summary>
		/// <param name="xmlIn">XMLfile to load from</param>
		public void LoadFromXml(XmlNode xmlIn)
		{
			// Expects the FFTView child element that SaveToXml writes; if it is missing, the
			// indexer yields null and that null is passed to the manager.
			xmlIn = xmlIn["FFTView"];
			manager.LoadFromXml(xmlIn);
		}

		/// <summary>
		/// Adds a channel to the view
		/// </summary>
		/// <param name="id">id of the channel to view</param>
		public void AddChannel(string id)
		{
			// Reuses the drag-and-drop path by presenting the id as a one-element drag list.
			manager.DragStrings = new string[]{id};
			manager.DropCurve(null);
		}

		/// <summary>
		/// Returns the channels that are shown in this view
		/// </summary>
		/// <param name="channels"></param>
		public void GetChannels(List<string> channels)
		{
			// Appends ids from curves, zones and labels in that order; this code does not remove
			// duplicates.
			manager.AcManager.GetChannels(channels);
			manager.ZoneManager.GetChannels(channels);
			manager.LabelManager.GetChannels(channels);
		}		
	
		/// <summary>
		/// Called when the "Properties..." option is clicked
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		public void OnShowProperties(object sender, System.EventArgs e)
		{
			// The sender must be a ToolStripMenuItem; its Tag, an axis or curve, chooses which
			// page opens first and is cleared once the dialog closes.
			propCaller = (sender as ToolStripMenuItem).Tag;
			ShowProperties(this.FindForm());
			propCaller = null;
		}

		object propCaller = null;
		ManagerSettings propSettings;
		/// <summary>
		/// Called when the properties should be shown
		/// </summary>
		/// <param name="parent">parent window</param>
		public void ShowProperties(IWin32Window parent)
		{
			// Settings snapshot shared by every page of the dialog; pages edit it and
			// OnApplyProperties applies it to the manager on each Save.
			propSettings = manager.CreateSettings();

			GenericViewProperties props = new GenericViewProperties();
			IViewPreferencesNode general = props.AddNode(ViewName, qualelia.View.FFT.Properties.Resources.fft_small,
				null, typeof(ControlGeneral), new object[]{false, propSettings});
			props.AddNode(Properties.Resources.Visuals, qualelia.View.FFT.Properties.Resources.palette,
				general, typeof(ControlVisuals), new object[]{false, propSettings});
			props.AddNode(Properties.Resources.Bands, qualelia.View.FFT.Properties.Resources.img_zones,
				general, typeof(ControlBands), new object[]{propSettings, host});

			IViewPreferencesNode axis = props.AddNode(Properties.Resources.BaseAxes, qualelia.View.FFT.Properties.Resources.x_axis,
				general, typeof(ControlAxesBase), new object[]{false, propSettings, host});

			IViewPreferencesNode initNode = general;
			// A base or factor axis opens the base axes page; otherwise the general page is used
			// unless a value axis or curve matches below.
			if (propCaller is AxisBase || propCaller is AxisFactor)
			{
				initNode = axis;
			}
			List<Curve> curves = manager.AcManager.Curves;
			List<AxisValue> values = manager.AcManager.ValueAxes;

			// Curves are numbered across all value axes, for example two curves on axis 1 and one
			// on axis 2 give Spectrum 1 and 2 under axis 1 and Spectrum 3 under axis 2. This
			// requires the manager's ValueAxes and Curves lists to follow the same order and
			// counts as the settings.
			int curveIndex = 0;
			for (int i = 0; i < propSettings.acSettings.axisSettingsList.Count; ++i)
			{
				IViewPreferencesNode axe = props.AddNode(Properties.Resources.AxisValue+" "+(i+1), qualelia.View.FFT.Properties.Resources.y_axis,
					general, typeof(ControlAxisValue), new object[]{false, propSettings, i});
				if (propCaller == values[i])
					initNode = axe;
				List<int> list = propSettings.acSettings.order[i];
				for (int k = 0; k < list.Count; ++k, ++curveIndex)
				{
					IViewPreferencesNode curve = props.AddNode(Properties.Resources.Spectrum+" "+(curveIndex+1), qualelia.View.FFT.Properties.Resources.signal_trans,
						axe, typeof(ControlCurve), new object[]{false, propSettings, list[k], host});
					if (propCaller == curves[curveIndex])
						initNode = curve;
				}
			}
			general.Nodes.Add(new PrintPropertiesNode(propSettings.printSettings));
			props.Save += new EventHandler(OnApplyProperties);
			// Slows updates while the modal dialog blocks the view.
			updateTime = TimeSpan.FromMilliseconds(250);
			ViewPropertiesForm form = new ViewPropertiesForm(props);
			form.SelectNode(initNode);
			form.ShowDialog(parent);
			form.Dispose();
			// Removing a new delegate for the same method and target detaches the one added above,
			// because delegates compare by method and target.
			props.Save -= new EventHandler(OnApplyProperties);
			updateTime = TimeSpan.FromMilliseconds(50);
			// The snapshot's resources are disposed once the dialog is closed.
			propSettings.resourceSettings.Dispose();
		}
		void OnApplyProperties(object sender, System.EventArgs e)
		{
			manager.ApplySettings(propSettings);
		}
		#endregion

		/// <summary>
		/// OnResize function
		/// </summary>
		/// <param name="e">Event args</param>
		protected override void OnResize(System.EventArgs e)
		{
			resizeTimer.Start();
		}
		private void resizeTimer_Tick(object sender, System.EventArgs e)
		{
			resizeTimer.Stop();
			this.DoLayout();
		}

		/// <summary>
		/// Positions and resizes the toolbar and chart
		/// </summary>
		public void DoLayout()
		{
			// The chart gets the client area below the toolbar, for example a 400 pixel high
			// client with a 25 pixel toolbar gives the chart Y 25 and height 375.
			Rectangle chartRect = ClientRectangle;
			if (toolbar.Visible)
			{
				chartRect.Y += toolbar.Height;
				chartRect.Height -= toolbar.Height;
			}
			manager.Bounds = chartRect;
		}

		/// <summary>
		/// OnMouseWheel function, accounts for zoom and scroll
		/// </summary>
		/// <param name="e">Event args</param>
		protected override void OnMouseWheel(System.Windows.Forms.MouseEventArgs e)
		{
			// The wheel delta, in steps of 120 per notch, goes to the manager before the base
			// handler runs.
			manager.ProcessMouseWheel(e.Delta);
			base.OnMouseWheel(e);
		}

		/// <summary>
		/// OnDragEnter function
		/// </summary>
		/// <param name="drgevent">Event args</param>
		protected override void OnDragEnter(DragEventArgs drgevent)
		{
			// The manager reads the dragged data here; OnDragDrop adds a curve only if the manager
			// then allows the drag.
			manager.SetDragStrings(drgevent);
		}
		/// <summary>
		/// OnDragDrop function
		/// </summary>
		/// <param name="drgevent">Event args</param>
		protected override void OnDragDrop(DragEventArgs drgevent)
		{
			if (manager.DragAllowed)
			{
				manager.DropCurve(null);
			}
		}

		private ContextMenuStrip lastPopup;
		protected override void OnMouseUp(MouseEventArgs e)
		{
			if (e.Button == MouseButtons.Right)
			{
				ToolStripMenuItem iprop = new ToolStripMenuItem(Resources.Properties + "...", qualelia.View.FFT.Properties.Resources.prop,
					manager.View.OnShowProperties);
				// Properties cannot be opened while the view is locked.
				iprop.Enabled = !manager.View.Locked;
				// Only the latest context menu is kept, so the previous one is disposed before a
				// new one is built.
				if (lastPopup != null)
					lastPopup.Dispose();
				ContextMenuStrip popup = new ContextMenuStrip();
				lastPopup = popup;
				popup.Items.Add(iprop);
				popup.Show(this.PointToScreen(e.Location));
			}
		}
		/// <summary>
		/// Dispose function
		/// </summary>
		/// <param name="disposing"></param>
		protected override void Dispose(bool disposing)
		{
			// The timer is stopped and the manager paused before the manager is disposed, so no
			// layout tick or update runs against a disposed manager.
			resizeTimer.Stop();
			resizeTimer.Tick -= new EventHandler(resizeTimer_Tick);
			manager.Pause();
			manager.Dispose();
			if (lastPopup != null)
				lastPopup.Dispose();
			base.Dispose(disposing);
		}

		public Size PixelSize { get { return ClientSize; } }
		protected override void PrintTo(Graphics printGfx, Rectangle printRect)
		{
			base.PrintTo(printGfx, printRect);
			// Printing switches the manager to print resources and sizes it to the print rectangle
			// at the origin, filling the background first; PostPrint switches back.
			manager.UsePrintResources = true;
			manager.Bounds = new Rectangle(Point.Empty, printRect.Size);
			printGfx.FillRectangle(manager.ResManager.ManagedBrush(manager.Res.backColor, false), printRect);
			manager.Print(printGfx, printRect);
		}

		protected override void PostPrint()
		{
			// Returns to screen resources, then recomputes layout, paint data, legend and markers
			// for the screen size.
			manager.UsePrintResources = false;
			manager.LayoutManager.DoLayout();
			manager.CalcPaintData(null);
			manager.Legend.Update();
			manager.MarkerManager.Update();
		}

		/// <summary>
		/// The manager stores the input mode as a number, and it is cast back to the InputMode enum
		/// here.
		/// </summary>
		public InputMode InputMode { get { return (InputMode)manager.General.inputMode; } }

		#region IObserverFFT Members
		public bool HasObservers()
		{
			// True when either the result event or the labels event has subscribers.
			return ((observerResult != null) || (labelsChanged != null));
		}

		ObserverResult observerResult;
		public event ObserverResult NewResult
		{
			[MethodImpl(MethodImplOptions.Synchronized)]
			add { observerResult += value; }
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove { observerResult -= value; }
		}
		public void FireObserverResult(ObserverData data)
		{
			if (observerResult != null)
				observerResult(data);
		}

		EventHandler labelsChanged;
		public event EventHandler LabelsChanged
		{
			[MethodImpl(MethodImplOptions.Synchronized)]
			add { labelsChanged += value; }
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove { labelsChanged -= value; }
		}
		public void FireLabelsChanged()
		{
			if (labelsChanged != null)
				labelsChanged(this, EventArgs.Empty);
		}
		public List<string> SpectrumIds
		{
			get
			{
				List<Curve> curves = manager.AcManager.Curves;
				// Ids come in the same order as the manager's curves, with capacity set to the
				// curve count.
				List<string> ids = new List<string>(curves.Count);
				foreach (Curve curve in curves)
					ids.Add(curve.DataId);
				return ids;
			}
		}
		public List<ObserverLabel> Labels { get { return manager.LabelManager.ObserverLabels; } }
		#endregion

		void IPrintable.Print(Graphics printGfx, Rectangle printRect)
		{
			// The explicit interface member forwards to the base class Print.
			base.Print(printGfx, printRect);
		}
	}

}
