/*
 * Keeps the scope's value axes and the curves drawn on them in step. Each axis owns an ordered
 * curve list, which is mirrored by a curve-to-axis map and by a flat curve list in axis order.
 * Adding, removing and swapping curves update these structures, set axis colors to match each
 * axis's first curve, and keep a trigger curve assigned. The same operations add or remove axis
 * controls on the ScopeManager before asking for a layout. Two dirty flags let the flat list and
 * the per-side axis lists be rebuilt lazily on their next read. Auto-scaling reports whether any
 * axis changed its measured width, and the XML methods save and restore the same axis-then-curves
 * grouping.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using System.Drawing;
using System.Windows.Forms;


using qualelia.Client.Data;
using qualelia.Client.View;

namespace qualelia.View.selleTro
{
    class AvCManager
    {
        ScopeManager manager;

        /// <summary>
        /// Set when an axis's curve list changes in a way the flat list can't follow by appending;
        /// the Curves getter then rebuilds it.
        /// </summary>
        bool curvesChanged;
        /// <summary>
        /// Flat list of all curves; after a rebuild it runs axis by axis in axes order, each axis
        /// contributing its curves in list order.
        /// </summary>
        List<Curve> curves;

        /// <summary>
        /// Set when axes are added, removed, reordered or re-placed; TopLeftAxes and
        /// BottomRightAxes re-split on their next read.
        /// </summary>
        bool axesChanged;
        List<AxisValue> axes;
        List<Axis> topLeftAxes;
        List<Axis> bottomRightAxes;
        /// <summary>
        /// curveToAxis and axisToCurves are kept in agreement: each curve sits in exactly one axis
        /// list and maps back to that axis. Indexing either with an unknown key throws
        /// KeyNotFoundException.
        /// </summary>
        Dictionary<Curve, AxisValue> curveToAxis;
        Dictionary<AxisValue, List<Curve>> axisToCurves;

        public AvCManager(ScopeManager manager)
        {
            this.manager = manager;

            curves = new List<Curve>();
            axes = new List<AxisValue>();
            topLeftAxes = new List<Axis>();
            bottomRightAxes = new List<Axis>();
            curveToAxis = new Dictionary<Curve, AxisValue>();
            axisToCurves = new Dictionary<AxisValue, List<Curve>>();
        }

        /// <summary>
        /// Returns the smallest color index no curve uses, e.g. used colors 0, 1 and 3 give 2,
        /// while 0, 1 and 2 give 3. With no curves, or once there are as many curves as supported
        /// colors, it returns 0, so colors start repeating.
        /// </summary>
        int NewColorIndex()
        {
            //check if curves has a unique color
            if(curves.Count == 0 || curves.Count >= ResourcesSettings.NrSupportedColors)
                return 0;
            List<int> usedColors = new List<int>();
            foreach(Curve c in curves)
            {
                if(usedColors.IndexOf(c.ColorIndex) == -1)
                    usedColors.Add(c.ColorIndex);
            }
            // After sorting the distinct values, the first position whose value differs from its
            // index marks the lowest gap.
            usedColors.Sort();
            for(int i = 0; i < usedColors.Count; i++)
            {
                if(i != usedColors[i])
                    return i;
            }
            return usedColors.Count;
        }

        /// <summary>
        /// Numbers curves 0, 1, 2 and so on in Curves order up to the supported color count, and
        /// gives color 0 to any curves beyond that. Each axis then takes its first curve's color,
        /// so every axis must hold at least one curve.
        /// </summary>
        public void SetAutoColors()
        {
            int i = 0;
            foreach(Curve c in Curves)
            {
                if(i >= ResourcesSettings.NrSupportedColors)
                    break;
                c.ColorIndex = i;
                i++;
            }
            for(; i < Curves.Count; i++)
            {
                Curve c = Curves[i];
                c.ColorIndex = 0;
            }
            foreach(AxisValue aval in axes)
                aval.ColorIndex = axisToCurves[aval][0].ColorIndex;
        }

        /// <summary>
        /// Does an DynAuto scaling of all axes
        /// Some axes will double as TriggerAxis, must be scaled appropriately
        /// </summary>
        /// <param name="layoutRequired"></param>
        /// <param name="timeRef"></param>
        /// <returns></returns>
        public bool DynAutoScale(bool layoutRequired, long timeRef)
        {
            // Axes scale against local time, so the server time reference is converted first.
            long localTimeRef = manager.Host.TimeSynchronizer.ServerToLocal(timeRef);

            foreach(AxisValue axVal in axes)
            {
                // Manual and zoomed axes are left alone. The pending-layout test comes last, so
                // axes still rescale after a layout is already needed. In that case their width
                // measure, repaint and trigger-overlay refresh are skipped, and the true return
                // tells the caller a layout is due.
                if(axVal.Mode != AxisValueMode.Manual &&
                    !axVal.IsZoomed && axVal.DynAutoScale(axVal.Mode, localTimeRef) &&
                    (!layoutRequired))
                {
                    Graphics g = axVal.Control.CreateGraphics();
                    // A layout is needed when the width the axis now lays out to differs from the
                    // width its control currently has.
                    layoutRequired = (axVal.Control.LocalWidth != axVal.Layout.DoLayout(g, axVal.Scale));
                    axVal.Control.Invalidate();
                    g.Dispose();
                    // The trigger axis's overlays are refreshed so they follow its new scale.
                    if(axVal == manager.Trigger.TriggerAxis)
                        manager.OverlayManager.UpdateTriggerOverlays(false, true);
                }
            }
            return layoutRequired;
        }

        /// <summary>
        /// Does an MemAutoScale scaling of all axes
        /// Some axes will double as TriggerAxis, must be scaled appropriately
        /// </summary>
        /// <param name="hasAutoScaled"></param>
        /// <returns></returns>
        public bool MemAutoScale(out bool hasAutoScaled)
        {
            hasAutoScaled = false;
            bool layoutRequired = false;
            // Unlike DynAutoScale, the axis mode isn't checked, so every non-zoomed axis is
            // offered a rescale. hasAutoScaled reports whether any axis rescaled, independent of
            // layout.
            foreach(AxisValue axVal in axes)
            {
                if(!axVal.IsZoomed && axVal.MemAutoScale())
                {
                    hasAutoScaled = true;
                    Graphics g = axVal.Control.CreateGraphics();
                    // The || short-circuits, so once one axis needs layout, later rescaled axes
                    // are repainted without being measured.
                    layoutRequired = layoutRequired || (axVal.Control.LocalWidth != axVal.Layout.DoLayout(g, axVal.Scale));
                    axVal.Control.Invalidate();
                    g.Dispose();
                    if(axVal == manager.Trigger.TriggerAxis)
                        manager.OverlayManager.UpdateTriggerOverlays(false, true);
                }
            }
            return layoutRequired;
        }

        /// <summary>
        /// Only marks the side lists stale; they are re-split on the next TopLeftAxes or
        /// BottomRightAxes read.
        /// </summary>
        public void UpdateAxisPlacement()
        {
            axesChanged = true;
        }

        #region Accesors

        public IViewHost Host
        {
            get { return manager.Host; }
        }

        public Resources Res
        {
            get { return manager.Res; }
        }

        public ScopeLayoutSettings LaySettings
        {
            get { return manager.LaySettings; }
        }

        public ScopeManager ScopeManager
        {
            get { return manager; }
        }

        public List<Curve> Curves
        {
            get
            {
                if(curvesChanged)
                {
                    curves.Clear();
                    foreach(AxisValue ax in axes)
                    {
                        curves.AddRange(axisToCurves[ax]);
                    }
                    curvesChanged = false;
                }
                return curves;
            }
        }

        void UpdateTopBottomAxes()
        {
            topLeftAxes.Clear();
            bottomRightAxes.Clear();

            // Walking backwards puts the most recently added axis first in each side list; any
            // position other than TopLeft counts as bottom-right.
            for(int i = axes.Count - 1; i >= 0; i--)
            {
                if(axes[i].Layout.Pos == Position.TopLeft)
                    topLeftAxes.Add(axes[i]);
                else
                    bottomRightAxes.Add(axes[i]);
            }
        }

        public List<Axis> TopLeftAxes
        {
            get
            {
                if(axesChanged)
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
                if(axesChanged)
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

        public AxisValue FirstValueAxis
        {
            get
            {
                if(axes.Count == 0)
                    return null;
                return axes[0];
            }
        }

        /// <summary>
        /// Reads the side lists through their properties, so a pending re-split is applied first.
        /// </summary>
        public bool IsAlone(AxisValue vAxis)
        {
            if(vAxis.Layout.Pos == Position.TopLeft)
                return TopLeftAxes.Count == 1;
            else
                return BottomRightAxes.Count == 1;
        }

        /// <summary>
        /// True only when the curve heads the axis's list; an unknown axis or a null list gives
        /// false rather than throwing.
        /// </summary>
        public bool IsFirst(Curve c, AxisValue vAxis)
        {
            return axisToCurves.ContainsKey(vAxis) &&
                axisToCurves[vAxis] != null &&
                axisToCurves[vAxis].IndexOf(c) == 0;
        }

        /// <summary>
        /// Throws KeyNotFoundException for a curve not managed here.
        /// </summary>
        public AxisValue GetValueAxis(Curve curve)
        {
            return curveToAxis[curve];
        }

        public List<Curve> GetCurves(AxisValue vAxis)
        {
            return axisToCurves[vAxis];
        }

        #endregion

        ///<summary>Adds a new curve and axis if needed</summary>
        public void AddCurve(String signalId)
        {
            // The color is chosen before the curve is added, so the new curve's own color isn't
            // counted as used. The new axis gets the same index, matching its only curve.
            int index = NewColorIndex();
            Curve c = new Curve(this, CurveSettings.LoadFromRegistry(signalId, index, manager.ChannelParser), true);
            // Appending directly keeps the flat list in axis order because the new axis also goes
            // last, so curvesChanged isn't needed.
            curves.Add(c);
            AxisValue aVal = new AxisValue(this, index);
            axes.Add(aVal);
            curveToAxis.Add(c, aVal);
            axisToCurves.Add(aVal, new List<Curve>(new Curve[] { c }));
            axesChanged = true;

            // The first curve present becomes the trigger curve.
            if(curves.Count == 1)
                manager.Trigger.TriggerCurve = c;

            // Layout is suspended while the axis control is added. With auto-sizing splitters the
            // whole view is laid out, otherwise only the scope manager.
            manager.SuspendLayout();

            manager.OnCurveAdded();
            manager.View.SignalGrid.UpdateGridSource();

            manager.Controls.Add(aVal.Control);
            if(manager.View.SplitterAutoSizes)
                manager.View.DoLayout();
            else
                manager.DoLayout();

            manager.ResumeLayout();
        }

        ///<summary>Adds a new curve and axis if needed</summary>
        public void AddCurve(String signalId, AxisValue vAxis)
        {
            // vAxis must already be registered, or the axisToCurves lookup throws. The axis color
            // is unchanged because the curve joins the end of its list.
            int index = NewColorIndex();
            Curve c = new Curve(this, CurveSettings.LoadFromRegistry(signalId, index, manager.ChannelParser), true);
            curves.Add(c);
            curveToAxis.Add(c, vAxis);
            axisToCurves[vAxis].Add(c);
            // The curve went to the end of the flat list, but its axis may not be last, so the
            // list is marked for rebuild.
            curvesChanged = true;

            manager.OnCurveAdded();
            manager.View.SignalGrid.UpdateGridSource();
            if(manager.View.SplitterAutoSizes)
                manager.View.DoLayout();
        }

        ///<summary>removes the curve and axis if needed</summary>
        public void Remove(Curve curve)
        {
            if(curve == null) return;
            // The local curves shadows the field and holds this axis's own list; this.curves is
            // the flat list.
            AxisValue vAxis = curveToAxis[curve];
            List<Curve> curves = axisToCurves[vAxis];
            int index = curves.IndexOf(curve);

            this.curves.Remove(curve);
            curve.ChannelInfo = null;
            curves.Remove(curve);

            // When the axis empties, the curve's mapping is dropped here because Remove(AxisValue)
            // only unmaps curves still in the axis list. That call then handles the trigger, the
            // control and layout.
            if(curves.Count == 0)
            {
                curveToAxis.Remove(curve);
                Remove(vAxis);
                return;
            }
            // Removing the leading curve hands the axis color to the new first curve.
            if(index == 0)
                vAxis.ColorIndex = curves[0].ColorIndex;

            curvesChanged = true;

            // Curves rebuilds here, so the replacement trigger is the first remaining curve in
            // axis order.
            if(curve == manager.Trigger.TriggerCurve)
                manager.Trigger.TriggerCurve = Curves.Count > 0 ? Curves[0] : null;

            curveToAxis.Remove(curve);
            manager.View.SignalGrid.UpdateGridSource();
            if(manager.View.SplitterAutoSizes)
                manager.View.DoLayout();

        }

        ///<summary>removes the axis and all corresponding curves</summary>
        public void Remove(AxisValue vAxis)
        {
            if(vAxis == null) return;
            List<Curve> curves = axisToCurves[vAxis];
            foreach(Curve c in curves)
            {
                c.ChannelInfo = null;
                this.curves.Remove(c);
            }

            axes.Remove(vAxis);
            axisToCurves.Remove(vAxis);

            // The flags are set before Curves is read below, so the trigger check sees a list
            // without this axis's curves.
            axesChanged = true;
            curvesChanged = true;

            if(!Curves.Contains(manager.Trigger.TriggerCurve))
                manager.Trigger.TriggerCurve = Curves.Count > 0 ? Curves[0] : null;

            // The axis list still holds the removed curves, so their map entries can be dropped
            // after the trigger update.
            foreach(Curve c in curves)
                curveToAxis.Remove(c);

            manager.SuspendLayout();
            // The control is taken off the manager before the axis is disposed.
            manager.Controls.Remove(vAxis.Control);

            vAxis.Dispose();
            manager.OnValueAxisRemoved();
            manager.View.SignalGrid.UpdateGridSource();

            if(manager.View.SplitterAutoSizes)
                manager.View.DoLayout();
            else
                manager.DoLayout();

            manager.ResumeLayout();
        }

        public void Clear()
        {
            foreach(Curve c in curves)
            {
                c.ChannelInfo = null;
            }
            manager.Trigger.TriggerCurve = null;

            manager.SuspendLayout();

            foreach(AxisValue vAxis in axes)
            {
                vAxis.Dispose();
            }

            axes.Clear();
            curves.Clear();
            topLeftAxes.Clear();
            bottomRightAxes.Clear();
            curveToAxis.Clear();
            axisToCurves.Clear();

            // Every collection is now empty, so nothing is stale and both flags can be reset.
            curvesChanged = false;
            axesChanged = false;

            manager.OnValueAxisRemoved();
            manager.View.SignalGrid.UpdateGridSource();
            if(manager.View.SplitterAutoSizes)
                manager.View.DoLayout();
            else
                manager.DoLayout();

            manager.ResumeLayout();
        }

        ///<summary>Changes the relationship between curves and axes</summary>
        ///<remarks>
        /// New axis could be generated if needed
        /// Empty axis are removed
        /// Colors are adjusted according to left-most curve
        /// </remarks>
        public void Swap(Curve startCurve, Curve endCurve, bool moveInFront)
        {
            if(startCurve == null) return;

            AxisValue aVal = curveToAxis[startCurve];
            List<Curve> curves = axisToCurves[aVal];

            // A null endCurve moves startCurve onto an axis of its own.
            if(endCurve == null) //move to own axis
            {
                if(curves.Count > 1) //otherwise no need
                {
                    // If the moved curve led the old axis, that axis takes the color of the curve
                    // about to become first.
                    if(curves.IndexOf(startCurve) == 0) //leftmost
                        aVal.ColorIndex = curves[1].ColorIndex;
                    curves.Remove(startCurve);
                    AxisValue newAVal = new AxisValue(this, startCurve.ColorIndex);
                    axes.Add(newAVal); //Add instead of Insert, so this axis is always as far to the right as posible
                    curveToAxis[startCurve] = newAVal;
                    axisToCurves.Add(newAVal, new List<Curve>(new Curve[] { startCurve }));
                    axesChanged = true;
                    curvesChanged = true;
                    manager.SuspendLayout();
                    manager.Controls.Add(newAVal.Control);
                    aVal.Control.Invalidate();
                    manager.DoLayout();
                    manager.ResumeLayout();
                }
                else //only change axis order
                {
                    // A curve already alone keeps its axis; the axis is just moved to the end of
                    // the list.
                    axes.Remove(aVal);
                    axes.Add(aVal);
                    axesChanged = true;
                    curvesChanged = true;
                    manager.DoLayout();
                }
                return;
            }
            else if(startCurve == endCurve)
                return;

            AxisValue newVAxis = curveToAxis[endCurve];
            List<Curve> newCurves = axisToCurves[newVAxis];

            int startIndex = curves.IndexOf(startCurve);
            int endIndex = newCurves.IndexOf(endCurve);

            // On the same axis, only the order inside one list changes.
            if(aVal.Equals(newVAxis)) //same axis, no axes remove/add needed
            {
                newCurves.Remove(startCurve);
                // Removing startCurve first shifts later items left, so endIndex is corrected. For
                // example, moving A in front of D in [A,B,C,D] leaves [B,C,D] after removal;
                // endIndex 3 becomes 2, and the insert gives [B,C,A,D].
                if(startIndex < endIndex)
                    endIndex--;
                if(moveInFront)
                {
                    newCurves.Insert(endIndex, startCurve);
                    // The axis color follows whichever curve now leads, whether startCurve left
                    // the front or was inserted there.
                    if(startIndex == 0 || endIndex == 0)
                    {
                        newVAxis.ColorIndex = newCurves[0].ColorIndex;
                        newVAxis.Control.Invalidate();
                    }
                }
                else
                {
                    // Inserting after endCurve becomes an append when endCurve is last.
                    if(endIndex == newCurves.Count - 1)
                        newCurves.Add(startCurve);
                    else
                        newCurves.Insert(endIndex + 1, startCurve);
                    if(startIndex == 0)
                    {
                        newVAxis.ColorIndex = newCurves[0].ColorIndex;
                        newVAxis.Control.Invalidate();
                    }
                }
                curvesChanged = true;
                return;
            }

            // Across axes, the curve is remapped first and then moved between the two lists.
            curveToAxis[startCurve] = newVAxis;
            curves.Remove(startCurve);
            if(moveInFront)
            {
                newCurves.Insert(endIndex, startCurve);
                // Inserted at the front, the moved curve sets the target axis color; inserting
                // after endCurve can't change the front.
                if(endIndex == 0)
                {
                    newVAxis.ColorIndex = newCurves[0].ColorIndex;
                    newVAxis.Control.Invalidate();
                }
            }
            else if(endIndex == newCurves.Count - 1)
                newCurves.Add(startCurve);
            else
                newCurves.Insert(endIndex + 1, startCurve);

            //handle possible removal of old axis / curves
            if(curves.Count == 0) //remove
            {
                // Remove(aVal) also sets both dirty flags and reassigns the trigger curve if it is
                // gone.
                Remove(aVal);
                if(manager.View.SplitterAutoSizes) // don't update double
                    manager.DoLayout();
            }
            else
            {
                curvesChanged = true;
                // The old axis lost its leader, so it adopts the color of its new first curve.
                if(startIndex == 0)
                {
                    aVal.ColorIndex = curves[0].ColorIndex;
                    aVal.Control.Invalidate();
                }
                if(startCurve == manager.Trigger.TriggerCurve)
                    manager.DoLayout();
            }
        }

        public void LoadFromXml(XmlNode node)
        {
            // Clear disposes the current axes and empties every map, so loading replaces rather
            // than merges.
            Clear();
            node = node["AvCManager"];

            // Each AvCPair holds one axis followed by its Curve children. The flat list is built
            // in the same axis order the Curves getter produces.
            XmlNodeList avcNodeList = node.SelectNodes("child::AvCPair");
            foreach(XmlNode avcNode in avcNodeList)
            {
                AxisValue aVal = AxisValue.LoadFromXml(avcNode, this);
                List<Curve> cs = new List<Curve>();

                XmlNodeList cNodeList = avcNode.SelectNodes("child::Curve");
                foreach(XmlNode cNode in cNodeList)
                    cs.Add(Curve.LoadFromXml(this, cNode));

                axes.Add(aVal);
                foreach(Curve c in cs)
                    curveToAxis.Add(c, aVal);
                curves.AddRange(cs);
                axisToCurves.Add(aVal, cs);
            }
            List<string> signalIds = new List<string>();
            foreach(Curve c in curves)
                signalIds.Add(c.Id);
            // Channel info is requested in one call for all ids and assigned by position. If fewer
            // results come back, the trailing curves are left unassigned.
            IChannelInfo[] foundChannelsInfo = Host.DataProvider.AddReferences(signalIds.ToArray());
            for(int i = 0; i < signalIds.Count && i < foundChannelsInfo.Length; i++)
            {
                curves[i].ChannelInfo = foundChannelsInfo[i];
            }

            curvesChanged = true;
            axesChanged = true;
            // Axis controls are added only after all maps are filled, and no layout is run here.
            foreach(AxisValue aVal in axes)
                manager.Controls.Add(aVal.Control);
        }

        /// <summary>
        /// Writes the structure LoadFromXml reads: one AvCPair per axis in axes order, holding the
        /// axis's own data and then its curves in list order, so grouping and order survive a round
        /// trip.
        /// </summary>
        public void SaveToXml(XmlTextWriter xmlOut)
        {
            xmlOut.WriteStartElement("AvCManager");

            foreach(AxisValue aVal in axes)
            {
                xmlOut.WriteStartElement("AvCPair");

                aVal.SaveToXml(xmlOut);

                List<Curve> cs = axisToCurves[aVal];
                foreach(Curve c in cs)
                    c.SaveToXml(xmlOut);

                xmlOut.WriteEndElement();
            }
            xmlOut.WriteEndElement();
        }
    }
}
