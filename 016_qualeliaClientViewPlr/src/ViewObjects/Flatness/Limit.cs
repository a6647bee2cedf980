using System;
using System.Collections.Generic;
using qualelia.View.Utility;
using ZedGraph;

namespace qualelia.Client.View.Plr.ViewObjects.Flatness
{
    /// <summary>
    /// Represents a limit of the FlatnessView
    /// </summary>
    class Limit : IHighlightable
    {
        /// <summary>
        /// Index of the limit
        /// </summary>
        private int index;
        /// <summary>
        /// Limit value to directly have access to channel settings and state
        /// </summary>
        private DynValue dynValue;
        /// <summary>
        /// FlatnessView reference
        /// </summary>
        private FlatnessView view;
        /// <summary>
        /// The limit curve
        /// </summary>
        private LineItem curve;
        /// <summary>
        /// The PointList, which only containes two points, which are the same
        /// for horizontal channels
        /// </summary>
        private PointPairList points;
        /// <summary>
        /// Flag whether the limit is highlighted
        /// </summary>
        private bool highlighted;

        public Limit(FlatnessView view, int index)
        {
            this.view = view;
            this.index = index;
            dynValue = new DynValue();
            curve = new LineItem("");
            curve.Line.Width = 1f;
            curve.IsVisible = false;
            curve.Line.IsSmooth = false;
            curve.Line.IsAntiAlias = false;
            curve.Symbol.IsVisible = false;
            curve.Line.IsOptimizedDraw = false;

            points = new PointPairList();
            points.AddReference(new AlignedPointPair(Alignment.horizontal));
            points.AddReference(new AlignedPointPair(Alignment.horizontal));

            curve.Tag = this;
            curve.Points = points;
        }

        /// <summary>
        /// Releases the reference to the used channel
        /// </summary>
        public void Dispose ()
        {
            
            dynValue.ApplyConfiguration(new DynValueSettings(0),
                view.provider, -1);
        }

        #region settings

        /// <summary>
        /// Configures the limit to the given dynValue settings
        /// </summary>
        public void ApplySettings(DynValueSettings s)
        {
            dynValue.ApplyConfiguration(s,
                view.provider, -1);
            AlignedPointPair p1 = points[0] as AlignedPointPair;
            AlignedPointPair p2 = points[1] as AlignedPointPair;
            p1.Alignment = p2.Alignment = view.settings.general.alignment;
            p1.XAligned = view.settings.GetBaseMin();
            p2.XAligned = view.settings.GetBaseMax();
            if (s.IsDisabled())
            {
                curve.IsVisible = false;
                Value = view.CalcLimitStartValue(index);
                curve.Color = view.settings.color.colorNoChannel;
            }
            else
            {
                this.Value = dynValue.CurrentValue;
                curve.Color = view.settings.color.entries[0].Nok;
                curve.IsVisible = view.settings.features.showLimits;
            }
            view.gp.CurveList.Add(curve);
        }

        #endregion

        #region value

        /// <summary>
        /// Updates the value to the given time reference
        /// </summary>
        public bool UpdateValue(long timeRef)
        {
            if (dynValue.UpdateValue(timeRef))
            {
                foreach (AlignedPointPair p in points)
                {
                    p.YAligned = dynValue.CurrentValue;
                }
                return true;
            }
            return false;
        }

        /// <summary>
        /// This is called when, a vector channel changes.
        /// The limit visibility is changed to the given value
        /// </summary>
        public bool Visible
        {
            get
            {
                return curve.IsVisible;
            }
            set
            {
                curve.IsVisible = value;
            }
        }

        /// <summary>
        /// *get* This is the plotted and the current limit value.
        /// *set* This sets the plotted and the current limit value
        /// </summary>
        public double Value
        {
            get
            {
                return (points[0] as AlignedPointPair).YAligned;
            }
            set
            {
                (points[0] as AlignedPointPair).YAligned = value;
                (points[1] as AlignedPointPair).YAligned = value;
            }
        }

        /// <summary>
        /// Return whether the limit has a channel.
        /// </summary>
        public bool HasChannel()
        {
            return !string.IsNullOrEmpty(dynValue.ChannelId);
        }

        #endregion

        #region highlight

        /// <summary>
        /// Gets or sets whether the limit is highlighted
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
                    LineItem line = curve;
                    if (value)
                    {
                        line.Line.Width = 3;
                        line.Line.Color = view.settings.color.colorFore;
                    }
                    else
                    {
                        line.Line.Width = 1;
                        line.Line.Color = Active ? view.settings.color.entries[0].Nok : view.settings.color.colorNoChannel;
                    }
                }
            }
        }

        /// <summary>
        /// Gets whether the limit is active (channel is valide)
        /// </summary>
        public bool Active
        {
            get
            {
                return !double.IsNaN(dynValue.CurrentValue);
            }
        }

        #endregion

        #region channel

        /// <summary>
        /// Gets whether the limit is valid
        /// This is always true for a limit
        /// </summary>
        public bool Valid
        {
            get { return true; }
        }

        /// <summary>
        /// Gets the channel name of the limit
        /// </summary>
        public string ChannelName
        {
            get { return view.idParser.GetDisplayName(dynValue.ChannelId); }
        }

        /// <summary>
        /// Gets the channel of this limit
        /// </summary>
        /// <param name="list">the total list of IView</param>
        public void GetChannels(List<string> list)
        {
            if (!string.IsNullOrEmpty(dynValue.ChannelId))
            {
                list.Add(dynValue.ChannelId);
            }
        }

        #endregion

        #region curve

        /// <summary>
        /// Adds the limit curve to the given list
        /// </summary>
        public void AddCurve(CurveList list)
        {
            list.Add(curve);
        }
        #endregion

    }
}
