/*
 * Manages one value axis of the scope, made of a linear scale, a layout that measures and places
 * the axis, and an axis control. All three are built in the constructor from registry defaults and
 * the scope manager's layout settings. ApplySettings compares incoming settings with this state.
 * On a change it lays the axis out again and raises flags in the caller's ScopeSettingsActions
 * rather than redrawing everything itself. The autoscaling methods take the minimum and maximum
 * over the drawable curves the manager returns for this axis and fit the scale to them.
 */
using System;
using System.Xml;
using System.Drawing;
using System.Windows.Forms;
using qualelia.View.Utility;
using qualelia.Client;

namespace qualelia.View.selleTro
{
	/// <summary>
	/// Represents an analog axis showing a physical value axis.
	/// </summary>
	internal class AxisValue : Axis
	{
		// == private member variables ==
		// fields
		private AvCManager manager;					// not null
		private LinDoubleScale scale;				// not null
		private AxisLayout layout;					// not null
		private AxisControl control;				// not null
		// properties
		private AxisValueMode mode;					// not null

		// private helper variables
		private SlidingCalculator slider = new SlidingCalculator(500);

		// default constructor not allowed
		private AxisValue() 
		{ }

		/// <summary>
		/// Constructor taking a reference to the AvCManager.
		/// </summary>
		public AxisValue(AvCManager manager, int colorIndex)
		{
			this.manager = manager;
			
			AxisValueSettings settings = AxisValueSettings.LoadFromRegistry();
			mode = settings.mode;
			ScopeLayoutSettings layoutSettings = manager.ScopeManager.LaySettings;
			layout = new AxisLayout(this, 
				layoutSettings.ValueAxisAlign, layoutSettings.valueAxisPosition, 
				layoutSettings.valueAxisFlipped, settings.notation, 
				manager.Res, colorIndex);
			scale = new LinDoubleScale(settings.min, settings.max);
			control = new AxisControl(this);
		}

		/// <summary>
		/// Algorithm to obtain settings.
		/// </summary>
		public AxisValueSettings CreateSettings()
		{			
			return new AxisValueSettings(
				scale.Min, scale.Max, mode, layout.NumberNotation,
				layout.Pos, layout.ColorIndex);
		}

