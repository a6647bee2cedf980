/*
 * SidePicture is one of four arrow images. It shows a highlighted image while the mouse or a drag
 * hovers over it, and it reports a click or a drop to its owning SidePicker. SidePicker creates
 * the four pictures in Init and shows or hides them together. LeafSidePicker arranges them as a
 * cross around a centre point inside a leaf's container and forwards the chosen side to that leaf.
 * RootSidePicker places them just inside the edges of a rectangle on the tree control and forwards
 * the side to the tree. Subclass constructors call Init before adding the pictures to a parent.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Resources;

namespace qualelia.View.velveNor
{
	#region SidePicture

	//******************************************************************
	//******************************************************************
	internal class SidePicture : PictureBox
	{
		/// <summary>
		/// Normal and highlighted images are loaded once and shared by every instance for the
		/// Highlight swap.
		/// </summary>
		static SidePicture()
		{
			img_top = global::qualelia.View.velveNor.Properties.Resources.side_top;
			img_left = global::qualelia.View.velveNor.Properties.Resources.side_left;
			img_right = global::qualelia.View.velveNor.Properties.Resources.side_right;
			img_bottom = global::qualelia.View.velveNor.Properties.Resources.side_bottom;
			img_top_over = global::qualelia.View.velveNor.Properties.Resources.side_top_over;
			img_left_over = global::qualelia.View.velveNor.Properties.Resources.side_left_over;
			img_right_over = global::qualelia.View.velveNor.Properties.Resources.side_right_over;
			img_bottom_over = global::qualelia.View.velveNor.Properties.Resources.side_bottom_over;
		}

		private static Image img_left, img_right, img_top, img_bottom;
		private static Image img_left_over, img_right_over, img_top_over, img_bottom_over;

		Side side;
		SidePicker picker;

		//------------------------------------------------------------
		public SidePicture(SidePicker picker, Side side)
			: base()
		{
			// Pictures start hidden until SidePicker.Visible shows them. AllowDrop is needed for
			// the drag events to fire. AutoSize sizes each control to its image, and the pickers'
			// layout arithmetic uses that Width and Height.
			this.Visible = false;
			this.AllowDrop = true;
			this.SizeMode = System.Windows.Forms.PictureBoxSizeMode.AutoSize;
			this.side = side;
			this.picker = picker;

			// Any side other than Left, Top or Right gets the bottom image, both here and in
			// Highlight.
			if (side == Side.Left)
				this.Image = global::qualelia.View.velveNor.Properties.Resources.side_left;
			else if (side == Side.Top)
				this.Image = global::qualelia.View.velveNor.Properties.Resources.side_top;
			else if (side == Side.Right)
				this.Image = global::qualelia.View.velveNor.Properties.Resources.side_right;
			else
				this.Image = global::qualelia.View.velveNor.Properties.Resources.side_bottom;
		}

		//------------------------------------------------------------
		public Side Side
		{
			get { return side; }
		}

		//------------------------------------------------------------
		private bool Highlight
		{
			// Swaps between the normal and the "_over" image for this picture's side.
			set
			{
				if (side == Side.Left) 
					Image = value ? img_left_over : img_left;
				else if (side == Side.Top) 
					Image = value  ? img_top_over : img_top;
				else if (side == Side.Right) 
					Image = value ? img_right_over : img_right;
				else 
					Image = value ? img_bottom_over : img_bottom;
			}
		}

		//------------------------------------------------------------
		protected override void OnMouseEnter(EventArgs e)
		{
			this.Highlight = true;
		}

		/// <summary>
		/// A click counts the same as a drop, so a side can be chosen without dragging.
		/// </summary>
		protected override void OnMouseClick(MouseEventArgs e)
		{
			picker.OnDragDropped(side);
		}

		protected override void OnMouseLeave(EventArgs e)
		{
			this.Highlight = false;
		}

		protected override void  OnDragEnter(DragEventArgs e)
		{
			this.Highlight = true;
			// Accepting whatever effect the source allows lets the drop go through to OnDragDrop.
			e.Effect = e.AllowedEffect;
		}

		protected override void OnDragLeave(EventArgs e)
		{
			this.Highlight = false;
		}

		protected override void OnDragDrop(DragEventArgs e)
		{
			this.Highlight = false;
			picker.OnDragDropped(side);
		}
	}

	#endregion

	#region SidePicker

	//******************************************************************
	//******************************************************************
	internal abstract class SidePicker
	{
		/// <summary>
		/// Null until Init runs.
		/// </summary>
		protected SidePicture left, right, top, bottom;

		//------------------------------------------------------------
		protected abstract void BringToFront();
		public abstract void OnDragDropped(Side side);

		//------------------------------------------------------------
		protected void Init()
		{
			left = new SidePicture(this, Side.Left);
			right = new SidePicture(this, Side.Right);
			top = new SidePicture(this, Side.Top);
			bottom = new SidePicture(this, Side.Bottom);
		}

		/// <summary>
		/// Cached state; the setter acts only on a change, so setting the same value again neither
		/// toggles the pictures nor reorders them.
		/// </summary>
		private bool visible;

		//------------------------------------------------------------
		public bool Visible
		{
			set
			{
				if (value != visible)
				{
					visible = value;
					top.Visible = value;
					left.Visible = value;
					right.Visible = value;
					bottom.Visible = value;
					// Becoming visible also raises the pictures, so they are not hidden behind
					// sibling controls.
					if (value)
						BringToFront();
				}
			}

			get { return visible; }
		}
	}

	#endregion

	#region LeafSidePicker

	//******************************************************************
	//******************************************************************
	internal class LeafSidePicker : SidePicker
	{
		private AALeaf leaf;
		private Point center;

		//------------------------------------------------------------
		public LeafSidePicker(AALeaf leaf)
			: base()
		{
			this.leaf = leaf;
			Init();
			// The pictures live in the leaf's container, so the Center coordinates are in that
			// container's space.
			leaf.Container.Controls.AddRange(new Control[] { left, right, top, bottom });
			BringToFront();
		}

		//------------------------------------------------------------
		public Point Center
		{
			// Forms a cross around the centre, spaced by half the larger of the opposite pair's
			// sizes. With 32x32 images at (100,100): top (84,52), bottom (84,116), left (52,84),
			// right (116,84). Positions are recomputed only when the centre changes.
			set
			{
				if (value != center)
				{
					center = value;

					top.Location = new Point(center.X - top.Width / 2,
						center.Y - Math.Max(left.Height, right.Height) / 2 - top.Height);

					bottom.Location = new Point(center.X - bottom.Width / 2,
						center.Y + Math.Max(left.Height, right.Height) / 2);

					left.Location = new Point(center.X - Math.Max(top.Width, bottom.Width) / 2 - left.Width,
						center.Y - left.Height / 2);

					right.Location = new Point(center.X + Math.Max(top.Width, bottom.Width) / 2,
						center.Y - right.Height / 2);
				}
			}

			get { return center; }
		}

		//------------------------------------------------------------
		protected override void BringToFront()
		{
			// Ordering is left to the leaf; it runs on construction and whenever the picker
			// becomes visible.
			leaf.ChildToBack();
		}

		//------------------------------------------------------------
		public override void OnDragDropped(Side side)
		{
			leaf.SidePickerDrop(side);
		}
	}

	#endregion

	#region RootSidePicker

	//******************************************************************
	//******************************************************************
	internal class RootSidePicker : SidePicker
	{
		/// <summary>
		/// Pixel inset of each picture from its edge of Bounds.
		/// </summary>
		private const int SIDE = 4;

		private AATreeControl tree;
		private Rectangle bounds;

		//------------------------------------------------------------
		public RootSidePicker(AATreeControl tree)
			: base()
		{
			this.tree = tree;
			Init();
			// The pictures are added to the tree control itself, so Bounds is in the tree's client
			// coordinates.
			tree.Controls.AddRange(new Control[] { bottom, top, right, left });
			BringToFront();
		}

		//------------------------------------------------------------
		public Rectangle Bounds
		{
			// Centres each picture along its edge, inset by SIDE. With bounds (0,0,400,300) and
			// 32x32 images: left (4,134), right (364,134), top (184,4), bottom (184,264).
			set
			{
				if (value != bounds)
				{
					bounds = value;
					left.Location = new Point(bounds.X + SIDE,
						bounds.Y + (bounds.Height - left.Height) / 2);

					right.Location = new Point(bounds.Right - right.Width - SIDE,
						bounds.Y + (bounds.Height - right.Height) / 2);

					top.Location = new Point(bounds.X + (bounds.Width - top.Width) / 2,
						bounds.Y + SIDE);

					bottom.Location = new Point(bounds.X + (bounds.Width - bottom.Width) / 2,
						bounds.Bottom - bottom.Height - SIDE);
				}
			}

			get { return bounds; }
		}

		//------------------------------------------------------------
		protected override void BringToFront()
		{
			// The sequence below leaves bottom at index 0 of the tree's controls, so finding it
			// there means the pictures are already in front and the reordering is skipped.
			if (tree.Controls[0] != bottom)
			{
				top.BringToFront();
				left.BringToFront();
				right.BringToFront();
				bottom.BringToFront();
			}
		}

		//------------------------------------------------------------
		public override void OnDragDropped(Side side)
		{
			tree.SidePickerDrop(null, side);
		}
	}
	
	#endregion
}
