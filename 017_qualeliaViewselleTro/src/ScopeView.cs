/*
 * Hosts a scope display as one WinForms control: a toolbar, an overview strip, an animated
 * trigger-state picture, and a horizontal splitter with the ScopeManager chart on top and the
 * ScopeSignalGrid below. The constructor builds and wires these children, and DoLayout positions
 * them by hand. DoLayout runs from the constructor, after XML loading, on splitter double-click,
 * and from a resize timer that batches OnResize calls. The host drives the chart through
 * AdvanceTime and the Realtime flag, and drag handling pauses the trigger. The properties dialog
 * edits a settings snapshot taken from the manager, which is applied back when the dialog saves.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.Xml;
using qualelia.Client.View;
using qualelia.View.Utility;
using qualelia.View.selleTro.Settings;
using qualelia.View.selleTro;


namespace qualelia.View.selleTro
{
  [ToolboxItem(false)]
  internal class ScopeView : Control, IView, IViewWithProperties, IPrintable
  {
    /// <summary>
    /// Used both as the reported ViewType and as the XML element name that SaveToXml writes and
    /// LoadFromXml looks up, so changing it breaks loading of saved layouts.
    /// </summary>
    public const string PluginViewType = "ScopeView";

    #region Fields
    private IViewHost host;
    private string title = Properties.Resources.ScopeView;

    private ToolTip toolTip;
    private ToolStrip toolBar;
    private ScopeOverview overview;
    /// <summary>
    /// When true, DoLayout sizes the grid pane from the grid's desired height; it is cleared once
    /// the user drags the splitter and set again by a double-click.
    /// </summary>
    private bool splitterAutoSizes;
    private SplitContainer splitter;
    private ScopeManager manager;
    private ScopeSignalGrid signalGrid;
    private PictureBox statePicBox;
    /// <summary>
    /// Reported through UpdateTime; it stays at 50 ms except while the properties dialog is open,
    /// when it is 250 ms.
    /// </summary>
    private TimeSpan updateSpan = TimeSpan.FromMilliseconds(50);

    /// <summary>
    /// Batches resize events so that layout runs once, 100 ms after the first resize of a burst.
    /// </summary>
    private Timer resizeTimer;
    private bool mousePressed = false;
    private bool bLocked, bHidden;
    
    // preserve play state when dragging new channels
    private bool bDragPlay; 
    /// <summary>
    /// Curve count taken when a drag starts, so that HandleEndDrag can tell whether the drop added
    /// channels.
    /// </summary>
    private int preDragCount;
    private EventHandler beginDrag;
    private EventHandler endDrag;

    /// <summary>
    /// Tag of the menu item that opened the properties dialog; it picks the pane shown first and is
    /// null at all other times.
    /// </summary>
    private Object propCaller;
    /// <summary>
    /// Settings snapshot edited by the dialog; its resourcesSettings is disposed before the next
    /// snapshot replaces it.
    /// </summary>
    private ScopeManagerSettings propertiesSettings;
    private ContextMenuStrip splitterMenu;
    /// <summary>
    /// Animation frame index for the state picture, cycling through 0..9.
    /// </summary>
    int stateCounter;
    #endregion Fields


    public ScopeView(bool plrHost, IViewHost host)
    {
      this.host = host;

      resizeTimer = new Timer();
      resizeTimer.Interval = 100;
      resizeTimer.Tick += new EventHandler(this.resizeTimer_Tick);

      toolBar = new ToolStrip();
      toolBar.AutoSize = true;
      // No docking, because DoLayout places the toolbar and every sibling explicitly.
      toolBar.Dock = DockStyle.None;
      toolBar.Location = new Point(0,0);
      toolBar.GripStyle = ToolStripGripStyle.Hidden;
      toolBar.ImageScalingSize = Resources.ToolbarImages.ImageSize;

      manager = new ScopeManager(this, plrHost);
      manager.Dock = DockStyle.Fill;
      // DoLayout reads this visibility to choose between its three arrangements.
      toolBar.Visible = manager.GeneralSettings.showToolbar;

      overview = new ScopeOverview(manager);

      signalGrid = new ScopeSignalGrid(manager);
      signalGrid.Control.Dock = DockStyle.Fill;

      splitter = new SplitContainer();
      splitter.Orientation = Orientation.Horizontal;
      splitter.Panel1MinSize = 50;
      splitter.Panel2MinSize = 25;
      splitter.SplitterWidth = 2;
      splitterAutoSizes = true;
      splitter.MouseDown += new MouseEventHandler(splitter_MouseDown);
      splitter.MouseMove += new MouseEventHandler(splitter_MouseMove);
      splitter.MouseUp += new MouseEventHandler(splitter_MouseUp);
      splitter.MouseDoubleClick += new MouseEventHandler(splitter_MouseDoubleClick);

      statePicBox = new PictureBox();
      statePicBox.BackColor = Color.Transparent;
      statePicBox.SizeMode = PictureBoxSizeMode.AutoSize;
      statePicBox.Image = Resources.StateScanImages.Images[0];

      // Layout is suspended while children are added, so the single DoLayout pass below does the
      // positioning.
      SuspendLayout();
             
      // tooltips
      toolTip = new ToolTip();
      toolTip.IsBalloon = true;
      toolTip.InitialDelay = 1000;
      toolTip.SetToolTip(statePicBox, Properties.Resources.StatusIndication);

      splitter.Panel1.Controls.Add(manager);
      splitter.Panel2.Controls.Add(signalGrid.Control);

      this.Controls.Add(toolBar);
      this.Controls.Add(overview);
      this.Controls.Add(statePicBox);
      this.Controls.Add(splitter);

      // Must run before DoLayout, because DoLayout reads overview.Visible to find where the
      // splitter starts.
      UpdateActiveState();
      DoLayout();
      ResumeLayout();

      MinimumSize = new Size(150,150);
    }

    void splitter_MouseDown(object sender, MouseEventArgs e)
    {
      mousePressed = true;
    }

    /// <summary>
    /// Any movement while the button is held counts as a manual splitter drag and turns off
    /// automatic grid sizing.
    /// </summary>
    void splitter_MouseMove(object sender, MouseEventArgs e)
    {
      if (mousePressed)
        splitterAutoSizes = false;
    }

    void splitter_MouseUp(object sender, MouseEventArgs e)
    {
      mousePressed = false;

      // A right-click builds a new Properties menu each time and disposes the previous one. The
      // item carries no Tag, so the dialog opens without a preselected pane.
      if (e.Button == MouseButtons.Right)
      {
        if (splitterMenu != null)
          splitterMenu.Dispose();
        ContextMenuStrip menu = new ContextMenuStrip();
        splitterMenu = menu;
        ToolStripMenuItem item = new ToolStripMenuItem(Properties.Resources.Properties + "...", Properties.Resources.properties_small, OnShowProperties);
        // The Properties item is disabled while the view is locked.
        item.Enabled = !Locked;
        menu.Items.Add(item);
        menu.Show(PointToScreen(e.Location));
      }
    }

    void splitter_MouseDoubleClick(object sender, MouseEventArgs e)
    {
      // A double-click hands the split position back to DoLayout.
      splitterAutoSizes = true;
      DoLayout();
    }

    #region IView Members

    public Control MainControl
    {
      get { return this; }
    }

    public string ViewType
    {
      get { return PluginViewType; }
    }

    public string ViewName
    {
      get { return title; }
      set { title = value; }
    }

    public bool Locked
    {
      get { return bLocked; }
      set { bLocked = value; }      
    }

    /// <summary>
    /// Setting it refreshes the overlays unless the control is already disposed.
    /// </summary>
    public bool Hidden
    {
      get { return bHidden; }
      set 
      {
        bHidden = value;
        if (!IsDisposed)
        {
          manager.OverlayManager.UpdateOverlays();
        }
      }
    }

    /// <summary>
    /// Maps to the manager's trigger; the setter writes only when the value actually changes.
    /// </summary>
    public bool Realtime
    {
      get { return manager.TriggerEnabled; }
      set
      {
        if (manager.TriggerEnabled != value)
          manager.TriggerEnabled = value;
      }
    }

    public TimeSpan UpdateTime
    {
      get { return updateSpan; }
    }

    public void AdvanceTime(long timeRef, bool bTimeResync)
    {
      manager.AdvanceTime(timeRef);
    }

    #endregion IView Members

    #region Drag and drop handling

    /// <summary>
    /// Remembers the play state and curve count, then pauses the trigger for the duration of the
    /// drag.
    /// </summary>
    public void HandleBeginDrag()
    {
      preDragCount = manager.AxisCurveManager.Curves.Count;
      bDragPlay = manager.TriggerEnabled;
      manager.TriggerEnabled = false;
    }

    public void HandleEndDrag()
    {
      // Playback resumes if it was running or if the drop changed the curve count. Example:
      // trigger off, 3 curves before and 4 after gives enabled; 3 before and 3 after keeps it off.
      manager.TriggerEnabled = (bDragPlay || (preDragCount != manager.AxisCurveManager.Curves.Count));
    }

    public event EventHandler BeginDrag
    {
      // Synchronized accessors lock on this instance while handlers are added or removed.
      [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
      add { beginDrag += value; }
      [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
      remove { beginDrag -= value; }
    }

    public event EventHandler EndDrag
    {
      [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
      add { endDrag += value; }
      [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
      remove { endDrag -= value; }
    }

    public void OnChannelsUpdated()
    {
      manager.OnChannelsUpdated();
    }

    #endregion

    #region Serialization and persistent state

    /// <summary>
    /// Wraps the manager's and the grid's state in one ScopeView element; LoadFromXml reads them
    /// back in the same order.
    /// </summary>
    public void SaveToXml(XmlTextWriter xmlOut)
    {
      xmlOut.WriteStartElement(PluginViewType);

      manager.SaveToXml(xmlOut);
      signalGrid.SaveToXml(xmlOut);

      xmlOut.WriteEndElement();
    }

    public void LoadFromXml(XmlNode xmlIn)
    {
      // Expects the parent node that contains the ScopeView element written by SaveToXml.
      xmlIn = xmlIn[PluginViewType];

      manager.LoadFromXml(xmlIn);
      signalGrid.LoadFromXml(xmlIn);

      // Loaded settings can change the overview content and the grid's row count, so both are
      // recomputed before the relayout.
      overview.CalcAll(true);
      signalGrid.UpdateAll();

      DoLayout();
    }

    #endregion

    public void AddChannel(string id)
    {
      // Requests are ignored while the view is locked or the host offers no channel parser. Only
      // Analog and Integer channels become curves.
      if (!bLocked && ChannelParser != null)
      {
        qualelia.Client.Data.ChannelType ct = ChannelParser.GetChannelType(id);
        if (ct == qualelia.Client.Data.ChannelType.Analog || ct == qualelia.Client.Data.ChannelType.Integer)
        {
          manager.AxisCurveManager.AddCurve(id);
        }    
      }
    }
    
    public void GetChannels(List<string> channels)
    {
      // Appends the curve ids to the caller's list without clearing it first.
      List<Curve> curves = manager.AxisCurveManager.Curves;
      foreach (Curve c in curves)
      {
        channels.Add(c.Id);
      }
    }

    public void ShowProperties(IWin32Window parent)
    {
      // Frees resources held by the previous dialog's snapshot before a fresh one is taken.
      if (propertiesSettings != null)
        propertiesSettings.resourcesSettings.Dispose();

      propertiesSettings = manager.CreateSettings();
      GenericViewProperties dialog = new GenericViewProperties();

      IViewPreferencesNode n = dialog.AddNode(ViewName, Properties.Resources.scope_small, null, typeof(ControlMain),
        false,
        false,
        propertiesSettings);
      
      IViewPreferencesNode signalsNode = dialog.AddNode(Properties.Resources.Signals,
        Properties.Resources.signals_small, n, typeof(ControlSignals), false, propertiesSettings, Host);
      
      IViewPreferencesNode baseNode = dialog.AddNode(Properties.Resources.BaseAxis,
        Properties.Resources.x_axis, n, typeof(ControlAxisBase), false, propertiesSettings.axisBaseSettings, Host);

      IViewPreferencesNode valueNode = null;
      // Defaults to the first value axis. When the dialog was opened from an AxisValue, that
      // axis's position in ValueAxes is used instead.
      int axisIndex = 0;
      if (propCaller is AxisValue)
        axisIndex = manager.AxisCurveManager.ValueAxes.IndexOf(propCaller as AxisValue);
      // The value-axes pane is added only when value-axis settings exist, so valueNode can stay
      // null.
      if (propertiesSettings.axisValueSettingsList.Count > 0)
        valueNode = dialog.AddNode(Properties.Resources.ValueAxes,
          Properties.Resources.y_axis, n, typeof(ControlAxisValue), false, propertiesSettings, axisIndex);
     
      IViewPreferencesNode triggerNode = dialog.AddNode(Properties.Resources.Trigger,
        Properties.Resources.trigger_small, n, typeof(ControlTrigger), false, propertiesSettings, ChannelParser);

      n.Nodes.Add(new PrintPropertiesNode(propertiesSettings.printSettings));

      // Opens the dialog on the pane that matches the type of the object that asked for it.
      ViewPropertiesForm propertiesForm = new ViewPropertiesForm(dialog);
      // select specific pane
      if (propCaller is AxisBase)
        propertiesForm.SelectNode(baseNode);
      else if (propCaller is AxisValue)
        propertiesForm.SelectNode(valueNode);
      else if (propCaller is ScopeTrigger)
        propertiesForm.SelectNode(triggerNode);
      else if (propCaller is ScopeSignalGrid)
        propertiesForm.SelectNode(signalsNode);
      dialog.Save += new EventHandler(OnApplyProperties);

      // Slows host updates while the modal dialog is open and restores 50 ms once it closes.
      updateSpan = TimeSpan.FromMilliseconds(250);
      propertiesForm.ShowDialog(parent);  // launch the dialog
      propertiesForm.Dispose();
      updateSpan = TimeSpan.FromMilliseconds(50);
      // Unhooks the handler so that a later dialog does not apply changes through this one.
      dialog.Save -= OnApplyProperties;
    } // ShowProperties

    public void OnShowProperties(object sender, EventArgs e)
    {
      // The menu item's Tag selects the pane; it is cleared again once the modal dialog returns.
      propCaller = (sender as ToolStripMenuItem).Tag;
      ShowProperties(this.FindForm());
      propCaller = null;
    }

    void OnApplyProperties(object sender, EventArgs e)
    {
      // Skips applying settings when a save arrives after the manager has been disposed.
      if (manager.IsDisposed)
        return;
      manager.ApplySettings(propertiesSettings);
    }

    #region IPrintable Members

    public Size PixelSize
    {
      get { return ClientSize; }
    }

    /// <summary>
    /// Scales the on-screen layout into printRect: the grid goes at the bottom, the overview at the
    /// top and the chart in between. Example: printRect 0,0,1000x800 with a grid height of 100
    /// gives a grid top at 698; an overview height of 20 then gives a chart at y=22 with height
    /// 698-20-4=674.
    /// </summary>
    public void Print(Graphics printGfx, Rectangle printRect)
    {
      // Switches the manager to print resources for this call and back again at the end.
      manager.UsePrintResources = true;
      printGfx.FillRectangle(manager.Res.backBrush, printRect);

      ProportionalPrintLayout layout = new ProportionalPrintLayout(this.ClientRectangle, printRect);

      int gridHeight = layout.GetHeight(signalGrid.Control.Height, false);
      Rectangle gridRect = new Rectangle(printRect.X + 2, printRect.Bottom - gridHeight - 2,
                                              printRect.Width - 2, gridHeight);
      signalGrid.Print(printGfx, gridRect);

      // The overview and chart are printed only when the manager is active; the grid is always
      // printed.
      if (manager.Active)
      {
        Rectangle overRect = printRect;
        overRect.Height = layout.GetHeight(overview.Height, false);
        overview.Print(printGfx, overRect);

        Rectangle chartRect = new Rectangle(printRect.X + 2, overRect.Bottom + 2,
                                              printRect.Width - 4, gridRect.Y - overRect.Bottom-4);
        manager.Print(printGfx, chartRect);
      }

      manager.UsePrintResources = false;
    }

    #endregion

    #region Non-public properties
    public IViewHost Host
    {
      get { return host; }
    }

    public qualelia.Client.Data.IChannelIdParser ChannelParser
    {
      // Looked up from the host through IViewHost3 on every access; it is not cached.
      get { return (qualelia.Client.Data.IChannelIdParser)(host as IViewHost3).GetService(typeof(qualelia.Client.Data.IChannelIdParser)); }
    }

    public ToolStrip ToolBar
    {
      get { return toolBar; }
    }

    public ScopeManager Manager
    {
      get { return manager; }
    }

    public ScopeSignalGrid SignalGrid
    {
      get { return signalGrid; }
    }

    public ScopeOverview Overview
    {
      get { return overview; }
    }

    public bool SplitterAutoSizes
    {
      get { return splitterAutoSizes; }
    }
    #endregion

    #region Non-public methods

    /// <summary>
    /// Places the state picture at the top right, puts the overview beside or below the toolbar (or
    /// alone when the toolbar is hidden), and fills the remaining height with the splitter.
    /// </summary>
    public void DoLayout()
    {
      SuspendLayout();

      statePicBox.Location = new Point(ClientSize.Width - 2 - statePicBox.Width, 2);
      if (toolBar.Visible)
      {
        // show toolbar and overview next to each other if space is sufficient
        Size clientSize = ClientSize;
        // Side by side only when more than 100 px remain. Example: client 600, toolbar 300,
        // picture 20 gives 600-300-20-2=278, so the overview is 278 px wide at x=300; a client of
        // 400 leaves 78, so the overview goes below the toolbar.
        if (clientSize.Width - toolBar.Width - statePicBox.Width - 2 > 100)
        {
          overview.Width = ClientSize.Width - toolBar.Width - statePicBox.Width - 2;
          overview.Location = new Point(toolBar.Width, 0);
          overview.Height = toolBar.Height; // visualy, looks better
        }
        else // show below toolbar
        {
          overview.Location = new Point(0, toolBar.Height);
          overview.Height = 19; // looks better
          overview.Width = ClientSize.Width; // no gripper!
        }
        // The state picture is hidden when it would overlap the toolbar.
        statePicBox.Visible = manager.Active && statePicBox.Left > toolBar.Width;
      }
      else // show overview above state indicator
      {
        overview.Width = ClientSize.Width - statePicBox.Width - 4;
        overview.Location = new Point(2, 2);
        overview.Height = statePicBox.Height;
      }

      // Lowest edge of the visible top band; the splitter starts there.
      int bottom = Math.Max(toolBar.Visible ? toolBar.Bottom : 0, overview.Visible ? overview.Bottom : 0);

      splitter.Location = new Point(0, bottom);
      splitter.Size = new Size(ClientSize.Width, ClientSize.Height - bottom);

      // Gives the grid its desired height and the chart the rest, never below 0. Example: Height
      // 500, bottom 25, desired 120 gives SplitterDistance 355.
      if (splitterAutoSizes) // dynamic grid height
        splitter.SplitterDistance = Math.Max(0, Height - bottom - signalGrid.CalcDesiredHeight());

      ResumeLayout();
    }
    #endregion

    #region Non-public properties
    /// <summary>
    /// Each update that is not Disabled advances the frame counter; Disabled leaves the current
    /// image in place, and nothing changes while the picture is hidden.
    /// </summary>
    public TriggerState StatePic 
    { 
      set 
      {
         if (statePicBox.Visible)
         {     
           if (value != TriggerState.Disabled)
             stateCounter = (stateCounter + 1) % 10;
           if (value == TriggerState.Scanning)
             statePicBox.Image = Resources.StateScanImages.Images[stateCounter];
           else if (value == TriggerState.Triggered)
             statePicBox.Image = Resources.StateTrigImages.Images[stateCounter];
           else if (value == TriggerState.AutoTriggered)
             statePicBox.Image = Resources.StateAutoImages.Images[stateCounter];
         }           
      }
    }

    public void UpdateActiveState()
    {
      // Toolbar, state picture, base axis and chart all follow manager.Active; the overview also
      // needs showOverview.
      toolBar.Enabled =  statePicBox.Visible =
      manager.BaseAxis.Control.Visible = 
      manager.Chart.Visible = manager.Active;
      overview.Visible = manager.Active && manager.GeneralSettings.showOverview;
    }
    #endregion

    protected override void OnMouseDown(MouseEventArgs e)
    {
      // Taking focus on click lets mouse-wheel messages, which go to the focused control, reach
      // OnMouseWheel.
      if (!Focused)
        Focus(); 

      base.OnMouseDown (e);
    }

    protected override void OnMouseWheel(MouseEventArgs e)
    {
      manager.ProcessMouseWheel(e.Delta);

      base.OnMouseWheel (e);
    }

    #region Event handlers

    protected override void OnPaintBackground(PaintEventArgs e)
    {
      // The manager is null while the constructor is still running, so the default background is
      // painted until then.
      if (manager != null)
        e.Graphics.FillRectangle(manager.Res.backBrush, e.ClipRectangle);
      else
        base.OnPaintBackground (e);
    }

    protected override void Dispose(bool disposing)
    {
      // The timer, tooltip, grid wrapper and menu are not child controls, so they are released
      // here; base.Dispose handles the children.
      resizeTimer.Dispose();
      signalGrid.Dispose();
      toolTip.Dispose();
      if (splitterMenu != null)
        splitterMenu.Dispose();
  
      base.Dispose (disposing);
    }

    protected override void OnResize(EventArgs e)
    {
      // Only starts the timer, so repeated resizes within 100 ms produce a single layout pass.
      if (!resizeTimer.Enabled)
        resizeTimer.Start();
    }

    private void resizeTimer_Tick(object sender, EventArgs e)
    {
      // Stops the timer first so that the layout runs once per burst, then repaints with the new
      // geometry.
      resizeTimer.Stop();
      DoLayout();
      Invalidate();
    }
    #endregion
  }
}
