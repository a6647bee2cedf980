/*
 * Draws a filled background band whose width comes from a dynamic value, and exposes its bounds
 * along the base axis so the profile can be restrained to it. ApplySettings configures the value
 * and adds the box to the pane. AdvanceTime then refreshes the value and moves the box. When the
 * profile is restrained to the strip and the value changed, it also makes the view's profile
 * rebuild its points. A NaN value marks the strip inactive.
 */
using System;
using System.Collections.Generic;
using System.Drawing;

using ZedGraph;
using qualelia.View.Utility;
using qualelia.Client.Data;

namespace qualelia.Client.View.Plr.ViewObjects.Flatness
{
    class Strip
    {
        private FlatnessView view;
        BoxObj stripBox;
        private DynValue dynValue;
        private double minValue, maxValue;

        public Strip(FlatnessView view)
        {
            this.view = view;

            this.dynValue = new DynValue();

            stripBox = new BoxObj();
            stripBox.IsVisible = false;
            stripBox.Location.Width = 0;
            stripBox.Location.Height = 0;
            stripBox.Border.IsVisible = false;
            stripBox.Fill.Type = FillType.Solid;
            stripBox.IsClippedToChartRect = true;
            // Clipped to the chart area and drawn behind the grid, so the band never covers curves
            // or grid lines.
            stripBox.ZOrder = ZOrder.F_BehindGrid;
        }

        public void Dispose()
        {
            // Reconfiguring the dynamic value is the only cleanup; the box stays in the pane's
            // object list.
            dynValue.ApplyConfiguration(new DynValueSettings(0), view.provider);
            //no other references...
        }

        public bool Active
        {
            get { return !Double.IsNaN(dynValue.CurrentValue); }
        }

        public double Min
        {
            get { return minValue; }
        }

        public double Max
        {
            get { return maxValue; }
        }

        public void ApplySettings(DynValueSettings s)
        {
            dynValue.ApplyConfiguration(s, view.provider);
            // A disabled setting only hides the box. Colors are applied in both cases.
            if (s.IsDisabled())
            {
                stripBox.IsVisible = false;
            }
            else
            {
                SetLocation(dynValue.CurrentValue);
                stripBox.IsVisible = true;
                view.gp.GraphObjList.Add(stripBox);
            }

            stripBox.Fill.Color = view.settings.color.colorStrip;
            stripBox.Border.Color = view.settings.color.colorStrip;

        }

        //assume no invalid values
        private void SetLocation(double width)
        {
            width = Math.Abs(width);
            bool divided = view.settings.axes.bandWidthDivided;
            bool horizontal = view.settings.general.alignment == Alignment.horizontal;
            minValue = divided ? -width / 2 : 0;
            maxValue = minValue + width;

            if (horizontal)
            {
                bool flipX = view.settings.axes.flipXScale;
                bool flipY = view.settings.axes.flipYScale;
                // Horizontal layout: the band spans the width on X and the whole value axis on Y.
                // The box corner moves with flipX, e.g. -width/2 or +width/2 on a divided axis.
                stripBox.Location.X = divided ? (flipX ? 1 : -1) * width / 2 : (flipX ? width : 0);
                stripBox.Location.Width = width;
                double minY = flipY ? view.gp.YAxis.Scale.Min : view.gp.YAxis.Scale.Max;
                double maxY = flipY ? view.gp.YAxis.Scale.Max : view.gp.YAxis.Scale.Min;
                stripBox.Location.Y = minY;
                // Same-signed axis limits give the height as their difference. Mixed signs add the
                // magnitudes, e.g. -2 and 5 give 7.
                if ((minY < 0 && maxY < 0) || (minY > 0 & maxY > 0))
                {
                    stripBox.Location.Height = maxY - minY;
                }
                else
                {
                    stripBox.Location.Height = Math.Abs(maxY) + Math.Abs(minY);
                }
            }
            else
            {
                bool flipX = view.settings.axes.flipXScale;
                bool flipY = view.settings.axes.flipYScale;
                // Vertical layout swaps the roles of X and Y; flipY still selects which end of the
                // value axis (X here) is used.
                stripBox.Location.Y = divided ? (flipX ? -1 : 1) * width / 2 : (flipX ? 0 : width);
                stripBox.Location.Height = width;
                double minX = flipY ? view.gp.XAxis.Scale.Min : view.gp.XAxis.Scale.Max;
                double maxX = flipY ? view.gp.XAxis.Scale.Max : view.gp.XAxis.Scale.Min;
                stripBox.Location.X = maxX;
                if ((minX < 0 && maxX < 0) || (minX > 0 & maxX > 0))
                {
                    stripBox.Location.Width = maxX - minX;
                }
                else
                {
                    stripBox.Location.Width = Math.Abs(maxX) + Math.Abs(minX);
                }
            }
        }

        public bool AdvanceTime(long timeRef)
        {
            // The box is repositioned on every call, even without a value change, so it follows
            // axis changes.
            bool change = dynValue.UpdateValue(timeRef);
            SetLocation(dynValue.CurrentValue);
            if (change && view.settings.features.restrainProfile
                && view.settings.features.restrainToStrip)
                view.profile.CalcPoints();
            return change;
        }

        public void SetColor(Color c)
        {
            stripBox.Fill.Color = c;
            stripBox.Border.Color = c;
        }
        public void GetChannels(List<string> list)
        {
            // Only a non-empty channel id is reported.
            if(!string.IsNullOrEmpty(dynValue.ChannelId))
                list.Add(dynValue.ChannelId);
        }
    }
}
