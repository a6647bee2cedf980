using System;
using System.Collections.Generic;
using ZedGraph;
using qualelia.Client.Data;
using System.Drawing;

namespace qualelia.Client.View.Plr.ViewObjects.Flatness
{
    /// <summary>
    /// Represents a rotor of the FlatnessView
    /// </summary>
    class Rotor : IHighlightable
    {
        /// <summary>
        /// index of the rotor
        /// </summary>
        private int index;
        /// <summary>
        /// FlatnessView refference
        /// </summary>
        private FlatnessView view;
        /// <summary>
        /// Inner curve (used for rotor with X-Tension)
        /// </summary>
        private CurveItem innerCurve;
        /// <summary>
        /// Outer curve (used for rotor without X-Tension)
        /// </summary>
        private CurveItem outerCurve;
        /// <summary>
        /// Inner PointList (used for rotors that have X-Tension)
        /// </summary>
        private PointPairList innerList;
        /// <summary>
        /// Outer PointList (used for rotors without X-Tension)
        /// </summary>
        private PointPairList outerList;
        /// <summary>
        /// Flag whether a channel is a sub-channel of a vector channel
        /// </summary>
        private bool[] usingVector;
        /// <summary>
        /// The used data channels
        /// First channel is for the rotor X-Tension
        /// Second channel is for the rotor color
        /// Third channel is the profile value of the rotor (only valid for rotors in the profile)
        /// </summary>
        private IChannelInfo[] channels;
        /// <summary>
        /// Previous rotor X-Tension value (updateing performance)
        /// </summary>
        private double prevY;
        /// <summary>
        /// Previous minimal limit value (updating performance)
        /// </summary>
        private double prevLimMinY;
        /// <summary>
        /// Previous maximal limit value (updating performance)
        /// </summary>
        private double prevLimMaxY;
        /// <summary>
        /// Current color value
        /// </summary>
        private double colorValue;
        /// <summary>
        /// Flag whether the rotor is highlighted
        /// </summary>
        private bool highlighted;
        /// <summary>
        /// Current Profile Value
        /// </summary>
        private double profileValue;

        public Rotor(FlatnessView view, int index)
        {
            this.view = view;
            this.index = index;
            innerList = new PointPairList ();
            outerList = new PointPairList ();

            double yValue = view.CalcRotorStartValue();
            double xValue = view.settings.GetRotorCenter(index);
            Alignment alignment = view.settings.general.alignment;

            innerList.AddReference(new AlignedPointPair (alignment, xValue, yValue));
            outerList.AddReference(new AlignedPointPair (alignment, xValue, yValue));

            usingVector = new bool[3];
            channels = new IChannelInfo[3];

            ApplySettings(false);

            innerCurve.Color = view.settings.color.colorNoChannel;
            outerCurve.Color = view.settings.color.colorNoChannel;
        }

        /// <summary>
        /// Deletes all references (including possible references to the vector channel)
        /// </summary>
        public void Dispose()
        {
            for (int i = 0; i < channels.Length; i++)
            {
                SetChannel(null, false, i);
            }
        }

        #region Settings