		/// <summary>
		/// Algorithm to apply new settings.
		/// </summary>
		public void ApplySettings(AxisValueSettings s, ScopeSettingsActions actions)
		{
			// A new range counts only in Manual mode. For example, if the mode stays DynAuto and
			// min or max differ, this whole block is skipped and the scale keeps following the
			// data.
			if(mode != s.mode || ( mode == AxisValueMode.Manual && (s.min != scale.Min || s.max != scale.Max) ) )
			{
				mode = s.mode;
				
				if(mode == AxisValueMode.Manual)
				{
					scale.SetRange(s.min, s.max);
				}
				else
				{
					// Any non-manual target mode is first fitted with the DynAuto rule, whichever
					// automatic mode s.mode names. If no curve is drawable, the scale is left
					// unchanged.
					DynAutoScale(AxisValueMode.DynAuto, DateTime.Now.Ticks);
				}

				if(!IsZoomed)
				{
					using(Graphics gfx = control.CreateGraphics())
					{
						// DoLayout returns the width the axis now needs. A width different from
						// the control's means the manager must lay out again; otherwise repainting
						// this control is enough.
						int newWidth = layout.DoLayout(gfx, scale);
						if(control.LocalWidth != newWidth)
						{
							actions.doManagerLayout = true;
						}
						else
						{
							control.Invalidate();
						}
					}

					actions.updateOverlays = true;
					actions.invalidateChart = true;
					actions.calcCurvePaintData = true;
				}
			}
			if(s.notation != layout.NumberNotation)
			{
				layout.NumberNotation = s.notation;

				using(Graphics gfx = control.CreateGraphics())
				{
					// Only the number format changed, so the range stays and just the label width
					// is measured again against CurrentScale.
					int newWidth = layout.DoLayout(gfx, CurrentScale);
					if(control.LocalWidth != newWidth)
					{
						actions.doManagerLayout = true;
					}
					else
					{
						control.Invalidate();
					}
				}
			}
			if(layout.Pos != s.position)
			{
				layout.Pos = s.position;
				// A new position changes where the manager places the axis, so a manager layout is
				// always requested.
				manager.UpdateAxisPlacement();
				control.Invalidate();
				actions.doManagerLayout = true;
			}
		}
		#region Accessors
		public AvCManager AxisManager
		{ get { return manager; } }
		public AxisValueMode Mode
		{ get { return mode; } }
		public int ColorIndex
		{ 
			get { return layout.ColorIndex; } 
			set { layout.ColorIndex = value; }
		}
		public bool IsAlone
		{ get { return manager.IsAlone(this); } }
		#endregion
		#region Implementation of abstract base class Axis
		public override AxisScale	Scale		{ get { return scale; } }
		public override AxisControl Control		{ get { return control; } }
		public override AxisLayout	Layout		{ get { return layout; } }
		public override ScopeManager ScopeManager
		{ get { return manager.ScopeManager; } }
		public override bool IsAutoScaleable()
		{ return true; }
		public override bool AutoScale()
		{ 
			float min, max;
			// Short-circuit: AutoScale runs only when at least one curve is drawable, so the float
			// sentinels from CalcExtremes never reach the scale.
			return CalcExtremes(out min, out max)
				&& ((LinDoubleScale)CurrentScale).AutoScale(min, max, 0.01f); 
		}
		public override void Dispose()
		{
			control.Dispose();
		}
		#endregion
		#region Transformation functions
		public int TransformToPixelValue(double value)
		{
			return ((LinDoubleScale)CurrentScale).TransformToPixel(value);
		}
		public void TransformToPixelValue(
			FastList<int> pixels, SampleBuffer buffer, 
			int from, int to, int skip,
			out float minValue, out float maxValue
		)
		{
			((LinDoubleScale)CurrentScale).TransformToPixel(
				pixels, buffer, from, to, skip, out minValue, out maxValue);
		}
		public void TransformToPixelValue(
			FastList<int> pixels, SampleBuffer buffer, 
			long oFirst, long oLast, int tbBase, int tbCurve,
			out float minValue, out float maxValue)
		{
			((LinDoubleScale)CurrentScale).TransformToPixel(
				pixels, buffer, oFirst, oLast, tbBase, tbCurve,
				out minValue, out maxValue);
		}
		public double TransformToScaleValue(int pixValue)
		{
			return ((LinDoubleScale)CurrentScale).TransformToScale(pixValue);
		}
		#endregion
		#region AutoScaling
		/// <summary>
		/// Starts min at float.MaxValue and max at float.MinValue so the first drawable curve sets
		/// both. With no drawable curve it returns false and the sentinels stay in the outputs.
		/// </summary>
		private bool CalcExtremes(out float min, out float max)
		{
			bool foundOne = false;
			min = float.MaxValue;
			max = float.MinValue;			

			System.Collections.Generic.List<Curve> curves = manager.GetCurves(this);
			foreach(Curve curve in curves)
			{
				if(curve.IsDrawable)
				{
					foundOne = true;
					min = Math.Min(min, curve.MinVisValue);
					max = Math.Max(max, curve.MaxVisValue);					
				}
			}
			return foundOne;
		}
		/// <summary>
		/// Same scan as CalcExtremes, but over each curve's snapshot draw buffer instead of its
		/// visible values.
		/// </summary>
		private bool CalcMemExtremes(out float min, out float max)
		{
			bool foundOne = false;
			min = float.MaxValue;
			max = float.MinValue;			

			System.Collections.Generic.List<Curve> curves = manager.GetCurves(this);
			foreach(Curve curve in curves)
			{
				if(curve.IsDrawable)
				{
					foundOne = true;
					min = Math.Min(min, curve.DrawBuffer.Min);
					max = Math.Max(max, curve.DrawBuffer.Max);					
				}
			}
			return foundOne;
		}
		public bool MemAutoScale()
		{
			float min, max;
			return CalcMemExtremes(out min, out max)
				&& ((LinDoubleScale)CurrentScale).AutoScale(min, max, 0.01f);
		}
		/// <summary>
		/// The mode parameter hides the field, so callers choose the rule. Manual or any other
		/// value returns false without touching the scale.
		/// </summary>
		public bool DynAutoScale(AxisValueMode mode, long localTimeRef)
		{
			float min, max;
			bool doIt = CalcExtremes(out min, out max);
			if(doIt && mode == AxisValueMode.DynAutoInc)
			{
				return scale.AutoIncreaseScale(min, max, 0.01f);
			}
			else if(doIt && mode == AxisValueMode.DynAuto)
			{
				// The slider takes this call's extremes with their time reference. The scale is
				// fitted to the slider's MinMin and MaxMax, passing 0.075 where the other fits
				// pass 0.01.
				slider.Add(min, max, localTimeRef);
				return scale.AutoScale(slider.MinMin, slider.MaxMax, 0.075f);
			}
			else
			{
				return false;
			}
		}
		#endregion
		#region XML serialization
		public static AxisValue LoadFromXml(XmlNode node, AvCManager avcManager)
		{
			AxisValueSettings s = AxisValueSettings.LoadFromXml(node);
			// The constructor needs the color index because it builds the layout. Mode, range,
			// position and notation are then written straight into the fields, with no layout
			// pass.
			AxisValue axis = new AxisValue(avcManager, s.colorIndex);
			axis.mode = s.mode;
			axis.scale.SetRange(s.min, s.max);
			axis.layout.Pos = s.position;
			axis.layout.NumberNotation = s.notation;
			return axis;
		}
		public void SaveToXml(XmlTextWriter xmlOut)
		{
			CreateSettings().SaveToXml(xmlOut);
		}
		#endregion
	}
}
