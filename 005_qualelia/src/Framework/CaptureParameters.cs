/*
 * CaptureParameters: what a screen-capture server records (CaptureConnection stores them in its
 * XML): target folder and its account, disk quota in bytes, length of one file, capture mode,
 * frame rate, region and monitor.
 */
using System;
using System.Drawing;

namespace qualelia.Capture
{
    public enum CaptureMode
    {
        FullScreen = 0,
        Region = 1,
        Monitor = 2
    }

    [Serializable]
    public class CaptureParameters
    {
        public string FilePath = string.Empty;
        public string FileUserName = string.Empty;
        public string FilePassword = string.Empty;
        public long Quota = 0;
        public TimeSpan FileTime = TimeSpan.FromMinutes(10);
        public CaptureMode Mode = CaptureMode.FullScreen;
        public int Fps = 10;
        public Rectangle ScreenRegion = Rectangle.Empty;
        public int MonitorIndex = 0;
    }
}