        /// <summary>
        /// Configures the rotor according to the current settings (e.g. style, width, direction, ...)
        /// </summary>
        /// <param name="addGp">
        /// false: to be used when a new rotor is created (named lists:
        ///     GraphPanel.Curve.Add() with this method is prohibited)
        /// true: to be used when the settings are changed (named lists appear)
        /// </param>
        public void ApplySettings(bool addGp)
        {
            if (innerList.Count == 2)
            {
                innerList.RemoveAt(1);
            }
            if (outerList.Count == 2)
            {
                outerList.RemoveAt(1);
            }

            bool inVis = innerCurve == null || innerCurve.IsVisible;
            bool outVis = outerCurve == null || outerCurve.IsVisible;

            double yValue = view.CalcRotorStartValue();
            double xValue = view.settings.GetRotorCenter(index);
            Alignment alignment = view.settings.general.alignment;

            AlignedPointPair ilp = innerList[0] as AlignedPointPair;
            AlignedPointPair olp = outerList[0] as AlignedPointPair;

            if (HasNoChannel)
            {
                ilp.YAligned = olp.YAligned = yValue;
            }
            ilp.XAligned = olp.XAligned = xValue;
            ilp.Alignment = olp.Alignment = alignment;

            switch (view.settings.general.style)
            {
                case Style.bars:
                    BarItem bar;
                    bar = new BarItem("");
                    bar.Bar.Border.IsVisible = false;
                    bar.Bar.Fill.Type = FillType.Solid;
                    bar.Bar.SetWidth((float)view.settings.rotor.entries[index].Width);
                    innerCurve = bar;
                    bar = new BarItem("");
                    bar.Bar.Border.IsVisible = false;
                    bar.Bar.Fill.Type = FillType.Solid;
                    bar.Bar.SetWidth((float)view.settings.rotor.entries[index].Width);
                    outerCurve = bar;
                    break;

                case Style.dots:
                    LineItem line;
                    line = new LineItem("");
                    line.Symbol.Type = SymbolType.Circle;
                    line.Symbol.Size = 7.5F;
                    line.Symbol.Fill.Type = FillType.Solid;
                    line.Symbol.Border.IsVisible = false;
                    line.Line.IsVisible = false;
                    innerCurve = line;
                    line = new LineItem("");
                    line.Symbol.Type = SymbolType.Circle;
                    line.Symbol.Size = 7.5F;
                    line.Symbol.Fill.Type = FillType.Solid;
                    line.Symbol.Border.IsVisible = false;
                    line.Line.IsVisible = false;
                    outerCurve = line;
                    break;

                case Style.lines:
                    innerList.AddReference(new AlignedPointPair (alignment, xValue, 0.0));
                    outerList.AddReference(new AlignedPointPair (alignment, xValue, 0.0));
                    line = new LineItem("");
                    line.Symbol.IsVisible = false;
                    innerCurve = line;
                    line = new LineItem("");
                    line.Symbol.IsVisible = false;
                    outerCurve = line;
                    break;
            }

            innerCurve.Points = innerList;
            outerCurve.Points = outerList;

            if (addGp)
            {
                view.gp.CurveList.Add(innerCurve);
                view.gp.CurveList.Add(outerCurve);
            }

            innerCurve.IsVisible = inVis;
            outerCurve.IsVisible = outVis;

            innerCurve.Tag = this;
            outerCurve.Tag = this;

            UpdateColor();
        }

        #endregion

        #region Value

        /// <summary>
        /// Base value of the rotor
        /// This is the x value at which the rotor is located
        /// </summary>
        public double BaseValue
        {
            get
            {
                return (innerList[0] as AlignedPointPair).XAligned;
            }
        }

        /// <summary>
        /// Current rotor value
        /// Either the inner or outer X-Tension
        /// </summary>
        public double Value
        {
            get
            {
                if (outerCurve.IsVisible)
                {
                    return (outerList[0] as AlignedPointPair).YAligned;
                }
                return (innerList[0] as AlignedPointPair).YAligned;
            }
        }

        /// <summary>
        /// Gets or sets the outer X-Tension value of the rotor
        /// </summary>
        public double OuterValue
        {
            get
            {
                return (outerList[0] as AlignedPointPair).YAligned;
            }
            set
            {
                (outerList[0] as AlignedPointPair).YAligned = value;
            }
        }

        /// <summary>
        /// Gets or sets the inner X-Tension value of the rotor
        /// </summary>
        public double InnerValue
        {
            get
            {
                return (innerList[0] as AlignedPointPair).YAligned;
            }
            set
            {
                (innerList[0] as AlignedPointPair).YAligned = value;
            }
        }

        #endregion

        #region Time Advancing

