using System;
using System.Xml;
using System.Drawing;
using System.Collections.Generic;
using qualelia.FFT.Managed;
using qualelia.Client.Data;
using qualelia.View.Utility;

namespace qualelia.View.FFT
{
    internal class Curve : ICalcClient, IDisposable
    {
        /// <summary>
        /// When createChannels is false, as from LoadFromXml, no channel references are taken and
        /// maxFreq/deltaFreq stay 0 until ApplySettings or an id setter resolves the channels. The
        /// calculator is built last so it sees any timebases the id setters copied into
        /// CalcSettings.
        /// </summary>
        public Curve(Manager manager, CurveSettings settings, bool createChannels)
        {
            this.manager = manager;
            this.settings = settings;
            this.newData = new LinkedList<CurveData>();
            this.paintData = new LinkedList<CurveData>();
            this.pauseData = new LinkedList<CurveData>();
            this.painter = Painter.Create(manager, this);
            if (createChannels)
            {
                this.DataId = settings.DataId;
                this.AdvanceId = settings.AdvanceId;
                UpdateFreq();
            }
            this.fctFill = 0f;
            this.calculator = new FFTCalculator(this, settings.CalcSettings);
        }

        /// <summary>
        /// Assigning empty ids goes through UpdateChannelInfo, which gives the current channels'
        /// provider references back before the calculator is released.
        /// </summary>
        public void Dispose()
        {
            this.DataId = "";
            this.AdvanceId = "";
            this.calculator.Dispose();            
        }
        /// <summary>
        /// Returns true if either frequency changed, so the caller can tell whether the axis needs
        /// rescaling. If the curve is inactive, both values keep their previous ones and the result
        /// is false.
        /// </summary>
        public bool UpdateFreq()
        {
            double oldMaxFreq = this.maxFreq;
            double oldDeltaFreq = this.deltaFreq;

            if (this.settings.CalcSettings.InputMode == FFTInputMode.Time)
            {
                if (this.IsActive())
                {
                    // Example: Timebase 100 gives 1E5. With ResData 1000, deltaFreq is 100, and
                    // maxFreq is 5E4, or 1E5/2.56 = 39062.5 when mechanical is set.
                    double nyquist = 1E7 / this.iData.Channel.Timebase;
                    this.deltaFreq = nyquist / this.settings.CalcSettings.ResData;
                    this.maxFreq = nyquist/(this.manager.General.mechanical ? (51.2 / 20.0) : 2.0);
                }
            }
            else
            {
                if (this.IsActive())
                {
                    // Example: ResLength 0.5 gives 2. With ResData 400, deltaFreq is 0.005, and
                    // maxFreq is 1, or 0.78125 when mechanical is set.
                    double oneRev = 1.0 / this.settings.CalcSettings.ResLength;
                    this.deltaFreq = oneRev / this.settings.CalcSettings.ResData;
                    this.maxFreq = oneRev / (this.manager.General.mechanical ? (51.2 / 20.0) : 2.0);
                }
            }

            return this.maxFreq != oldMaxFreq || this.deltaFreq != oldDeltaFreq;
        }


        public CurveSettings CreateSettings()
        {
            return this.settings.Clone();
        }

