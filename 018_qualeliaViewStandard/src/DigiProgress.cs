/*
 * Draws a horizontal progress bar as a row of equal blocks separated by gaps. Calc lays every
 * block into regFore and puts each block whose centre lies past the current value into regDim.
 * OnPaint fills all blocks with a left-to-right gradient, adds a translucent gloss, and then
 * darkens the dimmed blocks. The setters and resizes rebuild these regions. Printing goes through
 * PrintTo, which draws the background and the bar without the gloss, and PostPrint rebuilds the
 * on-screen state afterwards.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

using qualelia.Client.View;
using qualelia.View.Utility;

namespace qualelia.View.Standard
{
	internal class DigiProgress : CustomPrintControl, IPrintable
	{
		#region Constructor
		public DigiProgress()
		{
			// With double buffering, user painting and ResizeRedraw, a resize repaints the whole
			// control, so DoResize can call Calc without invalidating.
			this.SetStyle(
				ControlStyles.AllPaintingInWmPaint |
				ControlStyles.OptimizedDoubleBuffer |
				ControlStyles.ResizeRedraw |
				ControlStyles.UserPaint, true);
			this.SetStyle(
					ControlStyles.ContainerControl |
					ControlStyles.Opaque |
					ControlStyles.Selectable |
					ControlStyles.CacheText,
					false);
			block = 2;
			space = 1;
			regDim = new Region();
			regFore = new Region();
			// local interpretation of negative infinity to mean N/A. Any invalid value is regarded as N/A and will result in a minimal display
			value = float.NegativeInfinity;

			bDim = new SolidBrush(Color.FromArgb(100, Color.Black));
			// The gradient is defined on a 1x1 rectangle, and DoResize scales it to the control so
			// the colour spans the full width.
			bFore = new LinearGradientBrush(
				new Rectangle(0, 0, 1, 1),
				Color.DodgerBlue,
				Color.DeepSkyBlue,
				0.0f);
			bOverlay = new LinearGradientBrush(
				new Rectangle(0, 0, 1, 1),
				Color.Transparent,
				Color.FromArgb(165, Color.White),
				0.0f);
			// TileFlipX mirrors the gloss gradient where it repeats past its span, so the tiles
			// join without a hard edge.
			bOverlay.WrapMode = WrapMode.TileFlipX;
		}

		#endregion

		#region Properties
		public int Block
		{
			set { block = value; Calc(true); }
		}
		public int Space
		{
			set { space = value; Calc(true); }
		}
		public Padding Margin
		{
			set { margin = value; Calc(true); }
		}
		public float Value
		{ // expects 0.0 ... 1.0
			set
			{
				float oldvalue = this.value;
				// NaN and both infinities collapse to the negative-infinity N/A marker. Finite
				// values are clamped, so 1.7 becomes 1.0 and -0.2 becomes 0.0.
				if (float.IsNaN(value) || float.IsInfinity(value))
					this.value = float.NegativeInfinity;
				else if (value < 0.0f)
					this.value = 0.0f;
				else if (value > 1.0f)
					this.value = 1.0f;
				else
					this.value = value;
				// The layout is redone only when the stored value actually changes.
				if (this.value != oldvalue)
					Calc(true);
			}
		}

		#endregion

		#region Public methods
		public void SetForeground(Color cStart, Color cStop)
		{
			bFore.LinearColors = new Color[] { cStart, cStop };
			Invalidate();
		}

		#endregion

		#region Private methods
		private void Calc(bool invalidate)
		{ // calculate the size of the progress bar
			regFore.MakeEmpty();
			regDim.MakeEmpty();
			int left = ClientRectangle.Left;
			int top = ClientRectangle.Top;
			int right = ClientRectangle.Right;
			int inner = ClientRectangle.Height;
			float halfBlock = block / 2.0f;
			float lvalue = value * this.Width;
			Rectangle rect = new Rectangle(left + margin.Left, top + margin.Top, block, inner - margin.Vertical);
			// Blocks step by block + space from the left margin. With width 100, block 2, space 1
			// and no margin, they start at 0, 3, and so on up to 96. At value 0.5 the threshold is
			// 50: the block at 48 (centre 49) stays lit, and the block at 51 (centre 52) is
			// dimmed.
			for (int n = left + margin.Left; n < right - margin.Right - space; n += block + space)
			{
				rect.X = n;
				regFore.Union(rect);
				if (n + halfBlock > left + lvalue)
					regDim.Union(rect);
			}
			// For any valid value, even 0, the first block is taken out of the dim region so it
			// always shows lit. The N/A marker leaves every block dimmed.
			if(!float.IsNegativeInfinity(value))
				regDim.Exclude(new Rectangle(left + margin.Left, top + margin.Top, block, inner - margin.Vertical));
			if (invalidate)
				Invalidate();
		}

		private void DoResize()
		{
			Calc(false);
			// Resetting before scaling keeps repeated resizes from compounding the transform.
			bFore.ResetTransform();
			bFore.TranslateTransform(
				ClientRectangle.X,
				ClientRectangle.Y);
			bFore.ScaleTransform(Width, Height);
			bOverlay.ResetTransform();
			// The gloss covers 3/5 of the height and is turned 90 degrees so it changes from top
			// to bottom.
			bOverlay.ScaleTransform(Width, Height * 3 / 5);
			bOverlay.RotateTransform(90.0f);
		}

		#endregion

		#region Overrides
		protected override void OnResize(EventArgs e)
		{
			// Regions and brushes are rebuilt before the base raises Resize, so handlers and the
			// repaint see the new layout.
			DoResize();
			base.OnResize(e);
		}

		protected override void OnPaint(PaintEventArgs e)
		{
			// The order matters: gradient first, then gloss on the same blocks, then translucent
			// black over the unlit ones.
			e.Graphics.FillRegion(bFore, regFore);
			e.Graphics.FillRegion(bOverlay, regFore);
			e.Graphics.FillRegion(bDim, regDim);
			base.OnPaint(e);
		}

		protected override void PrintTo(Graphics printGfx, Rectangle printRect)
		{
			base.PrintTo(printGfx, printRect);
			// The whole print rectangle gets the background colour, and the bar is then drawn
			// without the gloss overlay.
			using (Brush bBack = new SolidBrush(BackColor))
				printGfx.FillRectangle(bBack, printRect);
			// This rebuilds the regions from the current client area. PostPrint calls it again
			// once printing is over.
			DoResize();
			printGfx.FillRegion(bFore, regFore);
			printGfx.FillRegion(bDim, regDim);
		}

		protected override void PostPrint()
		{
			DoResize();
		}

		#endregion

		#region Implementation of IPrintable interface
		public Size PixelSize
		{
			get { return Size; }
		}

		/// <summary>
		/// The explicit interface implementation hands printing to the base class Print.
		/// </summary>
		void IPrintable.Print(Graphics gfx, Rectangle rect)
		{
			base.Print(gfx, rect);
		}
		#endregion
		
		#region Variables
		private SolidBrush bDim;
		private Region regFore;
		private Region regDim;
		private LinearGradientBrush bOverlay;
		private int block; // size of block, in pixels
		private int space; // space between blocks, in pixels
		private Padding margin;
		private float value; // value to be displayed
		private LinearGradientBrush bFore;

		#endregion
	}
}
