/*
 * Keeps the chart's curves and value axes in step: each curve is mapped to one AxisValue, and the
 * mapping is stored in both directions in curveToAxis and axisToCurves. Each axis also keeps its
 * curves in display order. The flat curve list and the top-left and bottom-right axis lists are
 * caches, rebuilt lazily from the axes order when curvesChanged or axesChanged is set, so every
 * change to the structure must set the matching flag. Adding, removing and moving curves also adds
 * or removes axis controls on the view and reports to the manager through OnCurveAdded or
 * OnCurveRemoved. Settings snapshots and XML save and load all walk the same axis-then-curve
 * order.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Xml;

using qualelia.FFT.Managed;
using qualelia.Client;
using qualelia.Logging;
using qualelia.Client.Data;

namespace qualelia.View.FFT
{
  /// <summary>
  /// Manager for curves and axes. (the necessary combinations)
  /// </summary>
  internal class AcManager
  {
    Manager manager;
    /// <summary>
    /// Set when the per-axis curve lists change in a way the flat curves list does not already
    /// reflect; the Curves getter then rebuilds it.
    /// </summary>
    private bool curvesChanged;
    /// <summary>
    /// Flat list of all curves, grouped by axis in axes order once Curves has rebuilt it; its
    /// indices are the ones stored in AcSettings.order.
    /// </summary>
    private List<Curve> curves;

    /// <summary>
    /// Shared by TopLeftAxes and BottomRightAxes; whichever getter runs first rebuilds both lists
    /// and clears the flag.
    /// </summary>
    private bool axesChanged;
    private List<AxisValue> axes;

    private List<Axis> topLeftAxes;
    private List<Axis> bottomRightAxes;

    /// <summary>
    /// A curve key here should also appear in its axis's list in axisToCurves; the methods below
    /// update both maps together.
    /// </summary>
    private Dictionary<Curve, AxisValue> curveToAxis;
    private Dictionary<AxisValue, List<Curve>> axisToCurves;

    public AcManager(Manager manager)
    {
      this.manager = manager;

      curves = new List<Curve>();
      axes = new List<AxisValue>();

      topLeftAxes = new List<Axis>();
      bottomRightAxes = new List<Axis>();

      curveToAxis = new Dictionary<Curve, AxisValue>();
      axisToCurves = new Dictionary<AxisValue, List<Curve>>();
    }

    public void Dispose()
    {
      foreach (Curve curve in curves)
        curve.Dispose();
    }

    /// <summary>
    /// Rebuilds by joining each axis's curve list in axes order, e.g. axes [X, Y] with X:[a,b] and
    /// Y:[c] give [a,b,c]; otherwise returns the cached list as it is.
    /// </summary>
    public List<Curve> Curves
    {
      get
      {
        if (curvesChanged)
        {
          curves.Clear();
          foreach (AxisValue axis in axes)
            curves.AddRange(axisToCurves[axis]);

          curvesChanged = false;
        }
        return curves;
      }
    }
    /// <summary>
    /// Walks axes from last to first, so each side lists its axes in reverse axes order; the side
    /// is resolved through the layout manager rather than read directly.
    /// </summary>
    private void UpdateTopBottomAxes()
    {
      topLeftAxes.Clear();
      bottomRightAxes.Clear();

      LayoutManager lManager = manager.LayoutManager;
      for (int i = axes.Count - 1; i >= 0; i--)
        if (lManager.GetValuePos(axes[i].Layout.Position) == Position.TopLeft)
          topLeftAxes.Add(axes[i]);
        else
          bottomRightAxes.Add(axes[i]);
    }

    public List<Axis> TopLeftAxes
    {
      get
      {
        if (axesChanged)
        {
          UpdateTopBottomAxes();
          axesChanged = false;
        }
        return topLeftAxes;
      }
    }
    public List<Axis> BottomRightAxes
    {
      get
      {
        if (axesChanged)
        {
          UpdateTopBottomAxes();
          axesChanged = false;
        }
        return bottomRightAxes;
      }
    }
    public List<AxisValue> ValueAxes
    {
      get { return axes; }
    }

    /// <summary>
    /// True when the axis's side holds a single axis; reading the side lists may trigger their
    /// rebuild.
    /// </summary>
    public bool IsAlone(AxisValue vAxis)
    {
      if (vAxis.Layout.Position == Position.TopLeft)
        return TopLeftAxes.Count == 1;
      else
        return BottomRightAxes.Count == 1;
    }
    /// <summary>
    /// True only when c is first in vAxis's list, which is the curve whose color the axis shows; an
    /// unknown axis gives false instead of throwing.
    /// </summary>
    public bool IsFirst(Curve c, AxisValue vAxis)
    {
      return axisToCurves.ContainsKey(vAxis)
        && axisToCurves[vAxis] != null
        && axisToCurves[vAxis].IndexOf(c) == 0;
    }

    public AxisValue GetValueAxis(Curve curve)
    {
      return curveToAxis[curve];
    }
    public List<Curve> GetCurves(AxisValue vAxis)
    {
      return axisToCurves[vAxis];
    }
    /// <summary>
    /// Indices are taken from Curves, not curves, so they match the grouped order used by
    /// CreateSettings; e.g. Y:[c] after X:[a,b] gives [2].
    /// </summary>
    public List<int> GetCurvesIndices(AxisValue vAxis)
    {
      List<Curve> c = axisToCurves[vAxis];
      List<int> cIndices = new List<int>(c.Count);
      foreach (Curve curve in c)
        cIndices.Add(Curves.IndexOf(curve));

      return cIndices;
    }
    /// <summary>
    /// Appends to the caller's list without clearing it: one DataId per curve, followed by its
    /// AdvanceId when input mode is not Time, so two curves give four entries in that mode.
    /// </summary>
    public void GetChannels(List<string> channels)
    {
      foreach (Curve curve in curves)
      {
        channels.Add(curve.DataId);
        if (manager.General.inputMode != FFTInputMode.Time)
          channels.Add(curve.AdvanceId);
      }
    }
    private List<int> UsedColorIndices
    {
      get
      {
        List<int> indices = new List<int>();
        foreach (Curve c in curves)
          indices.Add(c.ColorIndex);
        return indices;
      }
    }
    /// <summary>
    /// Returns the lowest pool index no curve uses, e.g. a pool of 4 with {0,2} used gives 1; when
    /// all are taken it falls back to 0.
    /// </summary>
    public int UnusedColorIndex()
    {
      List<int> indices = UsedColorIndices;
      Color[] pool = manager.Res.colorPool;
      for (int i = 0; i < pool.Length; i++)
        if (!indices.Contains(i))
          return i;

      return 0;
    }
    /// <summary>
    /// Colors curves by their position in Curves, cycling through the pool (five curves and a pool
    /// of four get 0,1,2,3,0), then gives each axis its first curve's color, so each axis needs at
    /// least one curve.
    /// </summary>
    public void AutoColor()
    {
      Color[] pool = manager.Res.colorPool;
      for (int i = 0; i < Curves.Count; i++)
        Curves[i].ColorIndex = i % pool.Length;
      
      foreach (AxisValue vAxis in axes)
        vAxis.ColorIndex = axisToCurves[vAxis][0].ColorIndex;
    }

    /// <summary>
    /// Recomputes each axis position from its preferred position; axesChanged stays true if it
    /// already was, and is set when any axis moved.
    /// </summary>
    public void UpdatePositions()
    {
      bool changed = axesChanged;
      foreach (Axis axis in axes)
      {
        Position old = axis.Layout.Position;
        axis.Layout.Position = manager.LayoutManager.GetValuePos(axis.PrefPos);
        if (old != axis.Layout.Position)
          changed = true;
      }
      axesChanged = changed;
    }


    /// <summary>
    /// The new curve and its own new axis share one unused color index; both are appended to the
    /// ends of their lists, so the flat curve order stays valid and only axesChanged is set.
    /// </summary>
    private void AddCurve(string dataId, string advanceId)
    {
      int unusedColorIndex = UnusedColorIndex();
      Curve newCurve = new Curve(manager, CurveSettings.LoadFromRegistry(manager.General.inputMode, unusedColorIndex, dataId, advanceId), true);
      curves.Add(newCurve);

      AxisValue newAxis = new AxisValue(manager, unusedColorIndex);
      axes.Add(newAxis);

      curveToAxis.Add(newCurve, newAxis);
      axisToCurves.Add(newAxis, new List<Curve>(new Curve[] { newCurve }));

      axesChanged = true;

      manager.View.Controls.Add(newAxis.Control);
      manager.OnCurveAdded(true);
    }
    /// <summary>
    /// The new curve is appended to curves but joins the end of an existing axis, so the flat order
    /// no longer matches and curvesChanged is set.
    /// </summary>
    public void AddCurve(string dataId, string advanceId, AxisValue vAxis)
    {
      if (vAxis == null)
      {
        AddCurve(dataId, advanceId);
        return;
      }

      Curve newCurve = new Curve(manager, CurveSettings.LoadFromRegistry(manager.General.inputMode, UnusedColorIndex(), dataId, advanceId), true);
      curves.Add(newCurve);

      curveToAxis.Add(newCurve, vAxis);
      axisToCurves[vAxis].Add(newCurve);

      curvesChanged = true;

      manager.OnCurveAdded(false);
    }
    public void Remove(Curve curve)
    {
      if (curve == null)
        return;

      AxisValue vAxis = curveToAxis[curve];
      List<Curve> vAxisCurves = axisToCurves[vAxis];
      // Taken before removal to know whether the axis loses its first curve.
      int index = vAxisCurves.IndexOf(curve);
      curve.Dispose();
      curves.Remove(curve);
      vAxisCurves.Remove(curve);
      // When the last curve is gone, the axis itself is removed; Remove(vAxis) sets the flags and
      // notifies the manager.
      if (vAxisCurves.Count == 0)
      {
        curveToAxis.Remove(curve);
        Remove(vAxis);
        return;
      }

      // The axis shows its first curve's color, so removing index 0 hands the color to the new
      // first curve.
      if (index == 0)
        vAxis.ColorIndex = vAxisCurves[0].ColorIndex;

			curvesChanged = true;

      curveToAxis.Remove(curve);

      manager.OnCurveRemoved(false);
    }

    public void Remove(AxisValue vAxis)
    {
      if (vAxis == null)
        return;

      List<Curve> vAxisCurves = axisToCurves[vAxis];
			// Curve disposals are bracketed by the provider's BeginRemoveReferences and
			// EndRemoveReferences calls; the mapping entries are removed afterwards using the
			// locally held list.
			manager.View.Provider.BeginRemoveReferences();
      foreach (Curve curve in vAxisCurves)
      {
        curve.Dispose();
        curves.Remove(curve);
      }
			manager.View.Provider.EndRemoveReferences();
      
      axes.Remove(vAxis);
      axisToCurves.Remove(vAxis);

      axesChanged = true;
      curvesChanged = true;

      foreach (Curve c in vAxisCurves)
        curveToAxis.Remove(c);

      manager.View.Controls.Remove(vAxis.Control);
      vAxis.Control.Dispose();

      manager.OnCurveRemoved(true);
    }
    /// <summary>
    /// Disposes every curve and axis control and empties all lists and maps; both flags are reset
    /// because empty caches need no rebuild.
    /// </summary>
    public void Clear()
    {
      foreach (Curve curve in curves)
        curve.Dispose();
      foreach (AxisValue vAxis in axes)
      {
        manager.View.Controls.Remove(vAxis.Control);
        vAxis.Control.Dispose();
      }
      axes.Clear();
      curves.Clear();

      topLeftAxes.Clear();
      bottomRightAxes.Clear();

      curveToAxis.Clear();
      axisToCurves.Clear();

      curvesChanged = false;
      axesChanged = false;

      manager.OnCurveRemoved(true);
    }

    /// <summary>
    /// Moves startCurve relative to endCurve. A null endCurve detaches startCurve onto a new axis
    /// when its axis has other curves, and otherwise moves its axis to the end of axes. With an
    /// endCurve, startCurve lands in front of or after it, on the same axis or another one.
    /// </summary>
    public void Swap(Curve startCurve, Curve endCurve, bool moveInFront)
    {
      if (startCurve == null)
        return;

      AxisValue sourceAxis = curveToAxis[startCurve];
      List<Curve> sourceAxisCurves = axisToCurves[sourceAxis];

			if (endCurve == null)
			{
				if (sourceAxisCurves.Count > 1)
				{
					// Detaching the first curve passes the axis color on to the second curve.
					if (sourceAxisCurves.IndexOf(startCurve) == 0)
					{
						sourceAxis.ColorIndex = sourceAxisCurves[1].ColorIndex;
						sourceAxis.Control.Invalidate();
					}

					sourceAxisCurves.Remove(startCurve);
					AxisValue newAxis = new AxisValue(manager, startCurve.ColorIndex);
					axes.Add(newAxis);

					curveToAxis[startCurve] = newAxis;
					axisToCurves.Add(newAxis, new List<Curve>(new Curve[] { startCurve }));

					axesChanged = true;
					curvesChanged = true;

					manager.LayoutManager.DoLayout();
					manager.View.Controls.Add(newAxis.Control);
					return;
				}

				// A lone curve's axis is moved to the end of axes instead of a new axis being
				// created.
				axes.Remove(sourceAxis);
				axes.Add(sourceAxis);

				axesChanged = true;
				curvesChanged = true;

				manager.LayoutManager.DoLayout();

				return;
			}

      if (startCurve != endCurve)
      {
        AxisValue destinationAxis = curveToAxis[endCurve];
        List<Curve> destinationAxisCurves = axisToCurves[destinationAxis];

        int startIndex = sourceAxisCurves.IndexOf(startCurve);
        int endIndex = destinationAxisCurves.IndexOf(endCurve);

        if (sourceAxis.Equals(destinationAxis))
        {
          destinationAxisCurves.Remove(startCurve);

          // Removal shifts later items left, e.g. moving A in front of C in [A,B,C,D] leaves
          // [B,C,D], endIndex 2 becomes 1, and the insert gives [B,A,C,D].
          if (startIndex < endIndex)
            endIndex--;

          // rebuild this axis
          if (moveInFront)
          {
            destinationAxisCurves.Insert(endIndex, startCurve);

            // The first curve changes when the move leaves or enters position 0, so the axis color
            // follows it.
            if (startIndex == 0 || endIndex == 0)
            {
              destinationAxis.ColorIndex = destinationAxisCurves[0].ColorIndex;
              destinationAxis.Control.Invalidate();
            }
          }
          else
          {
            // Placing after endCurve: moving A after C in [A,B,C,D] leaves [B,C,D] with endIndex
            // 1, and inserting at 2 gives [B,C,A,D].
            if (endIndex == destinationAxisCurves.Count - 1)
              destinationAxisCurves.Add(startCurve);
            else
              destinationAxisCurves.Insert(endIndex + 1, startCurve);

            if (startIndex == 0)
            {
              destinationAxis.ColorIndex = destinationAxisCurves[0].ColorIndex;
              destinationAxis.Control.Invalidate();
            }
          }

          curvesChanged = true;
          return;
        }

        // move curve to other axis
        curveToAxis[startCurve] = destinationAxis;
        sourceAxisCurves.Remove(startCurve);

        if (moveInFront)
        {
          destinationAxisCurves.Insert(endIndex, startCurve);
          if (endIndex == 0)
          {
            destinationAxis.ColorIndex = destinationAxisCurves[0].ColorIndex;
            destinationAxis.Control.Invalidate();
          }
        }
        else
          if (endIndex == destinationAxisCurves.Count - 1)
            destinationAxisCurves.Add(startCurve);
          else
            destinationAxisCurves.Insert(endIndex + 1, startCurve);

        // An emptied source axis is removed entirely; Remove(vAxis) sets both flags and notifies
        // the manager.
        if (sourceAxisCurves.Count == 0)
        {
          Remove(sourceAxis);
          return;
        }


        curvesChanged = true;

        // The source axis lost its first curve when startIndex was 0, so its color moves to the
        // new first curve.
        if (startIndex == 0)
        {
          sourceAxis.ColorIndex = sourceAxisCurves[0].ColorIndex;
          sourceAxis.Control.Invalidate();
        }
      }
    }

    /// <summary>
    /// order[i] lists the Curves indices that belong to axis i, e.g. X:[a,b] and Y:[c] give
    /// [[0,1],[2]].
    /// </summary>
    public AcSettings CreateSettings()
    {
      AcSettings settings = new AcSettings();
      settings.order = new List<int>[ValueAxes.Count];
      foreach (Curve curve in Curves)
        settings.curveSettingsList.Add(curve.CreateSettings());

      int i = 0;
      foreach (AxisValue vAxis in ValueAxes)	
      {
        settings.axisSettingsList.Add(vAxis.CreateSettings());
        settings.order[i++] = GetCurvesIndices(vAxis);
      }
      return settings;
    }
    /// <summary>
    /// Applies by position, entry i to Curves[i] and ValueAxes[i], so the snapshot must come from
    /// the same arrangement; curve settings are passed as clones.
    /// </summary>
    public void ApplySettings(AcSettings settings, SettingsActions actions)
    {
      for (int i = 0; i < settings.curveSettingsList.Count; i++)
        Curves[i].ApplySettings(settings.curveSettingsList[i].Clone(), actions);
      for (int i = 0; i < settings.axisSettingsList.Count; i++)
        ValueAxes[i].ApplySettings(settings.axisSettingsList[i], actions);
    }

		/// <summary>
		/// Appends the AcPair entries read under the AcManager child to the current lists rather
		/// than replacing them.
		/// </summary>
		public AcSettings LoadFromXml(XmlNode node)
		{
			axesChanged = true;
			curvesChanged = true;

			node = node["AcManager"];
			XmlNodeList nodes = node.SelectNodes("child::AcPair");
      foreach (XmlNode pairNode in nodes)
      {
        List<Curve> newCurves = new List<Curve>();

        XmlNodeList cNodes = pairNode.SelectNodes("child::Curve");
        foreach (XmlNode curveNode in cNodes)
          newCurves.Add(Curve.LoadFromXml(manager, curveNode));

        // AxisValue should be after Curve (overrides AxisValue.ColorIndex)
        AxisValue vAxis = AxisValue.LoadFromXml(pairNode, manager);
        // The axis takes its first curve's color, which is why the curves are read first.
        if (newCurves.Count > 0)
          vAxis.ColorIndex = newCurves[0].ColorIndex;

        axes.Add(vAxis);
        foreach (Curve c in newCurves)
          curveToAxis.Add(c, vAxis);

        curves.AddRange(newCurves);
        axisToCurves.Add(vAxis, newCurves);
      }

			// Channel references are requested in one batch per kind and matched back by position,
			// bounded by the shorter of the id list and the returned array.
			List<string> dataIds = new List<string>();
			List<string> advanceIds = new List<string>();
			foreach (Curve c in curves)
			{
				dataIds.Add(c.DataId);
				advanceIds.Add(c.AdvanceId);
			}

			// add all data channels
			IChannelInfo[] infos = manager.View.Provider.AddReferences(dataIds.ToArray());
			for (int i = 0; i < dataIds.Count && i < infos.Length; i++)
				curves[i].DataChannel = infos[i];
			// Advance channels are referenced only when input mode is not Time, matching
			// GetChannels.
			if (manager.General.inputMode != FFTInputMode.Time)
			{
				// add all advance channels
				infos = manager.View.Provider.AddReferences(advanceIds.ToArray());
				for (int i = 0; i < advanceIds.Count && i < infos.Length; i++)
					curves[i].AdvanceChannel = infos[i];
			}

      foreach (AxisValue vAxis in axes)
        manager.View.Controls.Add(vAxis.Control);
      
      return CreateSettings();
		}

    /// <summary>
    /// Writes one AcPair per axis in axes order, holding the axis settings and then one Curve
    /// element per curve in list order, which is the structure LoadFromXml reads.
    /// </summary>
    public void SaveToXml(XmlTextWriter xmlOut)
    {
      xmlOut.WriteStartElement("AcManager");
      foreach (AxisValue vAxis in axes)
      {
        xmlOut.WriteStartElement("AcPair");
        vAxis.SaveToXml(xmlOut);

        List<Curve> vAxisCurves = axisToCurves[vAxis];
        foreach (Curve c in vAxisCurves)
        {
          xmlOut.WriteStartElement("Curve");
          c.SaveToXml(xmlOut);
          xmlOut.WriteEndElement();
        }
        xmlOut.WriteEndElement();
      }
      xmlOut.WriteEndElement();
    }
  }
}
