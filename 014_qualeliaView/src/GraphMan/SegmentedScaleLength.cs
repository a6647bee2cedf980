/*
 * Maps the horizontal pixels of a graph axis to product length and to timestamps. It does this
 * through a list of scale segments, one for each recorded data segment, with fixed pixel gaps
 * between them. CreateDivisions must run first. It stores the axis, derives lengthPerPixel from
 * the visible span and the pixel width, rebuilds the segment list backwards from the reference,
 * and emits the tick labels. The pixel lookups, dragging, zooming and cloning all read that shared
 * segment list. Dragging and zooming move the reference timestamp and length or the span, and the
 * next CreateDivisions call rebuilds the layout from those values.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;

using qualelia.Client;
using qualelia.Client.Data;
using qualelia.View.Common;
using qualelia.View.Utility;
using qualelia.Utility;

namespace qualelia.View.GraphMan
{
    [Serializable]
	class SegmentedScaleLength : Scale, IXScale
	{
		/// <summary>
		/// Pixel width of the gap drawn between data segments, and of the blank segment added when
		/// the data runs out.
		/// </summary>
		protected static readonly int SegmentGap = 20;

		/// <summary>
		/// Ordered right to left: index 0 ends at the reference and the last entry starts at the
		/// left edge of the axis.
		/// </summary>
		private List<ScaleSegment> scaleSegments = new List<ScaleSegment>();

		/// <summary>
		/// Timestamp and length shown at the right edge; spanSoll is the visible length range in
		/// length units.
		/// </summary>
		protected long reference;
		protected long lastPos;
		protected double refLength;
		protected double spanSoll;

		protected PlrLengthAxis axis;
		/// <summary>
		/// Stays 1 until CreateDivisions sets it to spanSoll / pixelRange, for example 50 / 500 =
		/// 0.1 per pixel.
		/// </summary>
		protected double lengthPerPixel;

		protected int basePrecision;
		protected string baseFormatString = "";

		private static float MinimumRange = 0.1f;

		#region properties

		public virtual long XTicks
		{
			get 
			{
				// With no segments built yet, the left edge is estimated by treating spanSoll as
				// seconds before the reference.
				if (scaleSegments.Count == 0) return reference - (long)(spanSoll * TimeSpan.TicksPerSecond);
				return scaleSegments[scaleSegments.Count-1].xBegin;
			}
		}

		public long YTicks { get { return reference; } }

		public long Reference 
		{ 
			get { return reference; } 
		}
			
		public double ReferenceLength 
		{
			get { return refLength; }
			set { refLength = value; }
		}

		public double SpanSoll
		{
			get { return spanSoll; }
			// Clamped so the span can never drop below MinimumRange, which keeps the log10 and the
			// per-pixel division in CreateDivisions finite.
			set { if (value < MinimumRange) spanSoll = MinimumRange; else spanSoll = value;
			}
		}

		public override double X
		{
			get
			{
				if (scaleSegments.Count == 0) return 0;
				// The length at the left edge of the axis, taken from the leftmost segment.
				return ((LengthScaleSegment)(scaleSegments[scaleSegments.Count - 1])).lengthBegin;
			}
		}
		
		public override double Y
		{
			get { return refLength; }
		}
		
		public long LastPosition { get { return lastPos; } }
		#endregion

		#region constructors
		public SegmentedScaleLength(double span)
		{
			// The scale starts at the current moment, converted to server time, so a new scale
			// shows the newest data.
			reference = GraphManViewPlugin.DefaultHost.TimeSynchronizer.LocalToServer(DateTime.Now.Ticks);
			lastPos = reference;
			refLength = span;
			spanSoll = span;
			lengthPerPixel = 1;
		}
		#endregion

		#region comparison
		public override bool Equals(object o)
		{
			SegmentedScaleLength s = o as SegmentedScaleLength;
			if (object.ReferenceEquals(s, null)) return false;
			// Compares the range and position only; lastPos and the built segments are ignored.
			return s.spanSoll == spanSoll && s.bReverse == bReverse
				&& s.reference == reference && s.refLength == refLength;
		}

		public override bool IsEqualRange(Scale scale)
		{
			SegmentedScaleLength s = scale as SegmentedScaleLength;
			if (object.ReferenceEquals(s, null)) return false;
			return s.spanSoll == spanSoll && s.bReverse == bReverse;
		}
		
		public static bool operator==(SegmentedScaleLength s1, SegmentedScaleLength s2)
		{
			if (object.ReferenceEquals(s1, s2)) return true;
			if (object.ReferenceEquals(s1, null) || object.ReferenceEquals(s2, null)) return false;
			return s1.Equals(s2);
		}

		public static bool operator !=(SegmentedScaleLength s1, SegmentedScaleLength s2)
		{
			return !(s1 == s2);
		}

		public override int GetHashCode()
		{
			// Uses the reference truncated to int, so scales that compare equal, and therefore
			// share a reference, also share a hash.
			return (int)reference;
		}
		#endregion

		public double GetLengthInGap()
		{
			// The length a gap stands for at the current zoom, for example 20 px * 0.5 = 10 length
			// units.
			return SegmentGap * lengthPerPixel;
		}

		/// <summary>
		/// Builds a scale segment that ends at the given pixel and length. pixelRange is the width
		/// the data segment would need from its start up to endLength. If that width reaches pixel
		/// 0, or is negative, the segment fills the rest of the axis and bFull ends the layout.
		/// Example: lengthPerPixel 0.5, endLength 100, BeginVal 80 gives 40 px, so ending at pixel
		/// 500 yields pixelBegin 460 and lengthBegin 80.
		/// </summary>
		protected LengthScaleSegment CreateScaleSegment(long end, double endLength, int pixel, XLengthSegment segment, out bool bFull)
		{
			LengthScaleSegment seg = new LengthScaleSegment();
			seg.xEnd = end;
			seg.lengthEnd = endLength;
			seg.pixelEnd = pixel;
			double pixelRange = segment == null ? axis.pixelRange : (endLength - segment.BeginVal) / lengthPerPixel;
			if (pixelRange >= pixel || pixelRange < 0)
			{
				//Full
				bFull = true;
				seg.pixelBegin = 0;
				seg.lengthBegin = seg.lengthEnd - pixel * lengthPerPixel;
				if (segment == null)
				{
					// Without a data segment there is no length-to-time table, so the start time
					// uses spanSoll as seconds.
					seg.xBegin = end - (long)(spanSoll * TimeSpan.TicksPerSecond);
				}
				else
				{
					seg.xBegin = GetEstimatedTimestampForLength(seg.lengthBegin, segment);
				}
			}
			else
			{
				bFull = false;
				seg.pixelBegin = (int)(pixel - (endLength - segment.BeginVal) / lengthPerPixel);
				seg.lengthBegin = segment.BeginVal;
				seg.xBegin = segment.Begin;
			}
			seg.xSegment = segment;
			return seg;
		}

		internal List<ScaleSegment> GetScaleSegments()
		{
			return scaleSegments;
		}

		/// <summary>
		/// Walks backwards from the segment holding the reference. Each earlier data segment ends
		/// SegmentGap pixels, or 1 pixel when it shows no gap, left of the previous begin. This
		/// continues until a segment reaches pixel 0.
		/// </summary>
		protected void CreateScaleSegments()
		{
			scaleSegments.Clear();
			// A zero-width axis leaves the list empty.
			if (axis.pixelRange <= 0) return;
			bool bFull = false;
			SimpleRingBuffer<XSegment> xSegments = axis.SegmentBuffer;

			int i = GetSegmentIndex(reference, xSegments, false);

			if (i < 0)
			{
				// The reference lies before all data, or there are no data segments, so one blank
				// segment covers the whole axis.
				scaleSegments.Add(CreateScaleSegment(reference, refLength, axis.pixelRange, null, out bFull));
				return;
			}
			LengthScaleSegment cur = CreateScaleSegment(reference, refLength, axis.pixelRange, xSegments[i] as XLengthSegment, out bFull);
			scaleSegments.Add(cur);
			while(!bFull)
			{
				if (i > 0)
				{
					XLengthSegment seg = xSegments[--i] as XLengthSegment;
					cur = CreateScaleSegment(seg.End, seg.EndVal,
						seg.ShowGap ? cur.pixelBegin - SegmentGap : cur.pixelBegin - 1, seg, out bFull);
					scaleSegments.Add(cur);
				}
				else
				{
					// add blank scale segment
					scaleSegments.Add(
						CreateScaleSegment(cur.xBegin - 10000000 * SegmentGap,
						cur.lengthBegin - lengthPerPixel * SegmentGap,
						cur.pixelBegin - SegmentGap, null, out bFull));
				}
			}
		}

		/// <summary>
		/// Searches from the newest segment. It returns the segment containing x, or else the
		/// newest segment that ends before x (with bAlignNext, the one after it). It returns -1
		/// when the buffer is null or x precedes every segment.
		/// </summary>
		private int GetSegmentIndex(long x, SimpleRingBuffer<XSegment> xSegments, bool bAlignNext)
		{
			if (xSegments == null) return -1;

			//align to the first segment containing or greater than x
			for (int i = xSegments.Count - 1; i >= 0; --i)
			{
				XSegment seg = xSegments[i];
				if (seg.Contains(x)) return i;
				
				if (x > seg.End)
				{
					if (bAlignNext && i < xSegments.Count - 1) return i + 1;
					return i;
				}
			}
			return -1;
		}

		/// <summary>
		/// Reads the length channel between the two timestamps. It returns the timestamp of the
		/// last sample whose value, compared as float, is at most length; the read stops at the
		/// first larger value. It falls back to xBegin when there is no channel or no data.
		/// </summary>
		private long InternalGetExactTimestampForLength(double length, long xBegin, long xEnd)
		{
			if (xBegin == xEnd) return xBegin;
			long result = xBegin;
			IChannelData ch = axis.GetLengthData();
			if (ch == null) return result;
			TimeRange tr = new TimeRange(xBegin, xEnd);
			IChannelDataIterator it = ch.Read(ref tr);
			if (it == null) return result;

			float len = (float)length;
			while(!it.IsEob())
			{
				if (it.CurrentValue > len) break;
				if (it.CurrentValue == len)
				{
					result = it.CurrentX;
					break;
				}
				result = it.CurrentX;
				it.NextPoint();
			}
			return result;
		}

		internal long GetExactTimestampForLength(double length, LengthScaleSegment segment)
		{
			if (segment.xSegment == null)
			{
				return InternalGetExactTimestampForLength(length, segment.xBegin, segment.xEnd);
			}

			// Timestamps holds one entry per whole length unit from BeginVal. Example: BeginVal
			// 10, length 13.7 gives position 3, and the channel is searched between entries 3 and
			// 4.
			List<long> timestamps = segment.lengthSegment.Timestamps;
			double absolute = length - segment.lengthSegment.BeginVal;
			int position = (int)(absolute);
			if (position < 0) return segment.xBegin;
			if (position < timestamps.Count)
			{
				if (position < timestamps.Count - 1)
					return InternalGetExactTimestampForLength(length, timestamps[position], timestamps[position + 1]);
				else
					return timestamps[position];

			}
			return segment.xEnd;
		}

		/// <summary>
		/// Same table lookup without reading the channel: it returns the timestamp at the whole
		/// length unit, clamped to the segment's begin or end.
		/// </summary>
		internal long GetEstimatedTimestampForLength(double length, XLengthSegment segment)
		{
			List<long> timestamps = segment.Timestamps;
			double absolute = length - segment.BeginVal;
			int position = (int)(absolute);
			if (position < 0) return segment.Begin;
			if (position < timestamps.Count)
			{
				return timestamps[position];
			}
			return segment.End;
		}

		/// <summary>
		/// Scans from the rightmost segment for the first one whose begin lies at or left of the
		/// pixel. A pixel inside a gap therefore snaps to the end of the earlier segment. Example:
		/// pixelBegin 100, lengthBegin 40, lengthPerPixel 0.5, pixel 130 gives length 55. In
		/// reverse mode the pixels were mirrored by CreateDivisions, so the comparisons flip.
		/// </summary>
		internal bool GetLengthAndTimestampAt(int pixel, out double l, out long x)
		{
			if (bReverse)
			{
				for (int i = 0; i < scaleSegments.Count; ++i)
				{
					var seg = scaleSegments[i] as LengthScaleSegment;
					if (pixel <= seg.pixelBegin)
					{
						if (pixel < seg.pixelEnd)
						{
							l = seg.lengthEnd;
							x = seg.xEnd;
							return true;
						}
						l = seg.lengthBegin + (seg.pixelBegin - pixel) * lengthPerPixel;
						x = GetExactTimestampForLength(l, seg);
						return true;
					}
				}
			}
			else
			{
				for (int i = 0; i < scaleSegments.Count; ++i)
				{
					var seg = scaleSegments[i] as LengthScaleSegment;
					if (pixel >= seg.pixelBegin)
					{
						if (pixel > seg.pixelEnd)
						{
							l = seg.lengthEnd;
							x = seg.xEnd;
							return true;
						}
						l = seg.lengthBegin + (pixel - seg.pixelBegin) * lengthPerPixel;
						x = GetExactTimestampForLength(l, seg);
						return true;
					}
				}
			}
			// The pixel lies left of every segment: it falls back to the left edge and returns
			// false. This indexes the last entry, so it needs at least one segment.
			l = (scaleSegments[scaleSegments.Count - 1] as LengthScaleSegment).lengthBegin;
			x = scaleSegments[scaleSegments.Count - 1].xBegin;
			return false;
		}

		/// <summary>
		/// Same pixel-to-length mapping, but returns the start timestamp of the data segment
		/// instead of searching for the exact timestamp.
		/// </summary>
		internal bool GetLengthAndSegmentBeginAt(int pixel, out double l, out long x)
		{
			if (bReverse)
			{
				for (int i = 0; i < scaleSegments.Count; ++i)
				{
					var seg = scaleSegments[i] as LengthScaleSegment;
					if (pixel <= seg.pixelBegin)
					{
						if (pixel < seg.pixelEnd)
						{
							l = seg.lengthEnd;
							x = seg.lengthSegment == null ? seg.xBegin : seg.lengthSegment.Begin;
							return true;
						}
						l = seg.lengthBegin + (seg.pixelBegin - pixel) * lengthPerPixel;
						x = seg.lengthSegment == null ? seg.xBegin : seg.lengthSegment.Begin;
						return true;
					}
				}
			}
			else
			{
				for (int i = 0; i < scaleSegments.Count; ++i)
				{
					var seg = scaleSegments[i] as LengthScaleSegment;
					if (pixel >= seg.pixelBegin)
					{
						if (pixel > seg.pixelEnd)
						{
							l = seg.lengthEnd;
							x = seg.lengthSegment == null ? seg.xBegin : seg.lengthSegment.Begin;
							return true;
						}
						l = seg.lengthBegin + (pixel - seg.pixelBegin) * lengthPerPixel;
						x = seg.lengthSegment == null ? seg.xBegin : seg.lengthSegment.Begin;
						return true;
					}
				}
			}
			l = (scaleSegments[scaleSegments.Count - 1] as LengthScaleSegment).lengthBegin;
			x = scaleSegments[scaleSegments.Count - 1].xBegin;
			return false;
		}
		#region drawing
		public override Scale.Division[] CreateDivisions(Axis axis, int pixelRange, out int iStart, out double tickPercentage)
		{
			this.axis = axis as PlrLengthAxis;
			bReverse = axis.Reverse;

			if (pixelRange == 0)
			{
				iStart = 0;
				tickPercentage = 0;
				return new Division[0];
			}

			// Must be set before CreateScaleSegments, which converts lengths to pixels with it.
			lengthPerPixel = spanSoll / pixelRange;

			CreateScaleSegments();

			List<Division> divs = new List<Division>();
			double tickSpan = 1;
			//calculate best fitting tick distribution
			{
				double range = spanSoll;	// whole range
				// Example: spanSoll 37 gives iDec 1 and mantissa 3.7, so tickSpan is 10 * 0.5 = 5 and
				// the precision is 0. spanSoll 0.2 gives iDec -1 and mantissa 2, so tickSpan is 0.1 *
				// 0.25 = 0.025 and the precision is 3.
				int iDec = (int)Math.Floor(Math.Log10(range));		// magnitude of range
				double mantissa = range / Math.Pow(10, iDec);	// part of range before magnitude
				tickSpan *= range / mantissa;	//value of one tick
				int basePrecision = 1 - iDec;	//value needed to get one significant figure behind point
				if (mantissa <= 1.25)
					tickSpan *= .1;
				else if (mantissa < 2.5)
				{
					tickSpan *= .25;
					basePrecision++;
				}
				else if (mantissa < 6)
					tickSpan *= .5;
				else
				{
					basePrecision--;
				}
				basePrecision = Math.Max(0, basePrecision);
				tickPercentage = tickSpan / range;
				this.basePrecision = basePrecision;
				// The doubled braces survive the first Format, giving a pattern such as "{0:f3}"
				// plus the unit, which FormatValue reuses later with extra precision.
				baseFormatString = "{{0:f{0}}} " + this.axis.Config.LengthUnit;
				string format = string.Format(baseFormatString, basePrecision);
				foreach (LengthScaleSegment segment in scaleSegments)
				{
					double lEnd = segment.lengthEnd;
					// Ticks start at the largest multiple of tickSpan not above the segment's end
					// and step down to its begin. Each is placed by pixel distance from pixelEnd.
					double div = tickSpan * Math.Floor(segment.lengthEnd / tickSpan);
					while (div >= segment.lengthBegin)
					{
						double l = (int)(segment.pixelEnd - (lEnd - div) / lengthPerPixel);

						int pix = bReverse ? (int)(pixelRange - l) : (int)l;
						string text = string.Format(format, div);
						divs.Add(new Division(pix, TextFormatter.RemoveZeros(text)));
						div -= tickSpan;
					}
					// The segment pixels are mirrored only after the ticks are placed, so later
					// pixel lookups in reverse mode work in screen coordinates.
					if (bReverse)
					{
						segment.pixelBegin = pixelRange - segment.pixelBegin;
						segment.pixelEnd = pixelRange- segment.pixelEnd;
					}
				}
			}



			if (tickSpan != 0)
				iStart = (int)Math.Ceiling(refLength / tickSpan);
			else
				iStart = 0;

			return divs.ToArray();
		}
		#endregion

		#region dragging and zooming
		/// <summary>
		/// Moves the reference. If the old and new reference lie in the same data segment, it
		/// returns the shift in whole pixels. refLength then advances by exactly that many pixels,
		/// so rounding doesn't drift: a difference of 3.3 at 0.5 per pixel gives 6 and adds 3.0.
		/// Otherwise it returns -pixelRange.
		/// </summary>
		public int SetReference(PlrLengthAxis axis, long newRef, double newRefLength)
		{
			this.axis = axis;
			SimpleRingBuffer<XSegment> xSegments = axis.SegmentBuffer;
			
			int i = GetSegmentIndex(newRef, xSegments, false);

			if (i >= 0)
			{
				XLengthSegment seg = xSegments[i] as XLengthSegment;
				// Is newRef's segment the same?
				if (seg.Contains(newRef) && seg.Contains(reference))
				{
					//Return distance difference
					double lengthDiff = newRefLength - refLength;
					int result = (int)(lengthDiff / lengthPerPixel);
					refLength += (result * lengthPerPixel);
					reference = newRef;
					return result;
				}

				if (!seg.Contains(newRef))
				{
					// Past the newest segment: a finished segment clamps the reference to its end.
					if (i == xSegments.Count - 1)
					{
						if (seg.Finished)
						{
							newRef = seg.End;
							newRefLength = seg.EndVal;

							// Already at that end, so there is nothing to move.
							if (newRefLength == refLength) return 0;

							if (newRefLength > refLength && seg.Contains(reference))
							{
								//Return distance difference
								double lengthDiff = newRefLength - refLength;
								int result = (int)(lengthDiff / lengthPerPixel);
								refLength += (result * lengthPerPixel);
								reference = newRef;
								return result;
							}
						}
					}
					else if(newRef > reference)
					{
						// A reference inside a gap snaps forward to the next segment's begin, or
						// backward to the found segment's end.
						seg = xSegments[i + 1] as XLengthSegment;
						newRef = seg.Begin;
						newRefLength = seg.BeginVal;
					}
					else
					{
						newRef = seg.End;
						newRefLength = seg.EndVal;
					}
				}
			}
			reference = newRef;
			refLength = newRefLength;
			return -axis.pixelRange;
		}


		/// <summary>
		/// Moves only the timestamp; lengths stay unchanged until the next CreateDivisions.
		/// </summary>
		public void UpdateTimeReference(long newRef)
		{
			reference = newRef;
			if (scaleSegments.Count > 0)
			{
				scaleSegments[0].xEnd = newRef;
			}
		}

		public void UpdateLastPosition(long lastPos)
		{
			this.lastPos = lastPos;
		}

		public override bool Drag(int delta, int pixelRange)
		{
			if (bReverse) delta *= -1;

			// Converts the pixel delta to length. Example: delta 50, spanSoll 40, 400 px gives 5.
			double drag = (delta * spanSoll) / pixelRange;
			long refAtPixel;
			double lengthAtPixel;

			// we go into the part that we don't know/see the future yet 
			if (drag > 0)
			{
				// Takes the new reference from the current pixel mapping, at pixel pixelRange -
				// delta, or delta when mirrored.
				GetLengthAndTimestampAt(bReverse ? delta : pixelRange - delta, out lengthAtPixel, out refAtPixel);
				SetReference(axis, refAtPixel, lengthAtPixel);
				lastPos = reference;
				return true;
			}
			// else we are dragging to the past of the data that we have
			{
				int iSegment = GetSegmentIndex(reference, axis.SegmentBuffer, false);
				if (iSegment < 0)
				{
					SetReference(axis, reference, refLength - drag);
					lastPos = reference;
					return true;
				}

				XLengthSegment seg = axis.SegmentBuffer[iSegment] as XLengthSegment;
				// A negative drag raises the reference length. While it stays inside the current
				// segment, the table gives the timestamp.
				double newLength = refLength - drag;
                if (newLength <= seg.EndVal)
				{
					long newRef = GetEstimatedTimestampForLength(newLength, seg); 
					SetReference(axis, newRef, newLength);
					lastPos = reference;
					return true;
				}
				else iSegment++;
				for (; iSegment < axis.SegmentBuffer.Count; ++iSegment)
				{
					// Subtracts the previous segment's end length and, where a gap is shown, the
					// gap's length before comparing against the next segment.
					newLength -= seg.EndVal; // -(lengthEnd - lengthBegin) -> becomes beginlength at the end
					if (seg.ShowGap)
					{
						newLength -= SegmentGap * lengthPerPixel;
					}
					seg = axis.SegmentBuffer[iSegment] as XLengthSegment;
					if (newLength <= seg.BeginVal)
					{
						SetReference(axis, seg.Begin, seg.BeginVal);
						lastPos = reference;
						return true;
					}
					else if (newLength <= seg.EndVal)
					{
						long newRef = GetEstimatedTimestampForLength(newLength,seg);
						SetReference(axis, newRef, newLength);
						lastPos = reference;
						return true;
					}
				}
				// the range is now too great for our data. plot the req reference.
				SetReference(axis, seg.End, seg.EndVal);
				lastPos = reference;
			}
			return true;
		}

		public override void Zoom(double delta)
		{
			// Each unit of delta changes the span by 3%, for example 100 to 103. The span is
			// clamped afterwards.
			double deltaSpan = delta * 0.03 * spanSoll;
			spanSoll += deltaSpan;
			if (spanSoll < MinimumRange) { deltaSpan += MinimumRange - spanSoll; spanSoll = MinimumRange; }
			if (axis.Config.LengthScrollMode != PlrLengthScrollMode.Scroll)
				refLength += deltaSpan;
		}

		public override Scale Zoom(double from, double to)
		{
			// from and to are fractions of the axis width; the new span is that fraction of the
			// old one, for example 0.25 to 0.75 halves it.
			spanSoll = (to - from) * spanSoll;
			if (spanSoll < MinimumRange) spanSoll = MinimumRange;
			double newX = to * axis.pixelRange;

			// Looks up the new right edge through the segments of the old layout, before any
			// rebuild, and writes it straight into refLength and reference.
			GetLengthAndTimestampAt((int)(bReverse ? axis.pixelRange - newX : newX), out refLength, out reference);
			lastPos = reference;
			return this;
		}
		#endregion
		#region duplication

		public override Scale Clone()
		{
			// The constructor reads the current time, and that value is then overwritten.
			// Recomputing the divisions gives the clone its own segment list and lengthPerPixel.
			SegmentedScaleLength clone = new SegmentedScaleLength(spanSoll);
			clone.reference = reference;
			clone.lastPos = lastPos;
			clone.refLength = refLength;
			clone.bReverse = bReverse;
			if (axis != null)
			{
				int iStart;
				double tickpct;
				clone.CreateDivisions(axis, axis.pixelRange, out iStart, out tickpct);
			}

			return clone;
		}
		#endregion

		public override string FormatValue(double value, int extraPrecision)
		{
			// Before the first CreateDivisions no format exists, so the base formatting is used.
			if (string.IsNullOrEmpty(baseFormatString))
				return base.FormatValue(value, extraPrecision);
			else
			{
				string ff = string.Format(baseFormatString, basePrecision + extraPrecision);
				return string.Format(ff, value);
			}
		}

		public override void SaveToXml(System.Xml.XmlTextWriter xmlOut)
		{
			// Only the span is stored; the reference is reset to the current time when loading.
			XmlHelper.AddElement(xmlOut, "LengthRange", spanSoll);
		}

		public static SegmentedScaleLength LoadFromXml(System.Xml.XmlNode axisNode)
		{
			double spanSoll = XmlHelper.LoadElementDouble(axisNode, "LengthRange", Preferences.PlrXAxis.LengthRange.DefaultValue);
			return new SegmentedScaleLength(spanSoll);
		}
    }
}