        /// <summary>
        /// newSettings is adopted as is, not cloned, so the caller should pass a copy such as one
        /// from CreateSettings. The actions flags are only ever set to true here, never cleared, so
        /// one actions object can collect the results of several curves.
        /// </summary>
        public void ApplySettings(CurveSettings newSettings, SettingsActions actions)
        {
            CurveSettings oldSettings = this.settings;
            this.settings = newSettings;
            // Input mode and start length always come from the manager's general settings and
            // override whatever newSettings carried.
            this.settings.CalcSettings.InputMode = this.manager.General.inputMode;
            this.settings.CalcSettings.StartLength = this.manager.General.startLength;
            // Reassigning the ids re-resolves the channels against the already replaced settings.
            // This has to happen before UpdateFreq, which reads the new channel's timebase, and
            // before the calculator gets the CalcSettings.
            this.DataId = this.settings.DataId;
            this.AdvanceId = this.settings.AdvanceId;
            this.UpdateFreq();
            // Example: averaging enabled with AverageCount 0 or 1 gives 2. Averaging disabled
            // always gives 1.
            this.settings.CalcSettings.AveragingCount = this.settings.EnableAveraging ? Math.Max(2, this.settings.AverageCount) : 1;
            // A changed advance id counts as an input change only outside Time mode, because Time
            // mode never reads the advance channel.
            bool inputChanged = (oldSettings.DataId != this.settings.DataId) ||
                                (oldSettings.CalcSettings.InputMode != this.settings.CalcSettings.InputMode) ||
                                (this.settings.CalcSettings.InputMode != FFTInputMode.Time &&
                                 oldSettings.AdvanceId != this.settings.AdvanceId);
            this.calculator.ApplySettings(this.settings.CalcSettings, inputChanged);
            if (oldSettings.CurveStyle != this.settings.CurveStyle)
            {
                // The painter is recreated for the new style, so its drawn state is empty and
                // calcPaintData asks for a rebuild.
                this.painter = Painter.Create(this.manager, this);
                actions.invalidateChart = true;
                actions.calcPaintData = true;
            }
            if (oldSettings.FillStyle != this.settings.FillStyle)
            {
                actions.calcPaintData = true;
                actions.invalidateChart = true;
            }
            if (oldSettings.ColorIndex != this.settings.ColorIndex)
            {
                // Only the first curve on its value axis passes its color on to that axis, so the
                // axis color follows that curve alone.
                AxisValue valAxis = this.manager.AcManager.GetValueAxis(this);
                if (this.manager.AcManager.IsFirst(this, valAxis))
                {
                    valAxis.ColorIndex = this.settings.ColorIndex;
                    actions.invalidateAxes = true;
                }
                actions.calcPaintData = true;
                actions.invalidateChart = true;
            }
        }


        public int ColorIndex
        {
            get { return this.settings.ColorIndex; }
            set { this.settings.ColorIndex = value; }
        }
        public CurveStyle CurveStyle
        {
            get { return this.settings.CurveStyle; }
        }
        public FillStyle FillStyle
        {
            get
            {
                // Line curves are never filled, whatever FillStyle is stored.
                return this.settings.CurveStyle == CurveStyle.Lines ? FillStyle.None : this.settings.FillStyle;
            }
        }
        public double MaxFreq
        {
            get { return this.maxFreq; }
        }
        public double DeltaFreq
        {
            get { return this.deltaFreq; }
        }
        /// <summary>
        /// The value last returned by the calculator's Add*Data. It is reset to 0 whenever a
        /// channel changes.
        /// </summary>
        public float FillFactor
        {
            get { return this.fctFill; }
        }
        public FFTComponent Component
        {
            get { return this.settings.CalcSettings.Component; }
        }
        

        public string DataId
        {
            get { return this.settings.DataId; }
            // Stores the id, resolves it to a channel and copies that channel's timebase into
            // CalcSettings for the calculator.
            set
            {
                this.settings.DataId = value;
                this.UpdateChannelInfo(ref iData, value);
                if (iData != null && iData.Channel != null)
                    this.settings.CalcSettings.TbData = iData.Channel.Timebase;
            }
        }
        public string AdvanceId
        {
            get { return this.settings.AdvanceId; }
            set
            {
                this.settings.AdvanceId = value;
                // In Time mode an empty id is resolved, so no advance channel is held, while the
                // id itself is still kept in settings for a later mode change.
                this.UpdateChannelInfo(ref iAdvance, this.settings.CalcSettings.InputMode == FFTInputMode.Time ? "" : value);
                if (iAdvance != null && iAdvance.Channel != null)
                    this.settings.CalcSettings.TbAdvance = iAdvance.Channel.Timebase;
            }
        }
        /// <summary>
        /// If the same id is already held, it returns early and fctFill is left alone. Otherwise
        /// the old reference is removed and the new one added. If the provider returns no info,
        /// info stays null and the curve becomes inactive.
        /// </summary>
        private void UpdateChannelInfo(ref IChannelInfo info, string id)
        {
            DelayProvider prov = this.manager.View.Provider;
            if (info != null)
            {
                if (info.Id == id)
                    return;
                prov.RemoveReferences(new string[] { info.Id });
                info = null;
            }
            IChannelInfo[] infos = prov.AddReferences(new string[] { id });
            if (infos.Length > 0)
                info = infos[0];
            this.fctFill = 0f;
        }
        /// <summary>
        /// Takes an already resolved channel info instead of an id. A null value releases the
        /// current channel and stores an empty id.
        /// </summary>
        public IChannelInfo DataChannel
        {
            set
            {
                this.settings.DataId = value == null ? "" : value.Id;
                this.SetChannelInfo(ref iData, value);
                if (iData != null && iData.Channel != null)
                    this.settings.CalcSettings.TbData = iData.Channel.Timebase;
            }
        }
        public IChannelInfo AdvanceChannel
        {
            set
            {
                this.settings.AdvanceId = value == null ? "" : value.Id;
                this.SetChannelInfo(ref iAdvance, value);
                if (iAdvance != null && iAdvance.Channel != null)
                    this.settings.CalcSettings.TbAdvance = iAdvance.Channel.Timebase;
            }
        }
        /// <summary>
        /// A non-null iNew is adopted as is, without calling AddReferences for it. The old
        /// reference is removed only when it is a different instance, so reassigning the same
        /// object keeps its reference.
        /// </summary>
        private void SetChannelInfo(ref IChannelInfo iOld, IChannelInfo iNew)
        {
            if (iNew == null)
            {
                this.UpdateChannelInfo(ref iOld, "");
            }
            else
            {
                if (iOld != null)
                    if (iOld != iNew)
                        this.manager.View.Provider.RemoveReferences(new string[] { iOld.Id });
                iOld = iNew;
            }
            this.fctFill = 0f;
        }

