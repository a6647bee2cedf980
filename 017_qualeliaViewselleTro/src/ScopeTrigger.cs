/*
 * Implements the fixed-level trigger of a scope view and the settings it persists.
 * FixedTriggerSettings holds the level, the position fraction, the mode, the slope, the auto
 * interval, the holdoff and the curve index, and moves them to and from the profile store and XML.
 * ScopeTrigger.Create builds a FixedTrigger from a TriggerSettings object. The trigger keeps a
 * reference to that settings object and edits it from its toolbar drop-downs. On each AdvanceTime
 * call it uses Scan to look for a level crossing in the newly arrived stretch of the chosen curve;
 * when it finds one, it moves the base axis to the event, rescales and repaints, and starts the
 * holdoff.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using qualelia.View.Utility;

namespace qualelia.View.selleTro
{
  internal class FixedTriggerSettings
  {
    private static string section = "FixedTrigger";
    /// <summary>
    /// Fraction of memory length that places the trigger point: AdvanceTime steps back (1 -
    /// fctBase) of the base axis memory length from timeRef. It is written to the profile clamped
    /// to 0.1..0.9.
    /// </summary>
    public float fctBase;
    /// <summary>
    /// Trigger level in the scale units of the trigger curve's value axis. In AutoLevel mode every
    /// scan overwrites it.
    /// </summary>
    public float value;
    public FixedTriggerMode mode;
    public TriggerSlope slope;
    /// <summary>
    /// Both intervals are kept in TimeSpan ticks, 10,000 per millisecond; AutoIntervalMs and
    /// HoldoffMs convert to and from milliseconds.
    /// </summary>
    public long autoInterval;
    public long holdoff;
    /// <summary>
    /// Index into AxisCurveManager.Curves, or -1 for no curve. Only the XML form stores it; a
    /// registry load always resets it to -1.
    /// </summary>
    public int curveIndex;


    /// <summary>
    /// The getter truncates, so 15,000 ticks read back as 1 ms. The setter multiplies in long
    /// arithmetic, so 100 ms becomes 1,000,000 ticks.
    /// </summary>
    public int AutoIntervalMs
    {
      get { return (int)(autoInterval / TimeSpan.TicksPerMillisecond); }
      set { autoInterval = value * TimeSpan.TicksPerMillisecond; }
    }

    public int HoldoffMs
    {
      get { return (int)(holdoff / TimeSpan.TicksPerMillisecond); }
      set { holdoff = value * TimeSpan.TicksPerMillisecond; }
    }

    /// <summary>
    /// Private, so instances come only from the load methods and Clone.
    /// </summary>
    private FixedTriggerSettings()
    {
    }

    /// <summary>
    /// curveIndex is not read from the profile, so a trigger built from these settings starts with
    /// no curve until one is chosen.
    /// </summary>
    public static FixedTriggerSettings LoadFromRegistry()
    {
      Utility.Profiler p = ScopeViewPlugin.Profiler;
      FixedTriggerSettings settings = new FixedTriggerSettings();
      settings.fctBase = (float)p.ReadProfileDouble(section, "fctBase", 0.5);
      settings.value = (float)p.ReadProfileDouble(section, "value", 0);
      settings.mode = (FixedTriggerMode)p.ReadProfileInt(section, "mode", (int)FixedTriggerMode.Auto);
      settings.slope = (TriggerSlope)p.ReadProfileInt(section, "slope", (int)TriggerSlope.Rising);
      settings.AutoIntervalMs = p.ReadProfileInt(section, "AutoIntervalMs", 100);
      settings.HoldoffMs = p.ReadProfileInt(section, "HoldoffMs", 5);
      settings.curveIndex = -1;
      return settings;
    }

    public void SaveTorRegistry()
    {
      Utility.Profiler p = ScopeViewPlugin.Profiler;
      double newFctBase;

      // Only the written value is clamped to the range FctMemLength enforces; the field itself is
      // left unchanged. curveIndex is not written.
      if (fctBase < 0.1) newFctBase = 0.1;
      else if (fctBase > 0.9) newFctBase = 0.9;
      else newFctBase = fctBase;

      p.WriteProfileDouble(section, "fctBase", newFctBase);
      p.WriteProfileDouble(section, "value", value);
      p.WriteProfileInt(section, "mode", (int)mode);
      p.WriteProfileInt(section, "slope", (int)slope);
      p.WriteProfileInt(section, "AutoIntervalMs", AutoIntervalMs);
      p.WriteProfileInt(section, "HoldoffMs", HoldoffMs);
    }

    public static FixedTriggerSettings LoadFromXml(System.Xml.XmlNode node)
    {
      // Descends into the FixedTriggerSettings child element, which is the element SaveToXml
      // writes inside TriggerSettings.
      node = node["FixedTriggerSettings"];
      FixedTriggerSettings settings = new FixedTriggerSettings();
      settings.fctBase = (float)XmlHelper.LoadElementDouble(node, "fctBase", 0.5);
      settings.value = (float)XmlHelper.LoadElementDouble(node, "value", 0);
      settings.mode = (FixedTriggerMode)XmlHelper.LoadElementInt(node, "mode", (int)FixedTriggerMode.Auto);
      settings.slope = (TriggerSlope)XmlHelper.LoadElementInt(node, "slope", (int)TriggerSlope.Rising);
      settings.AutoIntervalMs = XmlHelper.LoadElementInt(node, "AutoIntervalMs", 100);
      settings.HoldoffMs = XmlHelper.LoadElementInt(node, "HoldoffMs", 5);
      settings.curveIndex = XmlHelper.LoadElementInt(node, "curveIndex", -1);
      return settings;
    }

    public void SaveToXml(System.Xml.XmlTextWriter xmlOut)
    {
      xmlOut.WriteStartElement("FixedTriggerSettings");
      XmlHelper.AddElement(xmlOut, "fctBase", (double)fctBase);
      XmlHelper.AddElement(xmlOut, "value", (double)value);
      XmlHelper.AddElement(xmlOut, "mode", (int)mode);
      XmlHelper.AddElement(xmlOut, "slope", (int)slope);
      XmlHelper.AddElement(xmlOut, "AutoIntervalMs", AutoIntervalMs);
      XmlHelper.AddElement(xmlOut, "HoldoffMs", HoldoffMs);
      XmlHelper.AddElement(xmlOut, "curveIndex", curveIndex);
      xmlOut.WriteEndElement();
    }

    /// <summary>
    /// Copies all seven fields into a new object, independent of the instance a FixedTrigger edits.
    /// </summary>
    public FixedTriggerSettings Clone()
    {
      FixedTriggerSettings s = new FixedTriggerSettings();
      s.mode = mode;
      s.slope = slope;
      s.value = value;
      s.fctBase = fctBase;
      s.holdoff = holdoff;
      s.curveIndex = curveIndex;
      s.autoInterval = autoInterval;
      return s;
    }

    /// <summary>
    /// Compares all seven fields, with exact float equality. ApplySettings uses it to skip work
    /// when nothing changed; the argument must be non-null.
    /// </summary>
    public bool Equals(FixedTriggerSettings s)
    {
      return s.mode == mode
             && s.slope == slope
             && s.value == value
             && s.fctBase == fctBase
             && s.holdoff == holdoff
             && s.curveIndex == curveIndex
             && s.autoInterval == autoInterval;
    }
  }

  /// <summary>
  /// Base for trigger kinds: curve and level selection, toolbar items, and the AdvanceTime hook
  /// that drives triggering.
  /// </summary>
  internal abstract class ScopeTrigger
  {
    public abstract float FctMemLength
    {
      get;
      set;
    }
    public abstract float Value
    {
      get;
      set;
    }
    public abstract bool AllowValueChange
    {
      get;
    }
    public abstract System.Drawing.Image TriggerImage
    {
      get;
    }

    public abstract TriggerType Type
    {
      get;
    }

    public abstract Curve TriggerCurve
    {
      get;
      set;
    }
    public abstract AxisValue TriggerAxis
    {
      get;
    }
    public abstract bool Enabled
    {
      get;
      set;
    }
    public abstract long ForcedHoldoff
    {
      set;
    }

    public abstract void InitToolBarItems(System.Windows.Forms.ToolStrip toolBar);
    public abstract void RemoveToolBarItems(System.Windows.Forms.ToolStrip toolBar);
    public abstract void AdvanceTime(long timeRef);
    public abstract void ApplySettings(TriggerSettings settings, ScopeSettingsActions actions);

    /// <summary>
    /// Only TriggerType.Fixed yields a trigger; Delayed and every other value throw
    /// NotSupportedException.
    /// </summary>
    public static ScopeTrigger Create(ScopeManager manager, TriggerSettings settings)
    {
      if (settings.activeType == TriggerType.Fixed)
        return new FixedTrigger(manager, settings.fixedTriggerSettings);
      else if (settings.activeType == TriggerType.Delayed)
        throw new NotSupportedException("TriggerType.Delayed not supported yet");
      else
        throw new NotSupportedException("Unknown trigger type");
    }
  }

  /// <summary>
  /// Level trigger that reports the last crossing of settings.value by the trigger curve in each
  /// new time window. The mode decides whether it also fires automatically or stops after one
  /// event.
  /// </summary>
  internal class FixedTrigger : ScopeTrigger
  {
    private ScopeManager manager;
    private FixedTriggerSettings settings;
    private Curve trigCurve;
    private bool enabled;
    private System.Windows.Forms.ToolStripSeparator sep;
    private System.Windows.Forms.ToolStripDropDownButton btnFixedMode;
    private System.Windows.Forms.ToolStripDropDownButton btnFixedSlope;
    /// <summary>
    /// Slope memory for Alternating: 0 before any event (either slope), 2 after a rising event
    /// (look for falling next), 1 after a falling event (look for rising next).
    /// </summary>
    private int alternating;

    /// <summary>
    /// Absolute time before which Scan skips data. After each firing it is set to prevFiredTick
    /// plus the larger of settings.holdoff and forcedHoldoff.
    /// </summary>
    private long holdOffTick;
    private long forcedHoldoff;
    /// <summary>
    /// Absolute time of the last firing, real or automatic; the holdoff and the auto interval count
    /// from it.
    /// </summary>
    private long prevFiredTick;
    /// <summary>
    /// advanceTick is the absolute time of the trigger position in the current call, and
    /// prevAdvanceTick is the value from the previous call. A prevAdvanceTick of 0 means no window
    /// yet, so the next call only records a baseline.
    /// </summary>
    private long advanceTick;
    private long prevAdvanceTick;

    /// <summary>
    /// The stored curve index is resolved only when it is in range and the curve manager exists;
    /// otherwise AdvanceTime does nothing until a curve is assigned. The toolbar items are created
    /// here, and RemoveToolBarItems takes them off again.
    /// </summary>
    public FixedTrigger(ScopeManager manager, FixedTriggerSettings settings)
    {
      this.manager = manager;
      this.settings = settings;
      if (settings.curveIndex >= 0 && manager.AxisCurveManager != null && manager.AxisCurveManager.Curves.Count > settings.curveIndex)
        TriggerCurve = manager.AxisCurveManager.Curves[settings.curveIndex];
      InitToolBarItems(manager.View.ToolBar);
    }

    /// <summary>
    /// When the incoming fixed settings differ, a changed curve index sets trigCurve directly and
    /// requests grid and layout updates. This bypasses the level conversion and baseline reset in
    /// the TriggerCurve setter. The incoming object itself becomes the live settings, so later
    /// toolbar edits change that object.
    /// </summary>
    public override void ApplySettings(TriggerSettings trigSettings, ScopeSettingsActions actions)
    {
      FixedTriggerSettings fs = trigSettings.fixedTriggerSettings;
      if (!settings.Equals(fs))
      {
        if (settings.curveIndex != fs.curveIndex)
        {
          if (fs.curveIndex >= 0 && fs.curveIndex < manager.AxisCurveManager.Curves.Count)
          {
            trigCurve = manager.AxisCurveManager.Curves[fs.curveIndex];
          }
          else
          {
            trigCurve = null;
          }
          actions.updateGridData = true;
          actions.doManagerLayout = true;
        }
        
        settings = fs;
        UpdateBtnFixedMode();
        UpdateBtnFixedSlope();
        actions.updateOverview = true;
        actions.updateOverlays = true;
      }
    }

    public override TriggerType Type
    {
      get { return TriggerType.Fixed; }
    }

    public override Image TriggerImage
    {
      get { return manager.Res.GetImageTriggerSlope(settings.slope); }
    }

    public override Curve TriggerCurve
    {
      get
      {
        return trigCurve;
      }
      set
      {
        if (value != trigCurve)
        {
          Curve oldTrigCurve = trigCurve;
          // With no baseline, the next AdvanceTime records a new one instead of scanning the old
          // curve's window on the new curve.
          prevAdvanceTick = 0;    // to avoid problems with retrigger while changing curve
          trigCurve = value;
          if (oldTrigCurve != null && value != null)
          {
            // Lays out the chart before the conversion, so both axes map values to pixels at their
            // current positions.
            manager.DoLayout();

            AxisValue oldValueAxis = manager.AxisCurveManager.GetValueAxis(oldTrigCurve);
            AxisValue newValueAxis = manager.AxisCurveManager.GetValueAxis(trigCurve);
            if (oldValueAxis != newValueAxis)
            {
              // Keeps the level line at the same screen height: the old axis turns the level into
              // a pixel, and the new axis turns that pixel back into its own scale.
              Value = (float)newValueAxis.TransformToScaleValue(oldValueAxis.TransformToPixelValue(Value));
            }
            // Overlays are rebuilt only when the new axis sits at a different position.
            if (oldValueAxis.Layout.Pos != newValueAxis.Layout.Pos)
            {
              manager.OverlayManager.UpdateLayout();
              manager.OverlayManager.UpdateTriggerOverlays(false, true);
            }
          }
        }
      }
    }

    public override AxisValue TriggerAxis
    {
      get { return trigCurve == null ? null : manager.AxisCurveManager.GetValueAxis(trigCurve); }
    }

    public override bool Enabled
    {
      get { return enabled; }
      set
      {
        if (value)
        {
          // Enabling clears the holdoff and the window baseline, so scanning restarts cleanly on
          // the next AdvanceTime.
          holdOffTick = 0;
          prevAdvanceTick = 0;    // to avoid problems with retrigger while changing curve
          manager.View.StatePic = TriggerState.Scanning;
        }
        else
          manager.View.StatePic = TriggerState.Disabled;
        enabled = value;
      }
    }

    public override float FctMemLength
    {
      get
      {
        return settings.fctBase;
      }
      set
      {
        // A value of 0.95 is stored as 0.9 and 0.05 as 0.1. The overview's trigger mark is
        // recomputed at once.
        if (value < 0.1f) value = 0.1f;
        else if (value > 0.9f) value = 0.9f;
        settings.fctBase = value;
        manager.View.Overview.CalcTrig(true);
      }
    }

    public override float Value
    {
      get
      {
        return settings.value;
      }
      set
      {
        settings.value = value;
      }
    }

    public override bool AllowValueChange
    {
      get
      {
        // False in AutoLevel, because Scan overwrites the level on every scan.
        return settings.mode != FixedTriggerMode.AutoLevel;
      }
    }

    /// <summary>
    /// Button images come from ToolbarImages at 7 plus the mode and 15 plus the slope, so they
    /// depend on the enums' numeric values; UpdateBtnFixedMode and UpdateBtnFixedSlope use the same
    /// offsets. Each drop-down item carries its enum value in Tag, which the change handlers cast
    /// back.
    /// </summary>
    public override void InitToolBarItems(System.Windows.Forms.ToolStrip toolBar)
    {
      sep = new System.Windows.Forms.ToolStripSeparator();
      sep.Margin = new System.Windows.Forms.Padding(3, 1, 3, 2);

      System.Windows.Forms.ImageList.ImageCollection tbImages = Resources.ToolbarImages.Images;
      System.Windows.Forms.ImageList.ImageCollection smallTbImages = Resources.SmallToolbarImages.Images;

      btnFixedMode = new System.Windows.Forms.ToolStripDropDownButton(Properties.Resources.FixedModeText,
        tbImages[(int)(7 + settings.mode)]);
      btnFixedMode.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
      System.Windows.Forms.ToolStripItem item;
      item = btnFixedMode.DropDownItems.Add(Properties.Resources.FixedModeNormal, smallTbImages[0], OnFixedModeChange);
      item.ImageScaling = System.Windows.Forms.ToolStripItemImageScaling.None;
      item.Tag = FixedTriggerMode.Normal;
      item = btnFixedMode.DropDownItems.Add(Properties.Resources.FixedModeSingle, smallTbImages[1], OnFixedModeChange);
      item.ImageScaling = System.Windows.Forms.ToolStripItemImageScaling.None;
      item.Tag = FixedTriggerMode.Single;
      item = btnFixedMode.DropDownItems.Add(Properties.Resources.FixedModeAuto, smallTbImages[2], OnFixedModeChange);
      item.ImageScaling = System.Windows.Forms.ToolStripItemImageScaling.None;
      item.Tag = FixedTriggerMode.Auto;
      item = btnFixedMode.DropDownItems.Add(Properties.Resources.FixedModeAutoLevel, smallTbImages[3], OnFixedModeChange);
      item.ImageScaling = System.Windows.Forms.ToolStripItemImageScaling.None;
      item.Tag = FixedTriggerMode.AutoLevel;
      
      btnFixedSlope = new System.Windows.Forms.ToolStripDropDownButton(Properties.Resources.FixedSlopeText,
        tbImages[(int)(15 + settings.slope)]);
      btnFixedSlope.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
      item = btnFixedSlope.DropDownItems.Add(Properties.Resources.Rising, smallTbImages[8], OnFixedSlopeChange);
      item.ImageScaling = System.Windows.Forms.ToolStripItemImageScaling.None;
      item.Tag = TriggerSlope.Rising;
      item = btnFixedSlope.DropDownItems.Add(Properties.Resources.Falling, smallTbImages[9], OnFixedSlopeChange);
      item.ImageScaling = System.Windows.Forms.ToolStripItemImageScaling.None;
      item.Tag = TriggerSlope.Falling;
      item = btnFixedSlope.DropDownItems.Add(Properties.Resources.Alternating, smallTbImages[10], OnFixedSlopeChange);
      item.ImageScaling = System.Windows.Forms.ToolStripItemImageScaling.None;
      item.Tag = TriggerSlope.Alternating;
      item = btnFixedSlope.DropDownItems.Add(Properties.Resources.Either, smallTbImages[11], OnFixedSlopeChange);
      item.ImageScaling = System.Windows.Forms.ToolStripItemImageScaling.None;
      item.Tag = TriggerSlope.Either;
      
      toolBar.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {sep, btnFixedMode, btnFixedSlope});
    }

    /// <summary>
    /// Removes and disposes the three items created by InitToolBarItems, so that method must have
    /// run first.
    /// </summary>
    public override void RemoveToolBarItems(System.Windows.Forms.ToolStrip toolBar)
    {
      System.Windows.Forms.ToolStripItemCollection items = toolBar.Items;
      items.Remove(sep);
      items.Remove(btnFixedMode);
      items.Remove(btnFixedSlope);
      sep.Dispose();
      btnFixedMode.Dispose();
      btnFixedSlope.Dispose();
    }

    /// <summary>
    /// A new mode takes effect on the next Scan; only the button image changes here.
    /// </summary>
    private void OnFixedModeChange(object sender, EventArgs e)
    {
      System.Windows.Forms.ToolStripItem item = sender as System.Windows.Forms.ToolStripItem;
      if (item != null)
      {
        settings.mode = (FixedTriggerMode)item.Tag;
        UpdateBtnFixedMode(); 
      }
    }

    private void OnFixedSlopeChange(object sender, EventArgs e)
    {
      System.Windows.Forms.ToolStripItem item = sender as System.Windows.Forms.ToolStripItem;
      if (item != null)
      {
        settings.slope = (TriggerSlope)item.Tag;
        manager.OverlayManager.UpdateTriggerOverlays(false, false);    // update overlay to display new slope
        UpdateBtnFixedSlope();
      }
    }

    private void UpdateBtnFixedMode()
    {
      btnFixedMode.Image = Resources.ToolbarImages.Images[(int)(7 + settings.mode)];
    }
    private void UpdateBtnFixedSlope()
    {
      btnFixedSlope.Image = Resources.ToolbarImages.Images[(int)(15 + settings.slope)];
    }

    public override long ForcedHoldoff
    {
      // Capped at 7,500,000 ticks, which is 750 ms in the tick units of holdoff. AdvanceTime
      // applies whichever of this and settings.holdoff is larger.
      set
      { forcedHoldoff = value < 7500000L ? value : 7500000L; }
    }

    /// <summary>
    /// Does nothing unless a curve is set, that curve is active and the trigger is enabled. Each
    /// call scans the data between the previous and the current trigger position.
    /// </summary>
    public override void AdvanceTime(long timeRef)
    {
      if (trigCurve != null && trigCurve.IsActive && enabled)
      {
        // Example: with fctBase 0.5, memory length 1,000,000 and timeRef 1,200,000, advanceTick is
        // 700,000. If the previous call left 500,000, tickTo is 500,000 and tickFrom is 700,000:
        // the window spans data aged 700,000 down to 500,000 ticks.
        advanceTick = timeRef - (long)((1.0 - FctMemLength) * manager.BaseAxis.MemoryLength);
        if (prevAdvanceTick > 0)
        {
          long tickTo = timeRef - advanceTick;
          long tickFrom = timeRef - prevAdvanceTick;

          long offset = trigCurve.GetTriggerStartOffset(tickFrom);
          CurvePairIterator enumer = trigCurve.GetTriggerPairIterator(offset, tickTo);
          // Scan returns -1 when nothing fired, so only a positive age counts as an event.
          long firedTick = Scan(enumer, timeRef);
          if (firedTick > 0)
          {
            // trigger sucessfull
            prevFiredTick = timeRef - firedTick;
            // Adds back the same (1 - fctBase) share of memory length that was taken off for
            // advanceTick.
            long zeroTime = prevFiredTick + (long)((1.0 - FctMemLength) * manager.BaseAxis.MemoryLength);
            bool updateScope;
            updateScope = manager.BaseAxis.OnTriggerFired(zeroTime, timeRef - zeroTime);
            updateScope = manager.AxisCurveManager.DynAutoScale(updateScope, timeRef);
            // Because || short-circuits, the base axis DynAutoScale runs only when no earlier step
            // already asked for a scope update.
            updateScope = updateScope || manager.BaseAxis.DynAutoScale(timeRef);
            foreach (Curve c in manager.AxisCurveManager.Curves)
              c.UpdateVisualData();
            if (manager.FirstCurveAdded)
            {
              bool fixedAutoscale;
              // MemAutoScale stands before ||, so it runs on every firing while FirstCurveAdded is
              // set; the flag clears once MemAutoScale reports a fixed autoscale.
              updateScope = manager.AxisCurveManager.MemAutoScale(out fixedAutoscale) || updateScope;
              manager.FirstCurveAdded = !fixedAutoscale;
            }
            manager.CalcCurvePaintData(null, true);
            // Starts the holdoff from the event time, not from timeRef.
            holdOffTick = prevFiredTick + (settings.holdoff > forcedHoldoff ? settings.holdoff : forcedHoldoff);
            if (updateScope)
            {
              manager.DoLayout();
              manager.Invalidate(true);
            }
            else
              manager.Chart.Invalidate();
            // Single mode stops after the first event by disabling the trigger through the
            // manager.
            if (settings.mode == FixedTriggerMode.Single) manager.TriggerEnabled = false;
          }
        }
        else
        {
          // On the first call after a reset, only the baseline is set; prevFiredTick also starts
          // here, so the auto interval counts from this point.
          prevFiredTick = advanceTick;
        }
        prevAdvanceTick = advanceTick;
      }
    }

    /// <summary>
    /// Returns the age, relative to timeRef, of the last level crossing in the iterator's range, or
    /// -1 if none, and sets the state picture to match. The loops don't stop at the first match, so
    /// a later crossing replaces an earlier one.
    /// </summary>
    public long Scan(CurvePairIterator iterator, long timeRef)
    {
      long triggeredTick = -1;      // -1 if no trigger event in scanned region

      TriggerState newState = TriggerState.Scanning;
      if (iterator != null)
      {
        float triggerVal;
        // Skips the part of the range that lies before holdOffTick: if the holdoff ends 30,000
        // ticks after the range start, the first 30,000 ticks are skipped.
        if (timeRef - iterator.oFrom < holdOffTick)
          iterator.Skip(holdOffTick - (timeRef - iterator.oFrom));
        if (settings.mode == FixedTriggerMode.AutoLevel)
        {
          // AutoLevel places the level midway between MaxValue and MinVisValue (10 and 2 give 6)
          // and redraws the level overlay.
          triggerVal = Value = TriggerCurve.MaxValue - (TriggerCurve.MaxValue - TriggerCurve.MinVisValue) / 2;
          manager.OverlayManager.UpdateTriggerOverlays(false, true);
        }
        else
          triggerVal = Value;
        switch (settings.slope)
        {
          // Alternating looks for the slope opposite to the last event, and for either slope
          // before any event.
          case TriggerSlope.Alternating:
            if ((alternating & 1) != 0)
              goto case TriggerSlope.Rising;
            if ((alternating & 2) != 0)
              goto case TriggerSlope.Falling;
            goto case TriggerSlope.Either;
          case TriggerSlope.Rising:
            while (iterator.HasNext())
            {
              if (iterator.vFrom <= triggerVal && triggerVal <= iterator.vTo)
              {
                // Interpolates inside the sample interval: vFrom 1, vTo 3, level 2 and Timebase
                // 100 give oTo + 50. A segment ending exactly at the level gives oTo; this also
                // avoids division by zero on a flat segment at the level.
                triggeredTick = iterator.oTo + (iterator.vTo == triggerVal ? 0 : (long)((iterator.vTo - triggerVal) / (iterator.vTo - iterator.vFrom) * iterator.Timebase));
                newState = TriggerState.Triggered;
                alternating = 2;
              }
              iterator.Next();
            }
            break;
          case TriggerSlope.Falling:
            while (iterator.HasNext())
            {
              if (iterator.vFrom >= triggerVal && triggerVal >= iterator.vTo)
              {
                // Mirror of the rising case, counted from oFrom: vFrom 3, vTo 1, level 2 and
                // Timebase 100 give oFrom - 50.
                triggeredTick = iterator.oFrom - (iterator.vFrom == triggerVal ? 0 : (long)((iterator.vFrom - triggerVal) / (iterator.vFrom - iterator.vTo) * iterator.Timebase));
                newState = TriggerState.Triggered;
                alternating = 1;
              }
              iterator.Next();
            }
            break;
          case TriggerSlope.Either:
          default:
            while (iterator.HasNext())
            {
              // The rising test comes first, so a flat segment lying at the level counts as
              // rising.
              if (iterator.vFrom <= triggerVal && triggerVal <= iterator.vTo)
              {
                triggeredTick = iterator.oTo + (iterator.vTo == triggerVal ? 0 : (long)((iterator.vTo - triggerVal) / (iterator.vTo - iterator.vFrom) * iterator.Timebase));
                newState = TriggerState.Triggered;
              }
              else if (iterator.vFrom >= triggerVal && triggerVal >= iterator.vTo)
              {
                triggeredTick = iterator.oFrom - (iterator.vFrom == triggerVal ? 0 : (long)((iterator.vFrom - triggerVal) / (iterator.vFrom - iterator.vTo) * iterator.Timebase));
                newState = TriggerState.Triggered;
              }
              iterator.Next();
            }
            break;
        }
      }

      // In Auto and AutoLevel, a synthetic event is produced once at least one whole autoInterval
      // has passed since the last firing.
      if (settings.mode == FixedTriggerMode.Auto || settings.mode == FixedTriggerMode.AutoLevel)
      {
        if (triggeredTick != -1) prevFiredTick = timeRef - triggeredTick;
        // since runs from the last firing to the end of the scanned data, or to advanceTick when
        // there is no iterator.
        long since = timeRef - (iterator != null ? iterator.oLast : (timeRef - advanceTick)) - prevFiredTick;
        if (since > settings.autoInterval)
        {
          // Rounds down to whole intervals: prevFiredTick 1,000,000, since 2,500,000 and
          // autoInterval 1,000,000 give a firing at 3,000,000, returned as the age timeRef -
          // 3,000,000.
          triggeredTick = timeRef - (prevFiredTick + (since / settings.autoInterval) * settings.autoInterval);
          newState = TriggerState.AutoTriggered;
        }
      }

      manager.View.StatePic = newState;
      return triggeredTick;
    }
  }
}
