/*
 * Builds and updates one smoothed ZedGraph line for a flatness view, in one of two modes. In
 * polynomial mode the line is a polynomial whose five coefficients are fed by data channels,
 * either separate channels or the sub-channels of one vector channel. In discrete mode it has one
 * point per rotor's profile value. ApplySettings must run first: it binds channels through the
 * view's provider, styles the line, computes the points and inserts the curve into the graph pane.
 * AdvanceTime then samples new values and either rebuilds the points or only recomputes their Y
 * values. Dispose releases the coefficient or vector channel references.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ZedGraph;
using qualelia.View.Utility;
using qualelia.Client.Data;

namespace qualelia.Client.View.Plr.ViewObjects.Flatness
{
    class Profile : IHighlightable
    {
        /// <summary>
        /// One polynomial coefficient, with its current value and the channel that feeds it. When
        /// usingVector is true, the channel is a sub-channel of a vector whose reference the outer
        /// Profile holds, so this object never releases it by itself.
        /// </summary>
        internal class Coef
        {
            private double value;
            private FlatnessView view;
            private bool usingVector;
            private IChannelInfo channel;

            public Coef(FlatnessView view)
            {
                value = 0;
                this.view = view;
            }

            public bool HasChannel
            {
                get { return channel != null; }
            }

            /// <summary>
            /// A coefficient with no channel counts as valid; only a bound channel can make it
            /// invalid.
            /// </summary>
            public bool Valid
            {
                get { return channel == null || channel.Valid; }
            }

            private void RemoveChannel()
            {
                if (channel != null)
                {
                    // Sub-channels were never referenced one by one (only the vector id was
                    // added), so only stand-alone channels are released here.
                    if (!usingVector)
                        view.provider.RemoveReferences(new[] { channel.Id });
                    channel = null;
                }
            }

            private void InternalSetChannel(IChannelInfo channel, bool subVector)
            {
                this.channel = channel;
                this.usingVector = subVector;
                // An unbound coefficient is reset to 0 so it adds nothing to the polynomial;
                // binding a real channel keeps the old value until the next AdvanceTime samples
                // it.
                if (channel == null) value = 0;
            }

            public void SetChannel(IChannelInfo channel, bool subVector)
            {
                RemoveChannel();
                InternalSetChannel(channel, subVector);
            }

            public string ChannelId
            {
                get
                {
                    return channel != null ? channel.Id : "";
                }
            }

            public double Value
            {
                get { return value; }
                set { this.value = value; }
            }

            /// <summary>
            /// Samples the channel at timeref shifted back by the channel's timebase, e.g. timeref
            /// 1000 with Timebase 200 reads GetValue(800). It returns true only when the value
            /// changed, so callers can skip redraws. Without a channel or data, the value and the
            /// result (false) stay unchanged.
            /// </summary>
            public bool AdvanceTime(long timeref)
            {
                double oldValue = value;
                if (channel != null && channel.Data != null)
                    value = channel.Data.GetValue(timeref - channel.Data.Timebase);
                return oldValue != value;
            }
        }

        private FlatnessView view;
        private LineItem curve;
        /// <summary>
        /// Coefficient i multiplies x^i, so the five entries give a polynomial up to the fourth
        /// degree.
        /// </summary>
        private Coef[] coefs;
        private IVectorChannelInfo vector;
        private DynValue rangeMin;
        private DynValue rangeMax;
        /// <summary>
        /// Values saved by SetDefaultCoefs while the default polynomial is shown; null means
        /// nothing is saved.
        /// </summary>
        private double[] coefValues = null;
        private bool highlighted = false;

        public Profile(FlatnessView view)
        {
            this.view = view;
            this.coefs = new Coef[5];
            for(int i = 0; i < coefs.Length; i++)
            {
                coefs[i] = new Coef(view);
            }

            rangeMin = new DynValue();
            rangeMax = new DynValue();

            curve = new LineItem("");
            curve.Line.IsSmooth = true;
            curve.Symbol.IsVisible = false;
            curve.Tag = this;
        }

        /// <summary>
        /// Collects the ids this profile referenced and releases them in one call. In polynomial
        /// mode with a vector, only the vector id is released, because its sub-channels were
        /// obtained through it.
        /// </summary>
        public void Dispose()
        {
            List<string> toRemove = new List<string>();
            if (view.settings.features.isPolynomial)
            {
                // HasVectorChannel checks the configured id type, while vector is the bound
                // object; both must agree before the vector id is used.
                if (HasVectorChannel() && vector != null)
                    toRemove.Add(vector.Id);
                else
                    foreach (Coef coef in coefs)
                        if (coef.HasChannel)
                            toRemove.Add(coef.ChannelId);
            }
            else
            {
                foreach (Coef coef in coefs)
                    if (coef.HasChannel)
                        toRemove.Add(coef.ChannelId);
            }

            view.provider.RemoveReferences(toRemove.ToArray());
        }

        /// <summary>
        /// Binds the coefficients to the sub-channels of the vector with this id. If that vector is
        /// already bound, it only rebinds the coefficients and adds no new reference. Otherwise it
        /// releases the old vector, unbinds every coefficient (values become 0) and references the
        /// new id. Sub-channels beyond five are ignored. If there are fewer, the remaining
        /// coefficients stay unbound.
        /// </summary>
        private void SetVector(string id)
        {
            IDataProvider provider = view.provider;
            if (vector != null)
            {
                if (vector.Id == id)
                {
                    for (int i = 0; vector.SubChannels != null && i < coefs.Length && i < vector.SubChannels.Length; i++)
                        coefs[i].SetChannel(vector.SubChannels[i], true);
                    return; //everything ok
                }
                else
                {
                    provider.RemoveReferences(new[] { vector.Id });
                    vector = null;
                }
            }

            //start from clean slate
            foreach (Coef c in coefs)
                c.SetChannel(null, false);

            // An empty result, or a channel that is not a vector (the cast gives null), leaves
            // every coefficient unbound.
            IChannelInfo[] channels = provider.AddReferences(new[] { id });
            if (channels.Length > 0)
            {
                vector = channels[0] as IVectorChannelInfo; //can be null/incompatible type
                if (vector != null && vector.SubChannels != null)
                    for (int i = 0; i < coefs.Length && i < vector.SubChannels.Length; i++)
                        coefs[i].SetChannel(vector.SubChannels[i], true);
            }
        }

        /// <summary>
        /// The type of the first coefficient's configured id picks the mode. A vector id feeds all
        /// coefficients. Otherwise each coefficient takes the channel at its own position in
        /// GetProfileIds, after SetVector("") has dropped any bound vector. The range bounds are
        /// reconfigured in both cases.
        /// </summary>
        private void UpdateChannels()
        {
            string firstChannel = view.settings.features.coefs[0].ChannelId;
            if (view.idParser.GetChannelType(firstChannel) == ChannelType.Vector)
            {
                SetVector(firstChannel);
            }
            else
            {
                if (vector != null)
                    SetVector("");
                
                IChannelInfo[] channels = view.provider.AddReferences(view.settings.features.GetProfileIds());
                //normal operation
                for (int i = 0; i < coefs.Length && i < channels.Length; i++)
                {
                    coefs[i].SetChannel(channels[i], false);
                }
            }

            rangeMin.ApplyConfiguration(view.settings.features.rangeMin, view.provider);
            rangeMax.ApplyConfiguration(view.settings.features.rangeMax, view.provider);
        }

        /// <summary>
        /// The order matters: channels must be bound before UpdateColor and UpdateVisible, which
        /// read HasChannel, and before CalcPoints. Polynomial mode ignores the smoothness setting
        /// and uses a fixed tension of 0.5.
        /// </summary>
        public void ApplySettings()
        {
            UpdateChannels();
            UpdateColor();
            UpdateVisible();
            curve.Line.Width = view.settings.features.profileWidth;
            curve.Line.SmoothTension = (view.settings.features.isPolynomial ? 0.5f : view.settings.features.smoothness);
            CalcPoints();

            view.gp.CurveList.Insert(0, curve);
        }

        /// <summary>
        /// Uses |= rather than || so every coefficient or rotor and both range bounds are advanced
        /// even after a change has been found. Returns whether anything changed.
        /// </summary>
        public bool AdvanceTime(long timeRef)
        {
            bool change = false;
            if (view.settings.features.isPolynomial)
            {
                for (int i = 0; i < coefs.Length; i++)
                {
                    change |= coefs[i].AdvanceTime(timeRef);
                }
            }
            else
            {
                //need to precalc profiles
                foreach (Rotor r in view.rotors)
                {
                    change |= r.AdvanceProfile(timeRef);
                }
            }

            change |= rangeMin.UpdateValue(timeRef);
            change |= rangeMax.UpdateValue(timeRef);
            // When the profile is restrained, the range bounds may have moved, so the point set is
            // rebuilt. Otherwise the X positions are fixed and only the Y values are refreshed.
            if (change)
            {
                if (view.settings.features.restrainProfile)
                    CalcPoints();
                else
                    ReCalcPoints();
            }
            return change;
        }

        //for smooth rendering, you want tens of points per unit
        private double CalcPolyValue(double x)
        {
            // Horner's scheme, from the highest coefficient down. For coefficients [1,2,3,0,0] at
            // x=2: 0, then 0, then 3, then 3·2+2=8, then 8·2+1=17, which equals 1+2·2+3·4.
            double y = coefs[coefs.Length - 1].Value;
            for (int i = coefs.Length - 2; i >= 0; i--)
            {
                y = y * x + coefs[i].Value;
            }
            return y;
        }

        /// <summary>
        /// Clears and rebuilds the points over [baseMin, baseMax]. Unrestrained uses the full base
        /// range. Restrained to the strip intersects the base range with the strip, but only while
        /// the strip is active. Otherwise both range values are used. If no span resolves, both
        /// bounds stay NaN and the curve is left empty.
        /// </summary>
        public void CalcPoints()
        {
            PointPairList pts = curve.Points as PointPairList;
            pts.Clear();

            double baseMin = Double.NaN, baseMax = Double.NaN;
            if (view.settings.features.restrainProfile)
            {
                if (view.settings.features.restrainToStrip)
                {
                    if (view.strip.Active)
                    {
                        baseMin = Math.Max(view.settings.GetBaseMin(), view.strip.Min);
                        baseMax = Math.Min(view.settings.GetBaseMax(), view.strip.Max);
                    }
                }
                else
                {
                    if (IsRangeActive())
                    {
                        if (view.settings.axes.baseRelative)
                        {
                            int rMin, rMax;
                            if (view.settings.axes.bandWidthDivided)
                            {
                                // On a divided axis, the range values are rotor offsets from the
                                // middle rotor: with 8 rotors, -2 maps to index 2. Otherwise they
                                // are 1-based rotor numbers, so 3 maps to index 2.
                                rMin = ((int)Math.Round(rangeMin.CurrentValue)) + view.rotors.Count / 2;
                                rMax = ((int)Math.Round(rangeMax.CurrentValue)) + view.rotors.Count / 2;
                            }
                            else
                            {
                                //rotor axis
                                rMin = ((int)Math.Round(rangeMin.CurrentValue)) - 1;
                                rMax = ((int)Math.Round(rangeMax.CurrentValue)) - 1;
                            }
                            // The two indices are ordered and clamped to [0, Count-1] before being
                            // turned into rotor center positions, so reversed or out-of-range
                            // values still give a span.
                            baseMin = view.settings.GetRotorCenter(Math.Min(view.rotors.Count - 1, Math.Max(0, (Math.Min(rMin, rMax)))));
                            baseMax = view.settings.GetRotorCenter(Math.Min(view.rotors.Count - 1, Math.Max(0, (Math.Max(rMin, rMax)))));
                        }
                        else
                        {
                            // Absolute range values are ordered, then clipped to the base axis
                            // limits.
                            baseMin = Math.Max(view.settings.GetBaseMin(), Math.Min(rangeMin.CurrentValue, rangeMax.CurrentValue));
                            baseMax = Math.Min(view.settings.GetBaseMax(), Math.Max(rangeMin.CurrentValue, rangeMax.CurrentValue));
                        }
                    }
                }
            }
            else
            {
                baseMin = view.settings.GetBaseMin();
                baseMax = view.settings.GetBaseMax();
            }

            if (!Double.IsNaN(baseMin) && !Double.IsNaN(baseMax))
            {
                if (view.settings.features.isPolynomial)
                {
                    // The step is derived from pixels, placing a point about every 10 pixels. For
                    // example, a span of 0..100 covering 500 pixels gives step 10/500·100 = 2,
                    // which yields interior points 2, 4, … 98.
                    Scale sc = view.gp.BarSettings.BarBaseAxis().Scale;
                    float pixelMin = sc.Transform(baseMin);
                    float pixelMax = sc.Transform(baseMax);

                    double step;
                    if(pixelMin >= 0 && pixelMax >= 0 || pixelMin <= 0 && pixelMax <= 0)
                        step = 10f / (Math.Abs(pixelMin - pixelMax)) * (baseMax - baseMin);
                    else
                        step = 10f / (Math.Abs(pixelMin) + Math.Abs(pixelMax)) * (baseMax - baseMin);
                    pts.AddReference(new AlignedPointPair(view.settings.general.alignment, baseMin, CalcPolyValue(baseMin)));
                    // If the span holds fewer than two steps, a single midpoint is added so the
                    // smoothed line still has three points.
                    if (baseMin + step > baseMax - step)
                    {
                        //too small
                        double mid = (baseMin + baseMax) / 2;
                        pts.AddReference(new AlignedPointPair(view.settings.general.alignment, mid, CalcPolyValue(mid)));
                    }
                    else
                    {
                        for (double x = baseMin + step; x <= baseMax - step; x += step)
                        {
                            pts.AddReference(new AlignedPointPair(view.settings.general.alignment, x, CalcPolyValue(x)));
                        }
                    }
                    // The end point is added separately so the line always ends exactly at
                    // baseMax, whatever the step accumulation gives.
                    pts.AddReference(new AlignedPointPair(view.settings.general.alignment, baseMax, CalcPolyValue(baseMax)));
                }
                else
                {
                    //discrete data
                    //need to add values
                    foreach (Rotor r in view.rotors)
                    {
                        // Only rotors whose base position lies inside the span and that have a
                        // channel get a point. Each point is tagged with its rotor so ReCalcPoints
                        // can refresh its Y value.
                        if (baseMin <= r.BaseValue && r.BaseValue <= baseMax && !r.HasNoChannel)
                        {
                            AlignedPointPair pt = new AlignedPointPair(view.settings.general.alignment, r.BaseValue, r.ProfileValue);
                            pts.AddReference(pt);
                            pt.Tag = r;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Keeps X and rewrites only Y, so it depends on points built by CalcPoints in the same
        /// mode; discrete mode needs each point's Rotor tag.
        /// </summary>
        public void ReCalcPoints()
        {
            PointPairList pts = curve.Points as PointPairList;
            if (view.settings.features.isPolynomial)
            {
                foreach (AlignedPointPair pt in pts)
                {
                    pt.YAligned = CalcPolyValue(pt.XAligned);
                }
            }
            else
            {
                foreach (AlignedPointPair pt in pts)
                {
                    Rotor r = pt.Tag as Rotor;
                    pt.YAligned = r.ProfileValue;
                }
            }
        }

        public bool HasChannel()
        {
            if (view.settings.features.isPolynomial)
            {
                for (int i = 0; i < coefs.Length; i++)
                    if (coefs[i].HasChannel)
                        return true;
            }
            else
            {
                foreach (Rotor r in view.rotors)
                    if (r.HasProfileChannel)
                        return true;
            }
            return false;
        }

        /// <summary>
        /// Decides from the configured id (first coefficient, or first rotor entry), not from what
        /// is currently bound.
        /// </summary>
        public bool HasVectorChannel()
        {
            string channel = (view.settings.features.isPolynomial) ? 
                view.settings.features.coefs[0].ChannelId : view.settings.rotor.entries[0].IdProfile;
            return view.idParser.GetChannelType(channel) == ChannelType.Vector;
        }

        /// <summary>
        /// A NaN in either bound turns the range restriction off.
        /// </summary>
        private bool IsRangeActive()
        {
            return !Double.IsNaN(rangeMin.CurrentValue) && !Double.IsNaN(rangeMax.CurrentValue);
        }

        private void UpdateVisible()
        {
            Visible = HasChannel();
        }

        private void UpdateColor()
        {
            SettingsColor c = view.settings.color;
            // Highlight color wins; otherwise the profile color is used when a channel is bound,
            // else the no-channel color.
            curve.Color = Highlighted ? c.colorFore : HasChannel() ? c.colorProfile : c.colorNoChannel;
        }

        public bool Visible //in FlatnessView
        {
            get { return curve.IsVisible; }
            set { curve.IsVisible = value; }
        }

        /// <summary>
        /// Turning defaults on saves the real coefficients only once, then shows y = axisMin + x²,
        /// with the minimum of the value axis (Y when horizontal, X when vertical). Repeated on
        /// calls keep the first saved set. Turning off restores the saved set and clears it.
        /// Coefficients bound to channels with data are overwritten by the next AdvanceTime.
        /// </summary>
        public void SetDefaultCoefs(bool setDefaults)
        {
            if (setDefaults)
            {
                //only save values the first time (toggle on)
                if (coefValues == null)
                {
                    this.coefValues = new double[coefs.Length];

                    for (int i = 0; i < coefs.Length; i++)
                    {
                        coefValues[i] = coefs[i].Value;
                        coefs[i].Value = 0;
                    }

                    coefs[2].Value = 1;
                    coefs[0].Value = view.settings.general.alignment == Alignment.horizontal ?
                        view.gp.YAxis.Scale.Min : view.gp.XAxis.Scale.Min;
                }
            }
            else //restore settings toggle (off)
            {
                //only restore if we have saved values
                if (coefValues != null)
                {
                    for (int i = 0; i < coefs.Length; i++)
                    {
                        coefs[i].Value = this.coefValues[i];
                    }
                    this.coefValues = null;
                }
            }
        }

        public bool Highlighted
        {
            get
            {
                return highlighted;
            }
            set
            {
                if (highlighted != value)
                {
                    highlighted = value;
                    UpdateColor();
                    // A highlighted profile is drawn one unit wider than the configured width.
                    curve.Line.Width = view.settings.features.profileWidth + (value ? 1 : 0);
                }
            }
        }

        /// <summary>
        /// Builds a label from the highest power down. For example, coefficients 2 and 0 bound to
        /// "a" and "b" give "a x^2 + b". It is empty in discrete mode or when no coefficient is
        /// bound.
        /// </summary>
        public string ChannelName
        {
            get {
                string name = "";
                if (view.settings.features.isPolynomial)
                {
                    for (int i = coefs.Length - 1; i > 0; i--)
                    {
                        if (coefs[i].HasChannel)
                        {
                            if(String.IsNullOrEmpty(name))
                                name += coefs[i].ChannelId + " x^" + i.ToString();
                            else
                                name += " + " + coefs[i].ChannelId + " x^" + i.ToString();
                        }
                    }
                    if (coefs[0].HasChannel)
                    {
                        if(String.IsNullOrEmpty(name))
                            name += coefs[0].ChannelId;
                        else
                            name += " + " + coefs[0].ChannelId;
                    }
                    
                }

                return name;
            }
        }

        public bool Valid
        {
            get {
                if (view.settings.features.isPolynomial)
                {
                    foreach (Coef c in coefs)
                    {
                        if (!c.Valid)
                            return false;
                    }
                }
                else
                {
                    foreach (Rotor r in view.rotors)
                    {
                        if (!r.ValidProfile)
                            return false;
                    }
                }
                return true;
            }
        }

        /// <summary>
        /// Appends to the caller's list without clearing it. A bound vector is listed instead of
        /// its sub-channels. Both range channel ids are always appended, even when empty.
        /// </summary>
        public void GetChannels(List<string> list)
        {
            
            if (vector != null)
            {
                //polynomial with matrix channel as source
                list.Add(vector.Id);

            }
            else
            {
                foreach (Coef c in coefs)
                {
                    if (c.HasChannel)
                    {
                        list.Add(c.ChannelId);
                    }
                }
            }
            list.Add(rangeMin.ChannelId);
            list.Add(rangeMax.ChannelId);
        }

        public void AddCurve(CurveList list)
        {
            list.Add(curve);
        }
    }
}