        /// <summary>
        /// Advances the rotor X-tension value
        /// </summary>
        /// <returns>Whether the rotor really has been updated</returns>
        private bool AdvanceValue (long timeRef)
        {
            bool ret = false;
            if (HasNoChannel)
            {
                double yValue = view.CalcRotorStartValue();
                (innerList[0] as AlignedPointPair).YAligned = yValue;
                (outerList[0] as AlignedPointPair).YAligned = yValue;
                ret = prevY != yValue;
                prevY = yValue;
            }
            else
            {
                if (channels[0].Data != null)
                {
                    double newY = channels[0].Data.GetValue(timeRef - channels[0].Data.Timebase);
                    double lim0 = view.limits[0].Active ? (view.limits[0].Value) : double.MinValue;
                    double lim1 = view.limits[1].Active ? (view.limits[1].Value) : double.MaxValue;
                    if (!double.IsNaN(newY))
                    {
                        if ((prevY != newY) || (prevLimMaxY != lim1) || (prevLimMinY != lim0))
                        {
                            //hide before to immediately resolve a layering conflict (overlayering)
                            innerCurve.IsVisible = false;
                            outerCurve.IsVisible = false;

                            if (newY >= lim0 && newY <= lim1)
                            {
                                innerCurve.IsVisible = true;
                                (innerList[0] as AlignedPointPair).YAligned = newY;                                
                            }
                            else if ((newY >= 0 && lim1 > 0 && lim1 < newY) || (newY <= 0 && lim0 < 0 && lim0 > newY))
                            {
                                innerCurve.IsVisible = view.settings.general.style != Style.dots;
                                outerCurve.IsVisible = true;
                                (outerList[0] as AlignedPointPair).YAligned = newY;

                                if (newY > lim1)
                                {
                                    (innerList[0] as AlignedPointPair).YAligned = lim1;
                                }
                                else
                                {
                                    (innerList[0] as AlignedPointPair).YAligned = lim0;
                                }
                            }
                            else
                            {
                                outerCurve.IsVisible = true;
                                (outerList[0] as AlignedPointPair).YAligned = newY;
                            }

                            prevY = newY;
                            prevLimMinY = lim0;
                            prevLimMaxY = lim1;
                            ret = true;
                        }
                    }
                }
            }
            return ret;
        }

        /// <summary>
        /// Gets the current color value
        /// </summary>
        public double ColorValue
        {
            get
            {
                return colorValue;
            }
        }

        /// <summary>
        /// Updates the rotor color
        /// </summary>
        /// <returns>Whether the color channel really has been changed</returns>
        private bool AdvanceColor (long timeref)
        {
            double old = colorValue;
            if (channels[1] != null)
            {
                if (channels[1].Data != null)
                {
                    colorValue = channels[1].Data.GetValue(timeref - channels[1].Data.Timebase);
                }
            }
            if (old != colorValue)
            {
                UpdateColor();
                return true;
            }
            return false;
        }

        /// <summary>
        /// Updates the rotor color to its own color channel
        /// </summary>
        public void UpdateColor()
        {
            innerCurve.Color = view.GetColor(this, true);
            outerCurve.Color = view.GetColor(this, false);
        }

        /// <summary>
        /// Sets the rotor color
        /// </summary>
        /// <param name="inner">color of the inner X-Tension rotor</param>
        /// <param name="outer">color of the outer X-Tension rotor</param>
        public bool SetColor (Color inner, Color outer)
        {
            bool change = outerCurve.Color != outer || innerCurve.Color != inner;
            innerCurve.Color = inner;
            outerCurve.Color = outer;
            return change;
        }
	