        /// <summary>
        /// Time mode needs only a valid data channel. Speed and Length modes also need a valid
        /// advance channel.
        /// </summary>
        public bool IsActive()
        {
            bool active = iData != null && iData.Valid;
                    if (this.settings.CalcSettings.InputMode != FFTInputMode.Time)
                        active = active && iAdvance != null && iAdvance.Valid;
                    return active;
        }
        /// <summary>
        /// range is passed by ref to Read, so the advance read uses any adjustment the data read
        /// made to it.
        /// </summary>
        public void AdvanceTime(TimeRange range)
        {   // read data
            SignalSlice sigData = null;
            SignalSlice advData = null;
            IChannelDataIterator iter;
            if (iData != null && iData.Valid)
            {
                iter = iData.Data.Read(ref range);
                if (iter != null)
                {
                    // The capacity is estimated from the span divided by the timebase: a span of
                    // 1000 with timebase 10 reserves 100 samples.
                    sigData = new SignalSlice(iter.CurrentX, (int)((range.End - range.Begin) / iData.Data.Timebase));
                    while (!iter.IsEob())
                    {
                        sigData.Add(iter.CurrentValue);
                        iter.Next();
                    }
                }
            }
            if (this.settings.CalcSettings.InputMode != FFTInputMode.Time &&
                iAdvance != null && iAdvance.Valid)
            {
                iter = iAdvance.Data.Read(ref range);
                if (iter != null)
                {
                    advData = new SignalSlice(iter.CurrentX, (int)((range.End - range.Begin) / iAdvance.Data.Timebase));
                    while (!iter.IsEob())
                    {
                        advData.Add(iter.CurrentValue);
                        iter.Next();
                    }
                }
            }
            // In Time mode only the signal is fed. The other modes feed nothing unless both slices
            // were read, so fctFill keeps its old value for that call.
            if (settings.CalcSettings.InputMode == FFTInputMode.Time)
            {
                if (sigData != null)
                    this.fctFill = this.calculator.AddTimeData(sigData);
            }
            else
            {
                if (sigData != null && advData != null)
                {
                    if (this.settings.CalcSettings.InputMode == FFTInputMode.Speed)
                        this.fctFill = this.calculator.AddSpeedData(sigData, advData);
                    else if (this.settings.CalcSettings.InputMode == FFTInputMode.Length)
                        this.fctFill = this.calculator.AddLengthData(sigData, advData);
                }
            }
        }

