/*
 * Shows one row per curve of a ScopeManager in a read-only DataGridView, with fixed Trig and Tree
 * columns, a Signal name column and value columns that show the curve values at the two base
 * markers, the marker positions themselves, or the value-axis readings of the two value markers.
 * UpdateGridSource rebuilds the BindingList from AxisCurveManager.Curves, so row i always maps to
 * gridSource[i].Curve. Marker updates only set flags and start a 125 ms timer, whose tick formats
 * the numbers and invalidates the changed cells. grid_CellPainting draws every body cell itself
 * and is reused by Print with a shared printing flag. Mouse handlers drag the trigger to another
 * curve or move a signal through AxisCurveManager.Swap.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Drawing;
using System.Threading;
using System.Globalization;
using qualelia;
using qualelia.Utility;
using qualelia.View.Utility;
using System.Xml;
using System.ComponentModel;
using System.Drawing.Text;

namespace qualelia.View.selleTro
{
	internal class ScopeSignalGrid : IDisposable
	{
		private ScopeManager manager;
		private DataGridView grid;
		private DataGridViewTextBoxColumn columnTrig;
		private DataGridViewTextBoxColumn columnTree;
		private DataGridViewTextBoxColumn columnSignal;
		private DataGridViewTextBoxColumn columnFX1;
		private DataGridViewTextBoxColumn columnFX2;
		private DataGridViewTextBoxColumn columnDFX;
		private DataGridViewTextBoxColumn columnY1;
		private DataGridViewTextBoxColumn columnY2;
		private DataGridViewTextBoxColumn columnDY;
		private DataGridViewTextBoxColumn columnX1;
		private DataGridViewTextBoxColumn columnX2;
		private DataGridViewTextBoxColumn columnDX;
		/// <summary>
		/// Row source bound to the grid; its order follows AxisCurveManager.Curves, and every
		/// handler indexes it with grid row indices.
		/// </summary>
		private BindingList<ScopeGridItem> gridSource;

		/// <summary>
		/// Coalesces frequent marker-move requests: the Update*MarkerValues methods only set the
		/// flags below and start this timer, and the tick does the formatting work.
		/// </summary>
		private System.Windows.Forms.Timer markerValueTimer;
		private bool updateBaseMarkers;
		private bool updateValueMarkers;

		/// <summary>
		/// 1 while the trigger marker is being dragged in the Trig column, 2 while a signal row is
		/// being dragged, and -1 after a left button release.
		/// </summary>
		private int mouseState;
		private DragImage dragImage;
		/// <summary>
		/// True when the pointer is above the middle of the hovered row during a signal drag; it
		/// picks the drop indicator direction and is passed to Swap.
		/// </summary>
		private bool inUpperRowHalf;

		private Pen gridPen;
		private Pen forePen;
		private Brush backBrush;

		/// <summary>
		/// Set only for the duration of Print so grid_CellPainting skips backgrounds, hover markers
		/// and cell borders, which Print draws itself.
		/// </summary>
		private bool printing;

		private ContextMenuStrip contextMenu;

		public Control Control
		{
			get
			{
				return grid;
			}
		}

		/// <summary>
		/// Header height plus one extra row beyond RowCount; e.g. a 20 px header, 17 px rows and 3
		/// curves give 20 + 17 * 4 = 88.
		/// </summary>
		public int CalcDesiredHeight()
		{
			return grid.ColumnHeadersHeight + grid.RowTemplate.Height * (grid.RowCount + 1);
		}

		/// <summary>
		/// Shared setup for the nine value columns: each gets fill weight 0.1 against Signal's 0.3,
		/// so with six value columns shown Signal receives 0.3 / 0.9, a third of the fill width.
		/// </summary>
		private void SetColumnProperties(DataGridViewTextBoxColumn col)
		{
			col.ReadOnly = true;
			col.Resizable = DataGridViewTriState.True;
			col.SortMode = DataGridViewColumnSortMode.NotSortable;
			col.AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;

			col.FillWeight = 0.1f;
			col.MinimumWidth = 30;
			col.Width = 60;
		}

		/// <summary>
		/// Row indices for drag and context menu state, -1 when no row: oldRowIndex is the row
		/// pressed, newRowIndex the row currently hovered or right-clicked.
		/// </summary>
		private int oldRowIndex = -1;
		private int newRowIndex = -1;
		public ScopeSignalGrid(ScopeManager manager)
		{
			this.manager = manager;

			// 125 ms is the shortest gap between two recalculations of marker values while markers
			// are moving.
			markerValueTimer = new System.Windows.Forms.Timer();
			markerValueTimer.Interval = 125;
			markerValueTimer.Tick += new EventHandler(markerValueTimer_Tick);
			#region columns
			// Trig and Tree are fixed 17 px columns without Fill mode, so they keep their width
			// while the others share the remaining space.
			columnTrig = new DataGridViewTextBoxColumn();
			columnTrig.DataPropertyName = "Trig";
			columnTrig.HeaderText = "";
			columnTrig.ReadOnly = true;
			columnTrig.SortMode = DataGridViewColumnSortMode.NotSortable;
			columnTrig.Resizable = DataGridViewTriState.False;
			columnTrig.MinimumWidth = 17;
			columnTrig.Width = 17;

			columnTree = new DataGridViewTextBoxColumn();
			columnTree.DataPropertyName = "Tree";
			columnTree.HeaderText = "";
			columnTree.ReadOnly = true;
			columnTree.SortMode = DataGridViewColumnSortMode.NotSortable;
			columnTree.Resizable = DataGridViewTriState.False;
			columnTree.MinimumWidth = 17;
			columnTree.Width = 17;

			columnSignal = new DataGridViewTextBoxColumn();
			columnSignal.DataPropertyName = "Signal";
			columnSignal.ReadOnly = true;
			columnSignal.Resizable = DataGridViewTriState.True;
			columnSignal.HeaderText = qualelia.View.selleTro.Properties.Resources.Signal;
			columnSignal.SortMode = DataGridViewColumnSortMode.NotSortable;
			columnSignal.AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;
			columnSignal.FillWeight = 0.3f;
			columnSignal.MinimumWidth = 50;

			columnFX1 = new DataGridViewTextBoxColumn();
			columnFX1.DataPropertyName = "FX1";
			columnFX1.HeaderText = "f(X1)";
			SetColumnProperties(columnFX1);

			columnFX2 = new DataGridViewTextBoxColumn();
			columnFX2.DataPropertyName = "FX2";
			columnFX2.HeaderText = "f(X2)";
			SetColumnProperties(columnFX2);

			columnDFX = new DataGridViewTextBoxColumn();
			columnDFX.DataPropertyName = "DFX";
			columnDFX.HeaderText = "\u0394f(X)";
			SetColumnProperties(columnDFX);

			columnX1 = new DataGridViewTextBoxColumn();
			columnX1.DataPropertyName = "X1";
			columnX1.HeaderText = "X1";
			SetColumnProperties(columnX1);

			columnX2 = new DataGridViewTextBoxColumn();
			columnX2.DataPropertyName = "X2";
			columnX2.HeaderText = "X2";
			SetColumnProperties(columnX2);

			columnDX = new DataGridViewTextBoxColumn();
			columnDX.DataPropertyName = "DX";
			columnDX.HeaderText = "\u0394X";
			SetColumnProperties(columnDX);

			columnY1 = new DataGridViewTextBoxColumn();
			columnY1.DataPropertyName = "Y1";
			columnY1.HeaderText = "Y1";
			SetColumnProperties(columnY1);

			columnY2 = new DataGridViewTextBoxColumn();
			columnY2.DataPropertyName = "Y2";
			columnY2.HeaderText = "Y2";
			SetColumnProperties(columnY2);

			columnDY = new DataGridViewTextBoxColumn();
			columnDY.DataPropertyName = "DY";
			columnDY.HeaderText = "\u0394Y";
			SetColumnProperties(columnDY);
			#endregion
			// AutoGenerateColumns is off so only the columns built above appear, bound to
			// ScopeGridItem properties through their DataPropertyName.
			grid = new DataGridView();
			grid.AutoGenerateColumns = false;
			grid.RowHeadersVisible = false;
			grid.CausesValidation = false;
			grid.ShowCellToolTips = true;
			grid.ShowCellErrors = false;
			grid.ShowRowErrors = false;
			grid.MultiSelect = false;
			grid.ReadOnly = true;
			grid.AllowUserToAddRows = false;
			grid.AllowUserToResizeRows = false;
			grid.AllowUserToDeleteRows = false;
			grid.AllowUserToOrderColumns = false;
			grid.AllowUserToResizeColumns = true;
			grid.EditMode = DataGridViewEditMode.EditProgrammatically;
			grid.ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.AutoSize;

			// Values use a monospaced font so numbers line up; the row height is derived from this
			// font plus 4 px of padding.
			grid.Font = new Font("Courier New", 8.0f, FontStyle.Regular);
			grid.AutoSizeRowsMode = DataGridViewAutoSizeRowsMode.None;
			grid.RowTemplate.Height = grid.Font.Height + 4;

			grid.ScrollBars = ScrollBars.Vertical;

			// Visibility is set before the columns are added, so the grid starts with only the
			// columns matching the current marker settings.
			UpdateColumnVisibility();
			UpdateColors();

			grid.Columns.AddRange(new DataGridViewColumn[] { columnTrig, columnTree, columnSignal, columnFX1, columnFX2, columnDFX, columnX1, columnX2, columnDX, columnY1, columnY2, columnDY });

			gridSource = new BindingList<ScopeGridItem>();
			grid.DataSource = gridSource;

			// Signal names and headers use a proportional font, unlike the Courier New value
			// cells.
			Font statusFont = new Font("Arial", 8.25f);
			columnSignal.DefaultCellStyle.Font = statusFont;
			grid.ColumnHeadersDefaultCellStyle.Font = statusFont;

			grid.CellPainting += new DataGridViewCellPaintingEventHandler(grid_CellPainting);
			grid.MouseDoubleClick += new MouseEventHandler(grid_MouseDoubleClick);
			grid.SelectionChanged += new EventHandler(grid_SelectionChanged);

			grid.MouseDown += new MouseEventHandler(grid_MouseDown);
			grid.MouseMove += new MouseEventHandler(grid_MouseMove);
			grid.MouseUp += new MouseEventHandler(grid_MouseUp);

		}

		/// <summary>
		/// Releases the timer and the most recent context menu.
		/// </summary>
		public void Dispose()
		{
			markerValueTimer.Dispose();
			if (contextMenu != null)
			{
				contextMenu.Dispose();
			}
		}

		/// <summary>
		/// Full refresh after settings change: columns and colours first, then the rows are
		/// rebuilt, which also schedules the marker values.
		/// </summary>
		public void UpdateAll()
		{
			UpdateColumnVisibility();
			UpdateColors();
			UpdateGridSource();

			grid.Invalidate();
		}

		/// <summary>
		/// FX columns show only with base markers on a time axis, X columns only with base markers
		/// on a value axis, so at most one of these two groups is visible; Y columns follow the
		/// value marker setting.
		/// </summary>
		private void UpdateColumnVisibility()
		{
			columnFX1.Visible = columnFX2.Visible = columnDFX.Visible = manager.MarkerSettings.showBaseMarkers && manager.BaseAxis.Mode == AxisBaseMode.Time;
			columnX1.Visible = columnX2.Visible = columnDX.Visible = manager.MarkerSettings.showBaseMarkers && manager.BaseAxis.Mode == AxisBaseMode.Value;
			columnY1.Visible = columnY2.Visible = columnDY.Visible = manager.MarkerSettings.showValueMarkers;
		}

		public void OnColumnVisibilyChanged()
		{
			UpdateColumnVisibility();
			UpdateMarkerValues();
		}

		/// <summary>
		/// Caches pens and brush from manager.Res for grid_CellPainting and Print, so calling this
		/// again picks up a changed colour set.
		/// </summary>
		public void UpdateColors()
		{
			gridPen = manager.Res.gridPen;
			forePen = manager.Res.forePen;
			backBrush = manager.Res.backBrush;

			grid.BackgroundColor = manager.Res.BackColor;
			grid.GridColor = manager.Res.GridColor;

			DataGridViewCellStyle gridStyle = new DataGridViewCellStyle();
			gridStyle.BackColor = manager.Res.BackColor;
			gridStyle.ForeColor = manager.Res.ForeColor;
			grid.DefaultCellStyle = gridStyle;
		}

		public void UpdateMarkerValues()
		{
			UpdateBaseMarkerValues();
			UpdateValueMarkerValues();
		}

		/// <summary>
		/// Does nothing while base markers are hidden; otherwise only marks the work and starts the
		/// timer if it is not already running.
		/// </summary>
		public void UpdateBaseMarkerValues()
		{
			if (manager.MarkerSettings.showBaseMarkers)
			{
				updateBaseMarkers = true;
				if (!markerValueTimer.Enabled)
				{
					markerValueTimer.Start();
				}
			}
		}

		public void UpdateValueMarkerValues()
		{
			if (manager.MarkerSettings.showValueMarkers)
			{
				updateValueMarkers = true;
				if (!markerValueTimer.Enabled)
				{
					markerValueTimer.Start();
				}
			}
		}

		/// <summary>
		/// Stopping first makes each start produce one recalculation; a grid already disposed is
		/// left untouched.
		/// </summary>
		private void markerValueTimer_Tick(object sender, EventArgs e)
		{
			markerValueTimer.Stop();
			if (grid.IsDisposed)
			{
				return;
			}
			if (updateBaseMarkers)
			{
				// In time mode each marker pixel is turned into an offset and each curve is
				// sampled there, so every row gets its own f(X) values.
				int[] markers;
				if (manager.BaseAxis.Mode == AxisBaseMode.Time)
				{
					markers = manager.OverlayManager.MarkersBasePix;
					long markerT1 = manager.BaseAxis.TransformToOffset(markers[0]);
					long markerT2 = manager.BaseAxis.TransformToOffset(markers[1]);
					for (int i = 0; i < gridSource.Count; i++)
					{
						string orgFX1, orgFX2;
						float f_x1, f_x2;
						orgFX1 = gridSource[i].FX1;
						orgFX2 = gridSource[i].FX2;

						f_x1 = gridSource[i].Curve.GetDrawValueAt(markerT1);
						f_x2 = gridSource[i].Curve.GetDrawValueAt(markerT2);

						gridSource[i].FX1 = FormatToBestNotation(f_x1);
						gridSource[i].FX2 = FormatToBestNotation(f_x2);
						// The delta is always the absolute difference, e.g. f(X1) = 2.5 and f(X2)
						// = 4 give 1.5.
						gridSource[i].DFX = FormatToBestNotation((f_x1 > f_x2) ? f_x1 - f_x2 : f_x2 - f_x1);
						// Only cells whose text changed are repainted; the delta cell is repainted
						// together with either changed endpoint.
						if (orgFX1 != gridSource[i].FX1)
						{
							grid.InvalidateCell(columnFX1.Index, i);
							grid.InvalidateCell(columnDFX.Index, i);
						}
						if (orgFX2 != gridSource[i].FX2)
						{
							grid.InvalidateCell(columnFX2.Index, i);
							grid.InvalidateCell(columnDFX.Index, i);
						}
					}
				}
				else
				{
					// In value mode the two X readings come from the base axis alone, so every row
					// shows the same X1, X2 and delta.
					markers = manager.OverlayManager.MarkersBasePix;
					float x1 = (float)manager.BaseAxis.TransformToDouble(markers[0]);
					float x2 = (float)manager.BaseAxis.TransformToDouble(markers[1]);
					for (int i = 0; i < gridSource.Count; i++)
					{
						string orgX1, orgX2;
						orgX1 = gridSource[i].X1;
						orgX2 = gridSource[i].X2;

						gridSource[i].X1 = FormatToBestNotation(x1);
						gridSource[i].X2 = FormatToBestNotation(x2);
						gridSource[i].DX = FormatToBestNotation((x1 > x2) ? x1 - x2 : x2 - x1);
						if (orgX1 != gridSource[i].X1)
						{
							grid.InvalidateCell(columnX1.Index, i);
							grid.InvalidateCell(columnDX.Index, i);
						}
						if (orgX2 != gridSource[i].X2)
						{
							grid.InvalidateCell(columnX2.Index, i);
							grid.InvalidateCell(columnDX.Index, i);
						}
					}
				}
			}
			if (updateValueMarkers)
			{
				// Value markers are pixel positions; each curve converts them through its own
				// value axis, so Y readings differ between curves on different axes.
				int[] markers = manager.OverlayManager.MarkersValuePix;
				for (int i = 0; i < gridSource.Count; i++)
				{
					AxisValue axisValue = manager.AxisCurveManager.GetValueAxis(gridSource[i].Curve);
					string orgY1, orgY2;
					orgY1 = gridSource[i].Y1;
					orgY2 = gridSource[i].Y2;

					float y1 = (float)axisValue.TransformToScaleValue(markers[0]);
					float y2 = (float)axisValue.TransformToScaleValue(markers[1]);
					gridSource[i].Y1 = FormatToBestNotation(y1);
					gridSource[i].Y2 = FormatToBestNotation(y2);
					gridSource[i].DY = FormatToBestNotation((y1 > y2) ? y1 - y2 : y2 - y1);
					if (orgY1 != gridSource[i].Y1)
					{
						grid.InvalidateCell(columnY1.Index, i);
						grid.InvalidateCell(columnDY.Index, i);
					}
					if (orgY2 != gridSource[i].Y2)
					{
						grid.InvalidateCell(columnY2.Index, i);
						grid.InvalidateCell(columnDY.Index, i);
					}
				}
			}
		}

		/// <summary>
		/// Rebuilds every row in the order of AxisCurveManager.Curves and then schedules marker
		/// values for the new items.
		/// </summary>
		public void UpdateGridSource()
		{
			grid.SuspendLayout();
			gridSource.Clear();
			foreach (Curve curve in manager.AxisCurveManager.Curves)
			{
				gridSource.Add(new ScopeGridItem(curve));
			}
			UpdateMarkerValues();
			grid.ResumeLayout();
		}

		/// <summary>
		/// Number format of the culture of the thread that first uses this class, shared by all
		/// instances.
		/// </summary>
		private static NumberFormatInfo nfi = Thread.CurrentThread.CurrentCulture.NumberFormat;

		/// <summary>
		/// Returns " ?" for NaN or infinity; otherwise picks scientific form for nonzero magnitudes
		/// below 1e-5 or from 1e6 up, and decimal form else, e.g. 0.000001 gives " 1e-06", 0.5
		/// gives " 0.5", -3 gives "-3". Zero is kept out of the scientific branch and gives " 0".
		/// </summary>
		private static String FormatToBestNotation(float value)
		{
			if (Single.IsNaN(value) || Single.IsInfinity(value))
			{
				return " ?"; //NaN or Infinity
			}
			String result;			
			float absValue = Math.Abs(value);
			//side by side comparison with DAQ showed this switch at value == 1e6 is the best for our signals
			if ((absValue < 0.00001f && absValue != 0f) || absValue >= 1000000f)
			{
				result = FormatToScientificNotation(value);
			}
			else
			{
				result = FormatToDecimalNotation(value);
			}
			//add space for positive numbers;
			if (!result.StartsWith("-"))
			{
				return " " + result;
			}
			else
			{
				return result;
			}
		}

		/// <summary>
		/// Formats with seven decimals and trims: 2.5 becomes "2.5000000", then "2.5"; 2 becomes
		/// "2.0000000", "2." and finally "2".
		/// </summary>
		private static String FormatToDecimalNotation(float value)
		{
			String result;
			result = value.ToString("f7", nfi);
			//strip trailing 0 and trailing decimal point if present
			if (result.Contains(nfi.NumberDecimalSeparator))
			{
				result = result.TrimEnd('0');
				if (result.EndsWith(nfi.NumberDecimalSeparator))
				{
					result = result.Remove(result.Length - 1);
				}
			}
			return result; //7 digits AFTER decimal point, ==> 22 chars max
		}

		/// <summary>
		/// Splits the "e6" text at 'e', trims the mantissa and drops one leading zero of the
		/// three-digit exponent: 1234567 gives "1.234567e+006", mantissa "1.234567", exponent
		/// "+06", result "1.234567e+06".
		/// </summary>
		private static String FormatToScientificNotation(float value)
		{
			String result, mantissa, exponent;
			result = value.ToString("e6", nfi);
			//strip trailing 0 and trailing decimal point if present
			mantissa = result.Substring(0, result.IndexOf('e'));
			//format exponent in scientific notation like MS Excel or DAQ, i.e. at least two digits and no leading '+'
			exponent = result.Substring(result.IndexOf('e') + 1);
			mantissa = mantissa.TrimEnd('0');
			if (mantissa.EndsWith(nfi.NumberDecimalSeparator))
			{
				mantissa = mantissa.Remove(mantissa.Length - 1);
			}
			// The sign stays in the exponent; only the character after it is removed when it is
			// '0'.
			return mantissa + "e" + (exponent[1] == '0' ? exponent.Remove(1, 1) : exponent);
		}


		/// <summary>
		/// Clears any selection as soon as it is made, so rows never show a selection highlight.
		/// </summary>
		private void grid_SelectionChanged(object sender, EventArgs e)
		{
			foreach (DataGridViewCell cell in grid.SelectedCells)
			{
				cell.Selected = false;
			}
		}

		/// <summary>
		/// Double-clicking a header restores the constructor fill weights, 0.3 for Signal and 0.1
		/// for each value column.
		/// </summary>
		private void grid_MouseDoubleClick(Object sender, MouseEventArgs e)
		{
			if (e.Button == MouseButtons.Left)
			{
				DataGridView.HitTestInfo hit = grid.HitTest(e.X, e.Y);
				if (hit.Type == DataGridViewHitTestType.ColumnHeader)
				{
					columnSignal.FillWeight = 0.3f;
					columnFX1.FillWeight = columnFX2.FillWeight = columnDFX.FillWeight = columnY1.FillWeight = 0.1f;
					columnY2.FillWeight = columnDY.FillWeight = columnX1.FillWeight = columnX2.FillWeight = columnDX.FillWeight = 0.1f;
				}
			}
		}

		/// <summary>
		/// A left press on a row records it as both origin and current row; a drag starts only on
		/// the Trig cell of the curve that is the trigger curve, or anywhere in the Signal column.
		/// </summary>
		private void grid_MouseDown(Object sender, MouseEventArgs e)
		{
			if (e.Button == MouseButtons.Left)
			{
				DataGridView.HitTestInfo hit = grid.HitTest(e.X, e.Y);
				if (hit.RowIndex >= 0)
				{
					oldRowIndex = hit.RowIndex;
					newRowIndex = hit.RowIndex;
					if (hit.ColumnIndex == columnTrig.Index)
					{
						if (gridSource[hit.RowIndex].Curve == manager.Trigger.TriggerCurve)
						{
							mouseState = 1; //dragging the trigger
						}
					}
					else if (hit.ColumnIndex == columnSignal.Index)
					{
						mouseState = 2; //draggin a scope
						//prepare drag image, scope drag image is name of scope + scope icon
						qualelia.Client.Data.IChannelIdParser idParser = manager.ChannelParser;
						Curve c = gridSource[hit.RowIndex].Curve;
						String name = idParser.GetDisplayName(c.Id);
						Graphics g = grid.CreateGraphics();
						int nameWidth = (int)g.MeasureString(name, columnSignal.DefaultCellStyle.Font).Width;
						g.Dispose();
						Image img = manager.Res.GetImageChannelType(idParser.GetChannelType(c.Id));
						Rectangle imgRect = new Rectangle(5, 0, (img != null) ? img.Width : 0, grid.RowTemplate.Height);
						Rectangle nameRect = new Rectangle(imgRect.Right, 0, nameWidth, grid.RowTemplate.Height);
						Bitmap bigger = new Bitmap(nameRect.Right, grid.RowTemplate.Height);
						Graphics gg = Graphics.FromImage(bigger);
						gg.TextRenderingHint = TextRenderingHint.SingleBitPerPixelGridFit;
						gg.FillRectangle(Brushes.Magenta, 0, 0, bigger.Width, bigger.Height);
						if (img != null)
						{
							gg.DrawImage(img, imgRect.Location);
						}
                        gg.DrawString(name, columnSignal.DefaultCellStyle.Font, manager.Res.foreBrush, nameRect.X, nameRect.Y);
						gg.Dispose();
						dragImage = new DragImage(bigger, Color.Magenta);
					}
				}
			}
		}

		/// <summary>
		/// While the left button is held, repaints only the cells whose drag marker appears or
		/// disappears.
		/// </summary>
		private void grid_MouseMove(Object sender, MouseEventArgs e)
		{
			if (e.Button == MouseButtons.Left)
			{
				DataGridView.HitTestInfo hit = grid.HitTest(e.X, e.Y);
				if (mouseState == 1) //dragging the trigger
				{
					if (hit.RowIndex >= 0)
					{
						// The Trig cell of the row being left is repainted, and the hovered one
						// too unless it is the row where the drag began.
						if (hit.RowIndex != newRowIndex)
						{
							grid.InvalidateCell(columnTrig.Index, newRowIndex);
							if (hit.RowIndex != oldRowIndex)
							{
								grid.InvalidateCell(columnTrig.Index, hit.RowIndex);
							}
							newRowIndex = hit.RowIndex;
						}
					}
				}
				else if (mouseState == 2) //draggin a scope
				{
					// Compares the pointer with the middle of the hovered row; a change of row or
					// of half repaints the Tree cells that carry the drop indicator.
					bool newHalf = e.Y < hit.RowY + grid.RowTemplate.Height / 2;
					if (hit.RowIndex != newRowIndex)
					{
						grid.InvalidateCell(columnTree.Index, newRowIndex);
						grid.InvalidateCell(columnTree.Index, hit.RowIndex);
						newRowIndex = hit.RowIndex;
					}
					else if (inUpperRowHalf != newHalf)
					{
						grid.InvalidateCell(columnTree.Index, hit.RowIndex);
					}
					inUpperRowHalf = newHalf;
				}
			}
		}

		/// <summary>
		/// Left release finishes a drag and resets the drag state to -1; right release builds a
		/// fresh context menu at the pointer.
		/// </summary>
		private void grid_MouseUp(Object sender, MouseEventArgs e)
		{
			if (e.Button == MouseButtons.Left)
			{
				if (mouseState == 1) //dragging the trigger
				{
					// A trigger drag released on a different row makes that row's curve the
					// trigger curve.
					if (newRowIndex >= 0)
					{
						if (oldRowIndex != newRowIndex)
						{
							manager.Trigger.TriggerCurve = gridSource[newRowIndex].Curve;
							grid.InvalidateCell(columnTrig.Index, oldRowIndex);
							grid.InvalidateCell(columnTrig.Index, newRowIndex);
						}
					}
				}
				else if (mouseState == 2) //draggin a scope
				{
					// A signal dropped on another row, or outside all rows which passes null as
					// target, is moved through Swap and the rows are rebuilt from the new curve
					// order.
					if (oldRowIndex != newRowIndex)
					{
						manager.AxisCurveManager.Swap(gridSource[oldRowIndex].Curve, (newRowIndex >= 0) ? gridSource[newRowIndex].Curve : null, inUpperRowHalf);
						UpdateGridSource();
					}
					else
					{
						grid.InvalidateCell(columnTree.Index, newRowIndex);
					}
					dragImage.Dispose();
				}
				mouseState = -1;
				oldRowIndex = -1;
				newRowIndex = -1;
			}
			else if (e.Button == MouseButtons.Right)
			{
				ToolStripMenuItem menuItem;
				// Only the latest menu is kept; the previous one is disposed before a new one is
				// built.
				if (contextMenu != null)
				{
					contextMenu.Dispose();
				}
				ContextMenuStrip menu = new ContextMenuStrip();
				contextMenu = menu;
				// The clicked row is kept in newRowIndex for OnRemoveRow; the remove entry is
				// offered only when a row was hit.
				newRowIndex = grid.HitTest(e.X, e.Y).RowIndex;
				if (newRowIndex >= 0)
				{
					menuItem = new ToolStripMenuItem(qualelia.View.selleTro.Properties.Resources.RemoveSignal, qualelia.View.selleTro.Properties.Resources.remove_small, new EventHandler(OnRemoveRow));
					menuItem.Enabled = !manager.View.Locked;
					menu.Items.Add(menuItem);
					menu.Items.Add(new ToolStripSeparator());
				}

				// Both entries are disabled while the view is locked; Tag carries this grid to the
				// properties handler.
				menuItem = new ToolStripMenuItem(qualelia.View.selleTro.Properties.Resources.Properties + "...", qualelia.View.selleTro.Properties.Resources.properties_small, new EventHandler(manager.View.OnShowProperties));
				menuItem.Enabled = !manager.View.Locked;
				menuItem.Tag = this;
				menu.Items.Add(menuItem);

				menu.Show(grid.PointToScreen(e.Location));
			}
		}

		/// <summary>
		/// Removes the curve of the row that was right-clicked, through AxisCurveManager, and then
		/// forgets that row.
		/// </summary>
		private void OnRemoveRow(object sender, EventArgs e)
		{
			manager.AxisCurveManager.Remove(gridSource[newRowIndex].Curve);
			newRowIndex = -1;
		}

		/// <summary>
		/// Paints every body cell itself and sets Handled, leaving only header cells to the grid;
		/// Print calls this with synthetic events and the printing flag set.
		/// </summary>
		private void grid_CellPainting(object sender, DataGridViewCellPaintingEventArgs e)
		{
			if (e.RowIndex >= 0) //for cells not in the header
			{
				Rectangle cellRect = e.CellBounds;
				ScopeGridItem item = gridSource[e.RowIndex];
				if (e.ColumnIndex == columnTrig.Index)
				{
					if (!printing)
					{
						e.Graphics.FillRectangle(backBrush, cellRect);
						// While the trigger is being dragged, the hovered row shows the
						// highlighted trigger marker.
						if (mouseState == 1 && e.RowIndex == newRowIndex)
						{
							e.Graphics.DrawImageUnscaled(manager.Res.GetImageTriggerMarker(Alignment.Vertical, Position.TopLeft, true),
								cellRect.X, cellRect.Y);
						}
					}

					//draw trigger image
					if (manager.Trigger.TriggerCurve != null && manager.Trigger.TriggerCurve == item.Curve)
					{
						Image img = manager.Res.GetImageTriggerMarker(Alignment.Vertical, Position.TopLeft, false);
						// On paper the trigger image is shrunk into cells smaller than it,
						// otherwise centred; e.g. a 17 x 17 cell and 9 x 9 image put it 4 px in
						// from left and top.
						if (printing)
						{
							if (cellRect.Width < img.Width || cellRect.Height < img.Height)
							{
								e.Graphics.DrawImage(img, cellRect);
							}
							else //center image
							{
								e.Graphics.DrawImageUnscaled(img, cellRect.X + (cellRect.Width - img.Width) / 2, cellRect.Y + (cellRect.Height - img.Height) / 2);
							}
						}
						else
						{
							e.Graphics.DrawImageUnscaled(img, cellRect.X, cellRect.Y);
						}
					}

					// Trig cells get left and right borders, and a bottom border only on the last
					// row, so the column reads as one strip.
					if (!printing)
					{
						//draw border at left and right
						e.Graphics.DrawLine(gridPen, cellRect.Left, cellRect.Top, cellRect.Left, cellRect.Bottom - 1);
						e.Graphics.DrawLine(gridPen, cellRect.Right - 1, cellRect.Top, cellRect.Right - 1, cellRect.Bottom - 1);
						if (e.RowIndex == grid.RowCount - 1)
						{
							e.Graphics.DrawLine(gridPen, cellRect.Left, cellRect.Bottom - 1, cellRect.Right - 1, cellRect.Bottom - 1);
						}
					}

					e.Handled = true;
				}
				else if (e.ColumnIndex == columnTree.Index)
				{
					if (!printing)
					{
						e.Graphics.FillRectangle(backBrush, cellRect);
					}

					//find index, id and count of curves that share same value axis
					AxisValue axisValue = manager.AxisCurveManager.GetValueAxis(item.Curve);
					List<Curve> sharers = manager.AxisCurveManager.GetCurves(axisValue);
					Pen p = manager.Res.curvePens[axisValue.ColorIndex];
					if (sharers.Count == 1)
					{
						e.Graphics.DrawLine(p, cellRect.Left, cellRect.Top + cellRect.Height / 2, cellRect.Right, cellRect.Top + cellRect.Height / 2);
					}
					else
					{
						int index = sharers.IndexOf(item.Curve);
						if (index == 0) //first
						{
							e.Graphics.DrawLine(p, cellRect.Left, cellRect.Top + cellRect.Height / 2, cellRect.Right, cellRect.Top + cellRect.Height / 2);
							e.Graphics.DrawLine(p, cellRect.Left + cellRect.Width / 2, cellRect.Top + cellRect.Height / 2, cellRect.Left + cellRect.Width / 2, cellRect.Bottom);
						}
						else if (index == sharers.Count - 1) //last
						{
							e.Graphics.DrawLine(p, cellRect.Left + cellRect.Width / 2, cellRect.Top + cellRect.Height / 2, cellRect.Right, cellRect.Top + cellRect.Height / 2);
							e.Graphics.DrawLine(p, cellRect.Left + cellRect.Width / 2, cellRect.Top, cellRect.Left + cellRect.Width / 2, cellRect.Top + cellRect.Height / 2);
						}
						else //middle
						{
							e.Graphics.DrawLine(p, cellRect.Left + cellRect.Width / 2, cellRect.Top + cellRect.Height / 2, cellRect.Right, cellRect.Top + cellRect.Height / 2);
							e.Graphics.DrawLine(p, cellRect.Left + cellRect.Width / 2, cellRect.Top, cellRect.Left + cellRect.Width / 2, cellRect.Bottom);
						}
					}
					// Drop indicator for a signal drag, pointing up in the upper half and down in
					// the lower; in a 17 x 17 cell x1 sits 10 px right of the cell edge, x2 4 px
					// further, y1 2 px from the middle, y2 4 px beyond y1.
					if (mouseState == 2 && e.RowIndex == newRowIndex)
					{
						int x1 = cellRect.X + cellRect.Width / 2 + 2;
						int x2 = x1 + cellRect.Width / 4;
						int x3 = cellRect.Right;
						int y1 = cellRect.Top + cellRect.Height / 2 + (inUpperRowHalf ? -2 : 2);
						int y2 = y1 + (inUpperRowHalf ? -cellRect.Height / 4 : cellRect.Height / 4);

						e.Graphics.DrawLine(forePen, x1, y1, x2, y1);
						e.Graphics.DrawLine(forePen, x1, y1, x1, y2);
						e.Graphics.DrawLine(forePen, x1, y1, x2, y2);
						e.Graphics.DrawLine(forePen, x2, y2, x3, y2);
					}

					if (!printing)
					{
						//draw border at right
						e.Graphics.DrawLine(gridPen, cellRect.Right - 1, cellRect.Top, cellRect.Right - 1, cellRect.Bottom - 1);
						if (e.RowIndex == grid.RowCount - 1)
						{
							e.Graphics.DrawLine(gridPen, cellRect.Left, cellRect.Bottom - 1, cellRect.Right - 1, cellRect.Bottom - 1);
						}
					}

					e.Handled = true;
				}
				else if (e.ColumnIndex == columnSignal.Index)
				{
					if (!printing)
					{
						e.Graphics.FillRectangle(backBrush, cellRect);
					}

					//draw ! image and text
					if (item.SignalInvalid)
					{
						Image img = qualelia.View.selleTro.Properties.Resources.error_small;
						e.Graphics.DrawImageUnscaled(img, cellRect.Left + 2, cellRect.Top);
                        e.Graphics.DrawString(item.Signal, columnSignal.DefaultCellStyle.Font, manager.Res.curveBrushes[item.Curve.ColorIndex],
                            cellRect.X + 4 + img.Width, cellRect.Y);
					}
					else
					{
                        e.Graphics.DrawString(item.Signal, columnSignal.DefaultCellStyle.Font, manager.Res.curveBrushes[item.Curve.ColorIndex], cellRect.X, cellRect.Y);
					}

					if (!printing)
					{
						//draw border at right and at bottom
						e.Graphics.DrawLine(gridPen, cellRect.Right - 1, cellRect.Top, cellRect.Right - 1, cellRect.Bottom - 1);
						e.Graphics.DrawLine(gridPen, cellRect.Left, cellRect.Bottom - 1, cellRect.Right - 1, cellRect.Bottom - 1);
					}

					e.Handled = true;
				}
				else //values
				{
					// Value cells draw their bound string in the monospaced grid font in the curve
					// colour; the leading space on positive numbers aligns them with negative
					// ones.
					if (!printing)
					{
						e.Graphics.FillRectangle(backBrush, cellRect);
					}
					e.Graphics.DrawString((string)e.Value, grid.Font, manager.Res.curveBrushes[item.Curve.ColorIndex], cellRect.X + 2, cellRect.Y);

					if (!printing)
					{
						//draw border at right and at bottom
						e.Graphics.DrawLine(gridPen, cellRect.Right - 1, cellRect.Top, cellRect.Right - 1, cellRect.Bottom - 1);
						e.Graphics.DrawLine(gridPen, cellRect.Left, cellRect.Bottom - 1, cellRect.Right - 1, cellRect.Bottom - 1);
					}

					e.Handled = true;
				}
			}
		}

		/// <summary>
		/// Restores column fill weights from a "SignalGrid" child; a missing child or element
		/// leaves the current weight in place. Element names must match SaveToXml.
		/// </summary>
		public void LoadFromXml(XmlNode xmlIn)
		{
			xmlIn = xmlIn["SignalGrid"];
			if (xmlIn != null)
			{
				columnSignal.FillWeight = (float)XmlHelper.LoadElementDouble(xmlIn, "signal", columnSignal.FillWeight);
				columnX1.FillWeight = (float)XmlHelper.LoadElementDouble(xmlIn, "X1", columnX1.FillWeight);
				columnX2.FillWeight = (float)XmlHelper.LoadElementDouble(xmlIn, "X2", columnX2.FillWeight);
				columnDX.FillWeight = (float)XmlHelper.LoadElementDouble(xmlIn, "DX", columnDX.FillWeight);
				columnY1.FillWeight = (float)XmlHelper.LoadElementDouble(xmlIn, "Y1", columnY1.FillWeight);
				columnY2.FillWeight = (float)XmlHelper.LoadElementDouble(xmlIn, "Y2", columnY2.FillWeight);
				columnDY.FillWeight = (float)XmlHelper.LoadElementDouble(xmlIn, "DY", columnDY.FillWeight);
				columnFX1.FillWeight = (float)XmlHelper.LoadElementDouble(xmlIn, "FX1", columnFX1.FillWeight);
				columnFX2.FillWeight = (float)XmlHelper.LoadElementDouble(xmlIn, "FX2", columnFX2.FillWeight);
				columnDFX.FillWeight = (float)XmlHelper.LoadElementDouble(xmlIn, "DFX", columnDFX.FillWeight);
			}
		}

		/// <summary>
		/// Writes only the fill weights of Signal and the value columns; Trig and Tree have fixed
		/// widths.
		/// </summary>
		public void SaveToXml(XmlTextWriter xmlOut)
		{
			xmlOut.WriteStartElement("SignalGrid");

			XmlHelper.AddElement(xmlOut, "signal", columnSignal.FillWeight);
			XmlHelper.AddElement(xmlOut, "X1", columnX1.FillWeight);
			XmlHelper.AddElement(xmlOut, "X2", columnX2.FillWeight);
			XmlHelper.AddElement(xmlOut, "DX", columnDX.FillWeight);
			XmlHelper.AddElement(xmlOut, "Y1", columnY1.FillWeight);
			XmlHelper.AddElement(xmlOut, "Y2", columnY2.FillWeight);
			XmlHelper.AddElement(xmlOut, "DY", columnDY.FillWeight);
			XmlHelper.AddElement(xmlOut, "FX1", columnFX1.FillWeight);
			XmlHelper.AddElement(xmlOut, "FX2", columnFX2.FillWeight);
			XmlHelper.AddElement(xmlOut, "DFX", columnDFX.FillWeight);

			xmlOut.WriteEndElement();
		}

		/// <summary>
		/// Renders the grid into printRect at proportional scale when it is visible: header band,
		/// each displayed cell through grid_CellPainting clipped to its scaled rectangle, header
		/// texts, then the grid lines that cell painting skips while printing.
		/// </summary>
		public void Print(Graphics printGfx, Rectangle printRect)
		{
			if (grid.Visible)
			{
				printing = true;
				printGfx.FillRectangle(backBrush, printRect);
				ProportionalPrintLayout printLayout = new ProportionalPrintLayout(grid.Bounds, printRect);
				Color gridColor = PrintHelper.EnsureVisibility(grid.BackgroundColor, grid.BackgroundColor);
				Brush gridBrush = new SolidBrush(gridColor);
				RectangleF origClip = printGfx.ClipBounds;

				Rectangle totalRect = new Rectangle(printRect.X, printRect.Y, printRect.Width, printLayout.GetHeight(grid.ColumnHeadersHeight, true));
				printGfx.FillRectangle(gridBrush, totalRect);
				Rectangle gridCellRect, origCellRect;
				DataGridViewCellPaintingEventArgs gridPaintEvent;
				DataGridViewCellStyle dummyStyle = new DataGridViewCellStyle();
				DataGridViewAdvancedBorderStyle dummyBorderStyle = new DataGridViewAdvancedBorderStyle();
				StringFormat headerStringFormat = new StringFormat();
				headerStringFormat.Alignment = StringAlignment.Center;
				headerStringFormat.Trimming = StringTrimming.Character;
				headerStringFormat.LineAlignment = StringAlignment.Center;
				for (int col = 0; col < grid.ColumnCount; col++)
				{
					if (!grid.Columns[col].Displayed)
						continue;
					for (int row = 0; row < grid.RowCount; row++)
					{
						origCellRect = grid.GetCellDisplayRectangle(col, row, false);
						gridCellRect = printLayout.GetRectangle(origCellRect);
						gridPaintEvent = new DataGridViewCellPaintingEventArgs(grid, printGfx, printRect, gridCellRect, row, col, DataGridViewElementStates.None, grid[col, row].Value, grid[col, row].Value, "", dummyStyle, dummyBorderStyle, DataGridViewPaintParts.All);
						printGfx.SetClip(RectangleF.Intersect(RectangleF.Intersect(origClip, gridCellRect), printRect));
						grid_CellPainting(grid, gridPaintEvent);
					}
					origCellRect = grid.GetCellDisplayRectangle(col, -1, false);
					gridCellRect = printLayout.GetRectangle(origCellRect);
					printGfx.SetClip(RectangleF.Intersect(RectangleF.Intersect(origClip, gridCellRect), printRect));
					// Header text is white on dark backgrounds, brightness below 0.3, and black
					// otherwise.
					printGfx.DrawString(grid.Columns[col].HeaderText, grid.ColumnHeadersDefaultCellStyle.Font, (gridColor.GetBrightness() < 0.3) ? Brushes.White : Brushes.Black, gridCellRect, headerStringFormat);
				}
				printGfx.SetClip(RectangleF.Intersect(origClip, printRect));
				printGfx.DrawLine(gridPen, totalRect.Left, totalRect.Bottom, totalRect.Right, totalRect.Bottom);
				int bottom = totalRect.Bottom;

				// Lines between rows start at the Signal column, so the Trig and Tree strips and
				// the axis brackets stay unbroken across rows; only the line under the last row
				// spans the full width.
				int dataGridLeft = printLayout.GetWidth(grid.GetColumnDisplayRectangle(columnSignal.Index, false).Left, true);
				for (int row = 0; row < grid.RowCount - 1; row++)
				{
					bottom += printLayout.GetHeight(grid.Rows[row].Height, true);
					printGfx.DrawLine(gridPen,
						printRect.Left + dataGridLeft + 0.5f, bottom, printRect.Right, bottom);
				}
				if (grid.RowCount > 0)
				{
					bottom += printLayout.GetHeight(grid.Rows[grid.RowCount - 1].Height, true);
					printGfx.DrawLine(gridPen, printRect.Left, bottom, printRect.Right, bottom);
				}

				int right;
				// Vertical lines follow the right edge of each displayed column except the last,
				// whose edge is covered by the outer rectangle.
				for (int col = 0; col < grid.ColumnCount - 1; col++)
				{
					if (!grid.Columns[col].Displayed)
						continue;
					right = printLayout.GetWidth(grid.GetColumnDisplayRectangle(col, false).Right, true);
					printGfx.DrawLine(gridPen,
						printRect.X + right + 0.5f, printRect.Top, printRect.X + right + 0.5f, bottom);
				}
				printGfx.DrawRectangle(gridPen, printRect);
				printGfx.SetClip(origClip);
				gridBrush.Dispose();
				headerStringFormat.Dispose();
				printing = false;
			}
		}
	}
}
