/*
 * Receives NewJpeg events through _IC21TrackerDisplayEvents3 and forwards the JPEG bytes to
 * m_NewJpegDelegate.
 */
using System;
using System.Runtime.InteropServices;

namespace ZenriTec
{
	[ClassInterface(ClassInterfaceType.None), TypeLibType(TypeLibTypeFlags.FHidden)]
		public sealed class _IC21TrackerDisplayEvents3_SinkHelper: _IC21TrackerDisplayEvents3
	{
		public _IC21TrackerDisplayEvents3_NewJpegEventHandler m_NewJpegDelegate;
		public int m_dwCookie;
		internal _IC21TrackerDisplayEvents3_SinkHelper()
		{
			m_dwCookie = 0;
			m_NewJpegDelegate = null;
		}

		public void NewJpeg(Byte[] jpegData) 
		{
			// When no handler is assigned, the event is silently ignored.
			if (m_NewJpegDelegate != null) m_NewJpegDelegate(jpegData);
		}

	}
}