        /// <summary>
        /// The view is offered to the calculator as its ISynchronizeInvoke target.
        /// </summary>
        public System.ComponentModel.ISynchronizeInvoke Invoker { get { return this.manager.View; } }
        public EventHandler ResultAvailable { get { return this.OnNewResult; } }
        /// <summary>
        /// Keeps the list bounded: the oldest entries are dropped until fewer than PlaneCount
        /// remain, then the new one is appended. With PlaneCount 3 and three entries, the list
        /// stays at 3. With PlaneCount 0 or less, the list ends up holding only the new entry.
        /// </summary>
        private void AddTo(CurveData cData, LinkedList<CurveData> list)
        {
            while (list.Count >= this.manager.LayoutManager.PlaneCount)
                list.RemoveFirst();
            list.AddLast(cData);
        }
        /// <summary>
        /// Overwrites the newest entry, or simply appends when the list is empty.
        /// </summary>
        private void ReplaceIn(CurveData cData, LinkedList<CurveData> list)
        {
            if (list.Count > 0)
                list.RemoveLast();
            list.AddLast(cData);
        }
        /// <summary>
        /// A null result is ignored. Each CurveData keeps the deltaFreq and zones that are current
        /// at this moment, so later setting changes do not reinterpret results that are already
        /// stored.
        /// </summary>
        private void OnNewResult(object sender, EventArgs e)
        {
            FFTResult result = this.calculator.PullResult();
            if (result != null)
            {
                ZoneManager zm = this.manager.ZoneManager;
                AddTo(
                    new CurveData(result, this.deltaFreq, zm.CurrentZones_X, zm.CurrentZones_Y),
                    this.newData);
            }
        }
        public bool HasNewData() { return this.newData.Count > 0; }
        /// <summary>
        /// When calc is false, paintData is still updated but the painter is not. A later
        /// CalcPaintData then rebuilds the painter from paintData.
        /// </summary>
        public void AddNewData(bool calc)
        { 
            if (HasNewData())
            {
                if (this.manager.Paused)
                {
                    foreach (CurveData cData in this.newData)
                        AddTo(cData, this.pauseData);
                }
                else
                {
                    foreach(CurveData cData in this.newData)
                    {
                        AddTo(cData, this.paintData);
                        if (calc)
                            this.painter.Add(cData);
                    }
                }
                this.newData.Clear();
            }
        }
        /// <summary>
        /// Keeps only the latest result. Any older pending results are discarded by the Clear.
        /// </summary>
        public void AddNewestData(bool calc)
        {
            if (HasNewData())
            {
                if (this.manager.Paused)
                    AddTo(this.newData.Last.Value, this.pauseData);
                else
                {
                    AddTo(this.newData.Last.Value, this.paintData);
                    if (calc)
                        this.painter.Add(this.newData.Last.Value);
                }
                this.newData.Clear(); 
            }
        }
        /// <summary>
        /// Overwrites the most recently stored curve instead of adding a plane, so the newest
        /// spectrum is redrawn in place.
        /// </summary>
        public void ReplaceNewestData(bool calc)
        {
            if (HasNewData())
            {
                if (this.manager.Paused)
                    ReplaceIn(this.newData.Last.Value, this.pauseData);
                else
                {
                    ReplaceIn(this.newData.Last.Value, this.paintData);
                    if (calc)
                        this.painter.Replace(this.newData.Last.Value);
                }
                this.newData.Clear();
            }
        }
        /// <summary>
        /// With keepLast, the newest paused result goes back to newData, so it passes through the
        /// normal AddNew* path. The rest go to paintData without the painter being fed, so
        /// CalcPaintData is needed to draw them.
        /// </summary>
        public void UnPause(bool keepLast)
        {
            if (this.pauseData.Count > 0)
            {
                if (keepLast)
                {	// move latest data from pauseData to newData
                    AddTo(this.pauseData.Last.Value, this.newData);
                    this.pauseData.RemoveLast();
                }
                foreach (CurveData cData in this.pauseData)
                    AddTo(cData, this.paintData);
                this.pauseData.Clear();
            }
        }
        /// <summary>
        /// With no data, vMin stays +Infinity and vMax stays -Infinity. All pending results are
        /// included, then the newest painted ones until planeCount curves are collected. Example:
        /// an axis from 100 to 250 with DeltaFreq 10 scans bins 10 to 25, clamped to the array
        /// bounds.
        /// </summary>
        public void GetVisibleExtremes(out double vMin, out double vMax)
        {
            vMax = Double.NegativeInfinity;
            vMin = Double.PositiveInfinity;

            int planeCount = this.manager.LayoutManager.PlaneCount ;
            // show minimal number of curves spread over the complete time 
            List<CurveData> datas = new List<CurveData>(Math.Max(planeCount, this.newData.Count));
            // add all data from this.newData
            datas.AddRange(newData);
            // continue with this.paintData
            for(LinkedListNode<CurveData> node = this.paintData.Last; 
                node != null && datas.Count < planeCount;  node = node.Previous)
                datas.Add(node.Value);

           
            // calculate extremes for each cData
            ScaleDouble sd = this.manager.AbManager.BaseAxis.CurrentScale;
            foreach(CurveData cData in datas)
            {
                double[] data = cData.Result.Data;
                int minIndex = Math.Max(0, Math.Min(data.Length - 1,(int)Math.Floor(sd.Min / cData.DeltaFreq)));
                int maxIndex = Math.Max(0, Math.Min(data.Length - 1,(int)Math.Ceiling(sd.Max / cData.DeltaFreq)));
                for (int cc = minIndex; cc <= maxIndex; ++cc)
                {
                    vMin = Math.Min(vMin, data[cc]);
                    vMax = Math.Max(vMax, data[cc]);
                }
            }
        }
        /// <summary>
        /// Interpolates linearly on the newest painted curve. Example: DeltaFreq 10 and freq 25
        /// give index 2 and rightPart 0.5, so the result is halfway between bins 2 and 3. The last
        /// bin is returned unchanged, and an out-of-range index or empty paintData gives NaN.
        /// </summary>
        public double VisibleValueAt(double freq)
        {
            if (this.paintData.Count > 0)
            {
                CurveData last = this.paintData.Last.Value;
                double[] data = last.Result.Data;
                int index = (int)(freq / last.DeltaFreq);
                if (index >= 0 && index < data.Length)
                {
                    if (index == data.Length - 1)
                        return data[data.Length - 1];
                    else
                    {
                        double rightPart = (freq - index * last.DeltaFreq) / last.DeltaFreq;
                        return data[index] + rightPart * (data[index + 1] - data[index]);
                    }
                }
            }
            return Double.NaN;
        }
        /// <summary>
        /// paintData must not be empty, because Last is null then and dereferencing it throws.
        /// binValues refers to the result's own array rather than a copy.
        /// </summary>
        public void FillObserverData(ObserverData oData)
        {
            oData.spectrumId = this.DataId;
            oData.color = this.manager.Res.colorPool[this.settings.ColorIndex];
            CurveData cData = this.paintData.Last.Value;
            oData.delta = cData.DeltaFreq;
            oData.binValues = cData.Result.Data;
            int count = cData.ZonesY.Length;
            oData.zonesMin = new List<double>(count);
            oData.zonesMax = new List<double>(count);
            oData.zonesColor = new List<Color> (count);
            foreach(ZoneData zone in cData.ZonesY)
            {
                oData.zonesMin.Add(zone.min);
                oData.zonesMax.Add(zone.max);
                oData.zonesColor.Add(zone.color);
            }
        }
        /// <summary>
        /// Discards everything, including pending results. CalcPaintData, by contrast, keeps
        /// newData.
        /// </summary>
        public void ClearPaintData()
        {
            this.painter.Clear();
            this.newData.Clear();
            this.paintData.Clear();
            this.pauseData.Clear();
        }
        /// <summary>
        /// Rebuilds the painter from paintData. An inactive curve also drops its painted and paused
        /// results, so stale spectra are not redrawn.
        /// </summary>
        public void CalcPaintData()
        {
            this.painter.Clear();
            if (!this.IsActive())
            {
                this.paintData.Clear();
                this.pauseData.Clear();
            }
            foreach(CurveData cData in this.paintData)
                this.painter.Add(cData);
        }

