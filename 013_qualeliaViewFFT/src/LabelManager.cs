/*
 * Keeps the chart's value labels in step with a list of settings, lays them out along the base
 * axis, and paints them. ApplySettings matches existing labels to settings by id, removes labels
 * with no match and creates labels for new settings. CalcPaintData then runs a fixed sequence:
 * measure and filter the visible labels, clamp them into the axis range, group labels that
 * overlap, stack each group into rows, turn the geometry for a vertical base, and move groups off
 * the legend. Paint only reads the rText, pStart and pEnd values that this sequence writes, so
 * CalcPaintData must run again after any label or axis change. SaveToXml and LoadFromXml write and
 * read the settings as XML.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Linq;
using System.Xml;
using qualelia.Logging;
using qualelia.View.Utility;

namespace qualelia.View.FFT
{
	internal class LabelManager
	{
		#region Member vars

		/// <summary>
		/// Pixels left between stacked rows of label boxes.
		/// </summary>
		private const int GAP = 2;

		private Manager manager;
		private List<Label> labels;
		/// <summary>
		/// Subset of labels whose ShowAxis is set; ApplySettings and HideAxis rebuild it.
		/// </summary>
		private List<Label> axisLabels;
		/// <summary>
		/// Rebuilt by UpdateVisibility on each layout pass and sorted by the left edge of each box.
		/// </summary>
		private List<Label> visLabels;
		private StringFormat textFormat;
		#endregion

		public LabelManager(Manager manager)
		{
			this.manager = manager;
			this.labels = new List<Label>();
			axisLabels = new List<Label>();
			visLabels = new List<Label>();

			// Text is centred in its measured box and never wrapped or trimmed.
			textFormat = new StringFormat();
			textFormat.Trimming = StringTrimming.None;
			textFormat.Alignment = StringAlignment.Center;
			textFormat.LineAlignment = StringAlignment.Center;
			textFormat.FormatFlags = StringFormatFlags.NoWrap;
		}

		public void Dispose(qualelia.View.Utility.DelayProvider provider)
		{
			foreach (Label lbl in labels)
				lbl.Dispose(provider);
		}

		#region interface
		public List<LabelSettings> CreateSettings()
		{
			List<LabelSettings> settingsList = new List<LabelSettings>(labels.Count);
			foreach (Label lbl in labels)
				settingsList.Add(lbl.SettingsClone());
			return settingsList;
		}
		/// <summary>
		/// Returns the smallest non-negative id that no label uses, for example 1 when the ids are
		/// {0,2}. If 0 to Count-1 are all taken it returns Count.
		/// </summary>
		int NewId()
		{
			for (int i = 0; i < labels.Count; i++)
			{
				if (null == labels.Find(l => l.Id == i))
					return i;
			}
			return labels.Count;
		}
		/// <summary>
		/// Settings are matched to labels by id. Changing an existing label does not set the action
		/// flags or raise the change event; only an added or removed label does.
		/// </summary>
		public void ApplySettings(List<LabelSettings> settingsList, qualelia.View.Utility.DelayProvider provider, SettingsActions actions)
		{
			List<Label> deletedLabels = new List<Label>();
			List<LabelSettings> handled = new List<LabelSettings>();
			foreach (Label lbl in labels)
			{
				LabelSettings ls = settingsList.Find(s=>s.id == lbl.Id);
				if (ls == null)
					deletedLabels.Add(lbl);
				else
				{
					handled.Add(ls);
					lbl.ApplySettings(ls, provider);
				}
			}

			foreach (Label lbl in deletedLabels)
			{
				labels.Remove(lbl);
				lbl.Dispose(provider);
			}

			// Contains compares references. If two settings share an id, only the first is
			// matched, and the second becomes a new label with a new id.
			List<LabelSettings> unhandled = settingsList.FindAll(s => !handled.Contains(s));
			foreach (LabelSettings ls in unhandled)
			{
                // Overwrites the id in the caller's settings object. Each new label is added
                // before the next NewId call, so ids stay distinct.
                ls.id = NewId();
				labels.Add(new Label(ls, provider));
			}

			axisLabels = labels.FindAll(l => l.ShowAxis);

			if (deletedLabels.Count > 0 || unhandled.Count > 0)
			{
				actions.calcPaintData = true;
				actions.invalidateChart = true;
				manager.View.FireLabelsChanged();
			}
		}

		
		public void AdvanceTime(long timeRef)
		{
			if (!manager.Paused)
				foreach (Label l in labels)
					l.Advance(timeRef);
		}
		/// <summary>
		/// The index counts positions in AxisLabels, not in all labels, and the rebuilt list shifts
		/// later indexes down by one.
		/// </summary>
		public void HideAxis(int index)
		{
			axisLabels[index].HideAxis();
			axisLabels = labels.FindAll(l => l.ShowAxis);
		}
		public List<Label> AxisLabels
		{
			get
			{
				return axisLabels;
			}
		}
		public List<Label> VisibleLabels
		{
			get
			{
				return visLabels;
			}
		}

		public void GetChannels(List<string> channels)
		{
			foreach (Label l in labels)
			{
				string id = l.ChannelId;
				if (!string.IsNullOrEmpty(id))
					channels.Add(id);
			}
		}
		public void FillObserverData(ObserverData oData)
		{
			//can not use ObserverLabels here because data is needed at alle times (incl. the labels are not visible because of hiding)
			oData.labelIds = new List<int>(labels.Count);
			oData.labelValues = new List<double>(labels.Count);
			foreach (Label l in labels)
			{
				oData.labelIds.Add(l.Id);
				oData.labelValues.Add(l.CurrentValue);
			}
		}
		public List<ObserverLabel> ObserverLabels
		{
			get
			{
				List<ObserverLabel> oLbls = new List<ObserverLabel>(labels.Count);
				foreach (Label l in labels)
					oLbls.Add(new ObserverLabel(l.Id, l.Text));
				return oLbls;
			}
		}
		#endregion

		#region calculations

		/// <summary>
		/// Sorting by left edge lets GetNonOverlapGroups find groups in one pass.
		/// </summary>
		int FirstCompare(Label l1, Label l2)
		{
			return l1.rText.X.CompareTo(l2.rText.X);
		}

		void UpdateVisibility(Graphics gfx)
		{
			visLabels.Clear();
			AxisBase babs  = manager.AbManager.BaseAxis;
			AxisControl vabs = manager.AcManager.ValueAxes[0].Control;
			int pMax = vabs.PixelPastMax(-5);
			int pMin = vabs.PixelMin;
			int maxHeight = 0;

			// Every text is measured first so that all boxes share the tallest height and rows
			// stack evenly.
			foreach (Label l in labels)
			{
				l.rText.Size = Utility.MeasureText(gfx,l.Text,manager.Res.fontLabel);
				maxHeight = System.Math.Max(maxHeight, l.rText.Height);
			}

			foreach (Label l in labels)
			{
				int min = babs.Control.PixelMin;
				int max = babs.Control.PixelMax;
				int pos = babs.CurrentScale.TransformToPixel(l.CurrentValue);

				// The visible range is half-open, [lo, hi), whichever way the axis runs.
				if (pos < System.Math.Min(min,max) || pos >= System.Math.Max(min,max))
					continue;

				visLabels.Add(l);
				l.pEnd = new Point(pos,pMin);
				l.pStart = new Point(pos,pMax);
				// The box is centred on the label's pixel position, with its top at pMax.
				// Coordinates are built as if the base were horizontal; ApplyLayout transposes
				// them for a vertical base.
				l.rText = new Rectangle(pos - l.rText.Width/2,pMax,l.rText.Width,maxHeight);
			}
			visLabels.Sort(FirstCompare);
		}

		/// <summary>
		/// Puts the widest label first; on equal width, the lower previous row goes first, so
		/// labels tend to keep their rows.
		/// </summary>
		int SecondCompare(Label l1, Label l2)
		{
			int c1 = -l1.rText.Width.CompareTo(l2.rText.Width);
			if (c1 == 0)
				return l1.prevRow.CompareTo(l2.prevRow);
			return c1;
		}
		/// <summary>
		/// Example: lo=10, hi=200, width 40, X=180 gives Right 220 &gt;= 200, so X becomes 160.
		/// </summary>
		void ForceInChart()
		{
			int min = manager.AbManager.BaseAxis.Control.PixelMin;
			int max = manager.AbManager.BaseAxis.Control.PixelMax;
			int lo = System.Math.Min(min,max);
			int hi = System.Math.Max(min,max);
			foreach (Label l in visLabels)
			{
				if (l.rText.X < lo)
					l.rText.X = lo;
				else if (l.rText.Right >= hi)
					l.rText.X = hi - l.rText.Width;
			}
		}
		/// <summary>
		/// A group grows while the next box starts at or before the group's largest right edge, so
		/// boxes that only touch count as overlapping. Boxes [0,30], [25,50] and [60,80] give the
		/// groups {1,2} and {3}.
		/// </summary>
		List<List<Label>> GetNonOverlapGroups()
		{
			int pVis = 0;
			int maxX = -1;
			List<List<Label>> groups = new List<List<Label>>();
			while (pVis < visLabels.Count)
			{
				List<Label> grp = new List<Label>(2);
				maxX = visLabels[pVis].rText.Right;
				grp.Add(visLabels[pVis++]);
				while (pVis < visLabels.Count && visLabels[pVis].rText.X <= maxX)
				{
					maxX = System.Math.Max(maxX,visLabels[pVis].rText.Right);
					grp.Add(visLabels[pVis++]);
				}
				groups.Add(grp);
			}
			foreach (List<Label> grp in groups)
				grp.Sort(SecondCompare);
			return groups;
		}
		/// <summary>
		/// Each point holds a box's Left in X and its Right in Y. The first row with no interval
		/// that intersects the label is returned. RemoveOverlap appends an empty row before each
		/// call, so a row is always found there.
		/// </summary>
		int FindRow(List<List<Point>> rowFill, Label lbl)
		{
			for (int i=0; i<rowFill.Count;i++)
			{
				List<Point> row = rowFill[i];
				if (row.FindIndex(p=>p.X <= lbl.rText.Right && p.Y >= lbl.rText.Left) == -1)
					return i;
			}
			return 0;
		}
		/// <summary>
		/// Each label is moved by row*(height+GAP), for example 2*(14+2)=32 pixels. sum picks the
		/// direction, and pStart moves by the same amount so the line still reaches the box.
		/// </summary>
		void RemoveOverlap(List<List<Label>> groups, bool sum)
		{
			foreach (List<Label> grp in groups)
			{
				List<List<Point>> rowFill = new List<List<Point>>(grp.Count);

				foreach (Label lbl in grp)
				{
					rowFill.Add(new List<Point>(2));
					int row = FindRow(rowFill,lbl);
					int height = row*(lbl.rText.Height + GAP);
					lbl.prevRow = row;
					lbl.rText.Y += sum? height: -height;
					lbl.pStart.Y += sum? height: -height;
					rowFill[row].Add(new Point(lbl.rText.Left,lbl.rText.Right));
				}
			}
		}
		/// <summary>
		/// For a horizontal base, the line start moves to the box edge nearest the chart. When
		/// flipped, the box moves by its height to the other side. For a vertical base, the X and Y
		/// of every point and of the rectangle are swapped.
		/// </summary>
		void ApplyLayout(bool horBase, bool vFlipped)
		{
			foreach (Label lbl in visLabels)
			{
				if (horBase)
				{
					lbl.pStart.Y += vFlipped? -lbl.rText.Height: lbl.rText.Height;
					lbl.rText.Y += vFlipped? -lbl.rText.Height: 0;
				}
				else
				{
					lbl.pEnd = new Point(lbl.pEnd.Y,lbl.pEnd.X);
					lbl.pStart = new Point(lbl.pStart.Y + (vFlipped? lbl.rText.Height: -lbl.rText.Height),lbl.pStart.X);
					lbl.rText = new Rectangle(lbl.rText.Y + (vFlipped? 0: -lbl.rText.Height),lbl.rText.X,lbl.rText.Height,lbl.rText.Width);
				}
			}
		}
		/// <summary>
		/// The legend bounds are shifted back by the front-plane offset because Paint applies that
		/// offset. A whole group moves beside the legend, and prevRow keeps its row order.
		/// </summary>
		void ForceOutsideLegend(List<List<Label>> groups, bool horBase, bool vFlipped)
		{
			if (manager.Legend.Visible)
			{
				Rectangle rLegend = manager.Legend.Bounds;
				LayoutManager lManager = manager.LayoutManager;
				if (lManager.PlaneCount > 1)
				{
					Size offset = lManager.FrontPlaneOffset;
					rLegend.Offset(-offset.Width,-offset.Height);
				}
				foreach (List<Label> grp in groups)
				{
					if (grp.Exists(lbl=>lbl.rText.IntersectsWith(rLegend)))
					{
						foreach (Label lbl in grp)
						{
							if (horBase)
							{
								lbl.rText.Y = vFlipped? rLegend.Top - (lbl.prevRow+1)*(lbl.rText.Height + GAP)
											  : rLegend.Bottom + lbl.prevRow*(lbl.rText.Height + GAP);
								lbl.pStart.Y = lbl.rText.Y + (vFlipped? 0: lbl.rText.Height);
							}
							else
							{
								lbl.rText.X = vFlipped? rLegend.Right + lbl.prevRow*(lbl.rText.Width + GAP)
											  : rLegend.Left - (lbl.prevRow+1)*(lbl.rText.Width + GAP);
								lbl.pStart.X = lbl.rText.X + (vFlipped? lbl.rText.Width: 0);
							}
						}
					}
				}
			}
		}

		public void CalcPaintData()
		{
			CalcPaintData(null);
		}
		/// <summary>
		/// gfx may be null when the parameterless overload is used; it is handed straight to
		/// MeasureText.
		/// </summary>
		public void CalcPaintData(Graphics gfx)
		{
			if (manager.AcManager.Curves.Count <= 0)
				return;
			bool vFlipped = manager.LayoutManager.ValueFlipped;
			bool horBase = manager.LayoutManager.BaseAlign == Alignment.Horizontal;
			UpdateVisibility(gfx);
			ForceInChart();
			List<List<Label>> groups = GetNonOverlapGroups();
			// Rows stack with a positive offset only when exactly one of horBase and vFlipped is
			// true.
			RemoveOverlap(groups, horBase ^ vFlipped);
			ApplyLayout(horBase, vFlipped);
			ForceOutsideLegend(groups,horBase, vFlipped);
		}
		#endregion

		#region paint
		public void Paint(Graphics gfx)
		{
			// The current transform is kept so it can be restored and disposed at the end.
			Matrix mat = gfx.Transform;
			bool horBase = manager.LayoutManager.BaseAlign == Alignment.Horizontal;

			SizeF offset = (SizeF)manager.LayoutManager.FrontPlaneOffset;
			gfx.TranslateTransform(offset.Width,offset.Height);

			Brush bBrush = manager.ResManager.ManagedBrush(manager.Res.backColor,false);
			Brush fBrush = manager.ResManager.ManagedBrush(manager.Res.foreColor,false);
			Pen	  fPen	 = manager.ResManager.ManagedPen(manager.Res.foreColor);
			DashStyle dsOld = fPen.DashStyle;
			// The pen is fetched from the resource manager, so its dash style is put back after
			// the lines are drawn.
			fPen.DashStyle = DashStyle.DashDot;
			foreach (Label lbl in visLabels)
			{
				gfx.DrawLine(fPen, lbl.pStart, lbl.pEnd);
			}

			fPen.DashStyle = dsOld;
			foreach (Label lbl in visLabels)
			{
				if (horBase)
				{
					gfx.FillRectangle(bBrush, lbl.rText);
					gfx.DrawRectangle(fPen,lbl.rText);
					gfx.DrawString(lbl.Text,manager.Res.fontLabel,fBrush,lbl.rText, textFormat);
				}
				else
				{
					gfx.FillRectangle(bBrush, lbl.rText);
					gfx.DrawRectangle(fPen,lbl.rText);
				}
			}

			// Vertical text is drawn afterwards, rotated 90 degrees about the top-right corner of
			// each box. The layout rectangle uses the box's swapped width and height so the text
			// runs along the long side.
			if (!horBase)
			{
				Matrix newMat;
				Matrix oldMat = gfx.Transform;
				foreach (Label lbl in visLabels)
				{
					newMat = oldMat.Clone();
					newMat.Translate(lbl.rText.Right,lbl.rText.Top);
					newMat.Rotate(90.0f);
					gfx.Transform = newMat;
					gfx.DrawString(lbl.Text, manager.Res.fontLabel,fBrush,new RectangleF(0,0,lbl.rText.Height,lbl.rText.Width),textFormat);
					newMat.Dispose();
				}
				oldMat.Dispose();
			}

			gfx.Transform = mat;
			mat.Dispose();
		}
		#endregion
		
		#region XML
		public void SaveToXml(XmlTextWriter xmlOut)
		{
			xmlOut.WriteStartElement("Labels");
			foreach (Label l in labels)
				l.SaveToXml(xmlOut);
			xmlOut.WriteEndElement();
		}

		/// <summary>
		/// Returns an empty list when there is no Labels element; only direct Label children are
		/// read.
		/// </summary>
		public static List<LabelSettings> LoadFromXml(XmlNode node)
		{
			List<LabelSettings> settingsList = new List<LabelSettings>();
			node = node["Labels"];
			if (node != null)
			{
				XmlNodeList nl = node.SelectNodes("child::Label");
				foreach (XmlNode n in nl)
					settingsList.Add(LabelSettings.LoadFromXml(n));
			}
			return settingsList;
		}
		#endregion
	}
}
