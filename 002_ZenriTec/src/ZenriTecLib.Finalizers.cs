namespace ZenriTec
{
    using System;
    using System.Runtime.InteropServices;

    internal sealed partial class _IC21TrackerDisplayEvents2_EventProvider
    {
        // The finalization Dispose runs at once: unadvises every helper still advised and releases the
        // connection point. The destructor runs it when Dispose was not called.
        ~_IC21TrackerDisplayEvents2_EventProvider()
        {
            ReleaseSinks();
        }

        private void ReleaseSinks()
        {
            lock (this)
            {
                if (m_ConnectionPoint == null) return;
                try
                {
                    foreach (_IC21TrackerDisplayEvents2_SinkHelper helper in m_aEventSinkHelpers) m_ConnectionPoint.Unadvise(helper.m_dwCookie);
                    Marshal.ReleaseComObject(m_ConnectionPoint);
                }
                catch (Exception)
                {
                }
                m_ConnectionPoint = null;
                m_aEventSinkHelpers = null;
            }
        }
    }

    internal sealed partial class _IC21TrackerDisplayEvents3_EventProvider
    {
        // The finalization Dispose runs at once: unadvises every helper still advised and releases the
        // connection point. The destructor runs it when Dispose was not called.
        ~_IC21TrackerDisplayEvents3_EventProvider()
        {
            ReleaseSinks();
        }

        private void ReleaseSinks()
        {
            lock (this)
            {
                if (m_ConnectionPoint == null) return;
                try
                {
                    foreach (_IC21TrackerDisplayEvents3_SinkHelper helper in m_aEventSinkHelpers) m_ConnectionPoint.Unadvise(helper.m_dwCookie);
                    Marshal.ReleaseComObject(m_ConnectionPoint);
                }
                catch (Exception)
                {
                }
                m_ConnectionPoint = null;
                m_aEventSinkHelpers = null;
            }
        }
    }
}
