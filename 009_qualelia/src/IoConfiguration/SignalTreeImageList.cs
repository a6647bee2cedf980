using System;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using System.Reflection;
using System.IO;

using qualelia;

namespace qualelia.IoConfiguration
{

	/// <summary> 
	/// Provides methods and data to access the signal tree image list.
	/// </summary>
	public class SignalTreeImageList
	{
		[DllImport("comctl32.dll", EntryPoint="ImageList_SetOverlayImage")]
		private static extern int ImageList_SetOverlayImage(IntPtr handle, int iImage, int iOverlay);
		public static readonly int OverlayInvalid = 1;
		public static readonly int OverlayDisabled = 2;
		public static readonly int OverlayNew = 3;
		public static readonly int OverlayProcessorError = 4;
		public static readonly int OverlayLocked = 5;
		private static ImageList list;

		public static ImageList List
		{
			get { return list; }
		}

		/// <remarks>
		/// Use reflection on self to load embedded resource.
		/// May thrown an exception.
		/// </remarks>
		static SignalTreeImageList()
		{
            list = new ImageList();
			list.ColorDepth = ColorDepth.Depth24Bit;
			list.ImageSize = new Size(16, 16);
			list.TransparentColor = Color.Magenta;

			Assembly assembly = Assembly.GetAssembly(typeof(SignalTreeImageList));
			Stream stream = assembly.GetManifestResourceStream("qualelia.SignalTreeImageList.bmp");
			Bitmap bmp = stream != null ? new Bitmap(stream) : new Bitmap(16 * 128, 16); // blank when the image resource is absent
			list.Images.AddStrip(bmp);

			// set overlays (comctl32: Windows only)
			if (Environment.OSVersion.Platform != PlatformID.Win32NT)
				return;
			ImageList_SetOverlayImage(list.Handle, 24, OverlayInvalid);
			ImageList_SetOverlayImage(list.Handle, 25, OverlayDisabled);
			ImageList_SetOverlayImage(list.Handle, 61, OverlayNew);
			ImageList_SetOverlayImage(list.Handle, 70, OverlayProcessorError);
			ImageList_SetOverlayImage(list.Handle, 84, OverlayLocked);
		}
	}

}
