/*
 * Wraps raw GDI handles in disposable objects. GdiSelect restores a device context's earlier
 * selection when disposed, and DeviceContextState carries a saved-state number. The GdiObject
 * subclasses delete their brush or bitmap handle on disposal and then clear it. GdiBitmap asks GDI
 * for its dimensions only on the first request.
 */
namespace qualelia.View.Common
{
	using System;
	using System.Drawing;
	using System.Drawing.Drawing2D;
	using System.Runtime.InteropServices;

	/// <summary>
	/// Returned when a GDI object is selected into a device context. Disposing it
	/// re-selects the original object into the device context, so it is meant to be used in a using() statement.
	/// </summary>
	public sealed class GdiSelect : IDisposable 
	{
		internal GdiSelect(IntPtr hObject, IntPtr hdc)
		{
			this.hObject = hObject;
			this.hdc     = hdc;
		}

		/// <summary>
		/// The finalizer also restores the selection, so a GdiSelect that is never disposed still
		/// puts the object back, but only when the collector runs.
		/// </summary>
		~GdiSelect() { InternalDispose(); }
		public void Dispose() 
		{ 
			InternalDispose();
			// Suppressing finalization stops the restore from running a second time after an
			// explicit Dispose.
			GC.SuppressFinalize(this);
		}
		
		private void InternalDispose()
		{
			NativeGdi.SelectObject(new HandleRef(null, hdc), new HandleRef(null, hObject));
			GC.KeepAlive(this);
		}

		private IntPtr hObject = IntPtr.Zero;
		private IntPtr hdc = IntPtr.Zero;
	}

	/// <summary>
	/// Represents a saved device context state.
	/// </summary>
	public sealed class DeviceContextState
	{
		internal DeviceContextState(int state)	{ this.state = state; }
    
		internal int state = 0;
	}

	public class GdiBrush : GdiObject
	{
		public GdiBrush(Color color) : base( NativeGdi.CreateSolidBrush(ColorTranslator.ToWin32(color)) ) {}
		public GdiBrush(IntPtr brush, bool immutable) : base(brush) {this.immutable = immutable;}	
		protected override void Dispose(bool disposing)
		{
			// A brush wrapped with immutable set to true is never deleted here; the Color
			// constructor leaves immutable false, so brushes it creates are deleted.
			if( !immutable )
				if( this.Handle != IntPtr.Zero )
				{
					NativeGdi.DeleteObject(this.Handle);
					// Clearing the handle makes a repeated Dispose skip DeleteObject.
					this.ClearHandle();
				}
		}
		private bool immutable;
	}

	public class GdiBitmap : GdiObject
	{
		public GdiBitmap(IntPtr bitmap) : base(bitmap) {}
        public static GdiBitmap FromBitmap(Bitmap bitmap)
        {
            return new GdiBitmap(bitmap.GetHbitmap());
        }
        public static GdiBitmap FromBitmap(Bitmap bitmap, Color color)
        {
            // The color is the background that GetHbitmap places behind transparent pixels.
            return new GdiBitmap(bitmap.GetHbitmap(color));
        }
        protected override void Dispose(bool disposing)
		{
			if( this.Handle != IntPtr.Zero )
			{
				NativeGdi.DeleteObject(this.Handle);
				this.ClearHandle();
			}
		}
		public Size Size
		{
			get
			{
				if( !sizeAvailable )
					LoadSize();
				return size;
			}
		}
		public int Width
		{
			get
			{
				if( !sizeAvailable )
					LoadSize();
				return size.Width;
			}
		}
		public int Height
		{
			get
			{
				if( !sizeAvailable )
					LoadSize();
				return size.Height;
			}
		}
		/// <summary>
		/// GetObject fills a BITMAP structure for the handle and only its width and height are
		/// kept; sizeAvailable stops later reads from calling GDI again.
		/// </summary>
		private void LoadSize()
		{
			NativeGdi.BITMAP Bitmap = new NativeGdi.BITMAP();
			NativeGdi.GetObject(this.Handle, Marshal.SizeOf(typeof(NativeGdi.BITMAP)), ref Bitmap);
			size = new Size(Bitmap.bmWidth, Bitmap.bmHeight);
			sizeAvailable = true;
		}

		private Size size;
		private bool sizeAvailable = false;
	}
}