        /// <summary>
        /// Gets or sets whether the rotor is highlighted.
        /// Only works with the "lines" style
        /// </summary>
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
                    if (innerCurve is LineItem)
                    {
                        LineItem innerLine = innerCurve as LineItem;
                        innerLine.Line.Width = highlighted ? 3 : 1;
                        innerLine = outerCurve as LineItem;
                        innerLine.Line.Width = highlighted ? 3 : 1;
                    }
                    UpdateColor();
                }
            }
        }

        /// <summary>
        /// Gets the current profile value
        /// </summary>
        public double ProfileValue
        {
            get
            {
                return profileValue;
            }
        }

        /// <summary>
        /// Advances the profile value to the given time reference
        /// </summary>
        public bool AdvanceProfile (long timeref)
        {
            double old = profileValue;
            if (channels[2] != null)
            {
                if (channels[2].Data != null)
                {
                    profileValue = channels[2].Data.GetValue(timeref - channels[2].Data.Timebase);
                }
            }
            else
            {
                profileValue = 0;
            }
            return !(old == profileValue);
        }
        #endregion

        /// <summary>
        /// Updates the rotor X-Tension value to the given time reference
        /// Updates the rotor color to the given time reference
        /// The profile value has to be updated externally
        /// </summary>
        /// <returns>Whether the rotor changed its appearance</returns>
        public bool AdvanceTime(long timeRef)
        {
            bool ret = AdvanceValue(timeRef);
            ret = AdvanceColor(timeRef) ? true : ret;
            return ret;
        }

        /// <summary>
        /// Removes the rotor channel at the given index
        /// This function also resets the channel reference count
        /// </summary>
        /// <param name="i">index of the channel (0: X-Tension, 1: Color, 2: Profile)</param>
        private void RemoveChannel(int i)
        {
            if (channels[i] != null)
            {
                if (!usingVector[i])
                {
                    view.provider.RemoveReferences(new string[] { channels[i].Id });
                }
                channels[i] = null;
            }
        }

        /// <summary>
        /// Sets the new channel at the given index
        /// (does NOT remove channel refferences)
        /// </summary>
        /// <param name="channel">the channel</param>
        /// <param name="subVector">whether the channel is sub-channel of a vector channel</param>
        /// <param name="i">index of the channel (0: X-Tension, 1: Color, 2: Profile)</param>
        private void InternalSetChannel(IChannelInfo channel, bool subVector, int i)
        {
            channels[i] = channel;
            usingVector[i] = subVector;
            if (i == 0 && channel == null)
            {
                OuterValue = view.CalcRotorStartValue();
                InnerValue = view.CalcRotorStartValue();
            }
        }

        /// <summary>
        /// Sets a new channel at already removing the old one
        /// </summary>
        /// <param name="channel">the channel (or null)</param>
        /// <param name="subVector">whether the channel is sub-channel of a vector channel</param>
        /// <param name="index">index of the channel (0: X-Tension, 1: Color, 2: Profile)</param>
        public void SetChannel(IChannelInfo channel, bool subVector, int index)
        {
            RemoveChannel(index);
            InternalSetChannel(channel, subVector, index);
        }

        /// <summary>
        /// Returns whether the rotor has no channel
        /// </summary>
        public bool HasNoChannel
        {
            get
            {
                return channels[0] == null;
            }
        }

        /// <summary>
        /// Gets whether the rotor has a color channel
        /// </summary>
        public bool HasColorChannel
        {
            get { return channels[1] != null; }
        }

        /// <summary>
        /// Gets whether the rotor has a profile channel
        /// </summary>
        public bool HasProfileChannel
        {
            get { return channels[2] != null; }
        }

        /// <summary>
        /// Gets whether the rotor (its X-Tension) is valid
        /// (Rotors are always valid, except channels where GetIsValid is false)
        /// </summary>
        public bool Valid
        {
            get
            {
                return (channels[0] == null) || channels[0].Valid;
            }
        }

        /// <summary>
        /// Gets whether the profile of the rotor is valid
        /// (Rotors are always valid, except channels where GetIsValid is false)
        /// </summary>
        public bool ValidProfile
        {
            get
            {
                return (channels[2] == null) || channels[2].Valid;
            }
        }


        /// <summary>
        /// Gets the display name of the rotor X-Tension channel
        /// </summary>
        public string ChannelName
        {
            get
            {
                if (channels[0] != null)
                {
                    return view.idParser.GetDisplayName(channels[0].Id);
                }
                return "";
            }
        }

        /// <summary>
        /// Adds all the rotor channels to the sum of all channels of the IView
        /// </summary>
        /// <param name="list">IView channel list</param>
        public void GetChannels(List<string> list)
        {
            for (int i = 0; i < 3; i++)
            {
                if (channels[i] != null && !usingVector[i])
                {
                    list.Add(channels[i].Id);
                }
            }
        }

        /// <summary>
        /// Adds the rotor curves to the given curve list
        /// </summary>
        public void AddCurves(CurveList list)
        {
            list.Add(innerCurve);
            list.Add(outerCurve);
        }

    }
}