        public void Paint(Graphics gfx, int zIndex) { this.painter.Paint(gfx, zIndex); }
        public void Paint(IntPtr hdc, int zIndex) { this.painter.Paint(hdc, zIndex); }




        /// <summary>
        /// Channels are not resolved here, so they are picked up once settings are applied.
        /// </summary>
        public static Curve LoadFromXml(Manager manager, XmlNode node)
        {
            return new Curve(manager, CurveSettings.LoadFromXml(node), false);
        }
        public void SaveToXml(XmlTextWriter xmlOut)
        {
            this.settings.SaveToXml(xmlOut);
        }




        private Manager manager;
        private CurveSettings settings;
        private qualelia.Client.Data.IChannelInfo iData;
        private qualelia.Client.Data.IChannelInfo iAdvance;
        private float fctFill;
        private Painter painter;
        private FFTCalculator calculator;
        /// <summary>
        /// Results that have been pulled but not yet distributed. Every distributing method clears
        /// it.
        /// </summary>
        private LinkedList<CurveData> newData;
        /// <summary>
        /// The results currently drawn, at most PlaneCount of them while PlaneCount is positive.
        /// </summary>
        private LinkedList<CurveData> paintData;
        /// <summary>
        /// Results held back while the manager is paused, bounded in the same way as paintData.
        /// </summary>
        private LinkedList<CurveData> pauseData;
        private double maxFreq;
        private double deltaFreq;
    }
}
