// Stand-in for the ZenriTec tracker display ActiveX control (CC21TrackerDisplay, wrapped by AxZenriTec.AxCC21TrackerDisplay)
// and for the camera image server behind it. The "image server" is a folder: ControlAddress names it when it is an
// existing folder, otherwise the folder comes from the setting ZenriTec.ImageServerRoot (app.config appSettings) or the
// environment variable ZENRITEC_IMAGE_ROOT, else <LocalApplicationData>/ZenriTec/ImageServer. The camera SourceName is a
// sub-folder holding the camera's frames (*.jpg, *.jpeg, *.png, *.bmp); a frame's timecode (FILETIME) is the file's
// last-write time. Command "LIVE" shows the newest frame and follows new ones, "REPLAY" plays from GotoTimeCode at
// ReplaySpeed; setting GotoTimeCode seeks. Without frames a blank placeholder is drawn. NetworkStatusChange fires when the
// camera folder appears or goes away, NewImage for every frame shown. Seek steps frame by frame, Zoom/SetZoomCenter show a
// part of the frame enlarged, GetRecordSegments lists the recorded runs, SaveAVIFileRange writes frames as an MJPEG AVI.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Configuration;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Windows.Forms;
using ZenriTec;

namespace AxZenriTec
{
    public class _IC21TrackerDisplayEvents_NetworkStatusChangeEvent
    {
        public bool failure;
        public _IC21TrackerDisplayEvents_NetworkStatusChangeEvent(bool failure) { this.failure = failure; }
    }
    public delegate void _IC21TrackerDisplayEvents_NetworkStatusChangeEventHandler(object sender, _IC21TrackerDisplayEvents_NetworkStatusChangeEvent e);

    public class _IC21TrackerDisplayEvents_NewImageEvent
    {
        public long timeCode;
        public _IC21TrackerDisplayEvents_NewImageEvent(long timeCode) { this.timeCode = timeCode; }
    }
    public delegate void _IC21TrackerDisplayEvents_NewImageEventHandler(object sender, _IC21TrackerDisplayEvents_NewImageEvent e);

    public partial class AxCC21TrackerDisplay : Control, ISupportInitialize
    {
        private class Frame { public string File; public long Time; }

        private readonly Timer timer = new Timer();
        private List<Frame> frames = new List<Frame>();
        private int current = -1;
        private Image image;
        private string controlAddress = "", sourceName = "", command = "";
        private bool networkFailure = true, initializing, replaying;
        private DateTime lastScan = DateTime.MinValue, playClock;
        private long playStartTime;

        public AxCC21TrackerDisplay()
        {
            SetStyle(ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer | ControlStyles.ResizeRedraw | ControlStyles.UserPaint, true);
            BackColor = Color.Black;
            timer.Interval = 200;
            timer.Tick += (s, e) => Tick();
        }

        public event _IC21TrackerDisplayEvents_NetworkStatusChangeEventHandler NetworkStatusChange;
        public event _IC21TrackerDisplayEvents_NewImageEventHandler NewImage;

        public void BeginInit() { initializing = true; }
        public void EndInit() { initializing = false; Connect(); }

        public bool ReversePlay { get; set; }
        public bool KeyFrameOnly { get; set; }
        public ANNOTATIONTYPE Annotations { get; set; }
        public double ReplaySpeed { get; set; } = 1.0;
        private double zoom = 1.0;
        private Point zoomCenter = new Point(-1, -1);

        /// <summary>Magnification of the frame (1 = whole frame).</summary>
        public double Zoom { get { return zoom; } set { zoom = Math.Max(1.0, value); Invalidate(); } }

        /// <summary>Centre of the zoomed part, in image pixels.</summary>
        public void SetZoomCenter(int x, int y)
        {
            zoomCenter = new Point(x, y);
            Invalidate();
        }

        /// <summary>Moves the shown frame by displacement frames (negative = back).</summary>
        public void Seek(int displacement)
        {
            Scan();
            if (frames.Count == 0) return;
            int target = Math.Max(0, Math.Min(frames.Count - 1, (current < 0 ? 0 : current) + displacement));
            ShowFrame(target);
            if (replaying) StartReplay();
        }

        /// <summary>Recorded runs within [startTime, endTime]: frames less than 5 s apart form one segment.</summary>
        public void GetRecordSegments(long startTime, long endTime, out RECORD_SEGMENT[] segments)
        {
            const long MaxGap = 5L * 10000000L;
            Scan();
            List<RECORD_SEGMENT> list = new List<RECORD_SEGMENT>();
            foreach (Frame f in frames)
            {
                if (f.Time < startTime || f.Time > endTime) continue;
                if (list.Count > 0 && f.Time - list[list.Count - 1].End <= MaxGap)
                {
                    RECORD_SEGMENT last = list[list.Count - 1];
                    last.End = f.Time;
                    list[list.Count - 1] = last;
                }
                else
                    list.Add(new RECORD_SEGMENT { start = f.Time, End = f.Time });
            }
            segments = list.ToArray();
        }

        /// <summary>Writes the frames with timecodes in [startTime, endTime] as a Motion-JPEG AVI; throws when there are none.</summary>
        public void SaveAVIFileRange(string fileName, long startTime, long endTime)
        {
            Scan();
            List<Frame> range = frames.FindAll(f => f.Time >= startTime && f.Time <= endTime);
            if (range.Count == 0)
                throw new InvalidOperationException("No recorded images between the given times.");
            Size size;
            using (FileStream fs = File.OpenRead(range[0].File))
            using (Image first = Image.FromStream(fs))
                size = first.Size;
            List<byte[]> jpegs = new List<byte[]>();
            foreach (Frame f in range)
            {
                using (FileStream fs = File.OpenRead(f.File))
                using (Image img = Image.FromStream(fs))
                using (Bitmap b = new Bitmap(size.Width, size.Height))
                using (MemoryStream ms = new MemoryStream())
                {
                    using (Graphics g = Graphics.FromImage(b)) g.DrawImage(img, 0, 0, size.Width, size.Height);
                    b.Save(ms, ImageFormat.Jpeg);
                    jpegs.Add(ms.ToArray());
                }
            }
            long span = range[range.Count - 1].Time - range[0].Time;
            int usPerFrame = range.Count > 1 ? (int)Math.Max(33333, Math.Min(10000000, span / 10 / (range.Count - 1))) : 1000000;
            MjpegAvi.Write(fileName, size, usPerFrame, jpegs);
        }
        public bool OverlayVisible { get; private set; } = true;

        public void ShowOverlay(bool show, bool recompose)
        {
            OverlayVisible = show;
            if (recompose) Invalidate();
        }

        /// <summary>Image server address: an existing folder, or any address (then the configured root is used).</summary>
        public string ControlAddress
        {
            get { return controlAddress; }
            set { controlAddress = value ?? ""; Connect(); }
        }

        /// <summary>Camera name: the sub-folder of the image server holding its frames.</summary>
        public string SourceName
        {
            get { return sourceName; }
            set { sourceName = value ?? ""; Connect(); }
        }

        public bool NetworkFailure { get { return networkFailure; } }
        public int ImageWidth { get { return image != null ? image.Width : 640; } }
        public int ImageHeight { get { return image != null ? image.Height : 480; } }

        /// <summary>"LIVE" or "REPLAY" (others stop playing).</summary>
        public string Command
        {
            get { return command; }
            set
            {
                command = (value ?? "").Trim().ToUpperInvariant();
                replaying = command == "REPLAY";
                if (command == "LIVE")
                {
                    Scan();
                    ShowFrame(frames.Count - 1);
                }
                else if (replaying)
                    StartReplay();
                UpdateTimer();
            }
        }

        /// <summary>Seeks to the frame at or before the given FILETIME.</summary>
        public long GotoTimeCode
        {
            get { return CurrentTimeCode; }
            set
            {
                Scan();
                ShowFrame(IndexAt(value));
                if (replaying) StartReplay();
            }
        }

        public long CurrentTimeCode { get { return current >= 0 && current < frames.Count ? frames[current].Time : 0; } }
        public long MinTimeCodeRing0 { get { Scan(); return frames.Count > 0 ? frames[0].Time : 0; } }
        public long MaxTimeCodeRing0 { get { Scan(); return frames.Count > 0 ? frames[frames.Count - 1].Time : 0; } }

        /// <summary>Saves the frame shown as a JPEG file.</summary>
        public void SaveJPEGFile(string fileName, uint quality)
        {
            // The quality argument is ignored in this stub: the bitmap is saved with GDI+'s
            // default JPEG encoder settings, whereas the control's quality argument sets the
            // compression of the saved file.
            using (Bitmap b = Snapshot()) b.Save(fileName, ImageFormat.Jpeg);
        }

        private Bitmap Snapshot()
        {
            Bitmap b = new Bitmap(ImageWidth, ImageHeight);
            using (Graphics g = Graphics.FromImage(b))
            {
                if (image != null) g.DrawImage(image, 0, 0, b.Width, b.Height); else g.Clear(Color.Black);
            }
            return b;
        }

        internal static string ServerRoot(string address)
        {
            if (!string.IsNullOrEmpty(address) && Directory.Exists(address)) return address;
            string root = null;
            try { root = ConfigurationManager.AppSettings["ZenriTec.ImageServerRoot"]; } catch (ConfigurationErrorsException) { }
            if (string.IsNullOrEmpty(root)) root = Environment.GetEnvironmentVariable("ZENRITEC_IMAGE_ROOT");
            if (string.IsNullOrEmpty(root)) root = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "ZenriTec", "ImageServer");
            return root;
        }

        private string SourceFolder
        {
            get { return sourceName.Length == 0 ? null : Path.Combine(ServerRoot(controlAddress), sourceName); }
        }

        private void Connect()
        {
            if (initializing) return;
            lastScan = DateTime.MinValue;
            Scan();
            if (command == "LIVE" || command.Length == 0) ShowFrame(frames.Count - 1);
            UpdateTimer();
        }

        /// <summary>Re-reads the camera folder (at most twice a second) and reports a change of its availability.</summary>
        private void Scan()
        {
            if ((DateTime.Now - lastScan).TotalMilliseconds < 500) return;
            lastScan = DateTime.Now;
            string folder = SourceFolder;
            bool failure = folder == null || !Directory.Exists(folder);
            List<Frame> list = new List<Frame>();
            if (!failure)
            {
                foreach (string f in Directory.GetFiles(folder))
                {
                    string ext = Path.GetExtension(f).ToLowerInvariant();
                    if (ext == ".jpg" || ext == ".jpeg" || ext == ".png" || ext == ".bmp")
                        list.Add(new Frame { File = f, Time = File.GetLastWriteTimeUtc(f).ToFileTimeUtc() });
                }
                list.Sort((a, b) => a.Time != b.Time ? a.Time.CompareTo(b.Time) : string.CompareOrdinal(a.File, b.File));
            }
            long shown = CurrentTimeCode;
            frames = list;
            current = shown == 0 ? -1 : Math.Min(IndexAt(shown), frames.Count - 1);
            if (failure != networkFailure)
            {
                networkFailure = failure;
                if (NetworkStatusChange != null) NetworkStatusChange(this, new _IC21TrackerDisplayEvents_NetworkStatusChangeEvent(failure));
            }
        }

        private int IndexAt(long time)
        {
            int idx = -1;
            for (int i = 0; i < frames.Count && frames[i].Time <= time; i++) idx = i;
            return idx < 0 && frames.Count > 0 ? 0 : idx;
        }

        private void ShowFrame(int index)
        {
            if (index < 0 || index >= frames.Count)
            {
                current = -1;
                SetImage(null);
                return;
            }
            if (index == current && image != null) return;
            current = index;
            try
            {
                using (FileStream fs = File.OpenRead(frames[index].File))
                using (Image img = Image.FromStream(fs))
                    SetImage(new Bitmap(img));
            }
            catch (Exception) { SetImage(null); }
            if (NewImage != null) NewImage(this, new _IC21TrackerDisplayEvents_NewImageEvent(frames[index].Time));
        }

        private void SetImage(Image img)
        {
            Image old = image;
            image = img;
            if (old != null) old.Dispose();
            Invalidate();
        }

        private void StartReplay()
        {
            playClock = DateTime.UtcNow;
            playStartTime = CurrentTimeCode;
        }

        private void UpdateTimer()
        {
            timer.Enabled = !initializing && (command == "LIVE" || replaying) && !IsDisposed;
        }

        private void Tick()
        {
            Scan();
            if (command == "LIVE")
                ShowFrame(frames.Count - 1);
            else if (replaying && frames.Count > 0)
            {
                // playback position = start + elapsed × speed (negative speed plays backwards)
                double elapsedTicks = (DateTime.UtcNow - playClock).Ticks * ReplaySpeed;
                long pos = playStartTime + (long)elapsedTicks;
                ShowFrame(IndexAt(pos));
            }
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            Graphics g = e.Graphics;
            g.Clear(BackColor);
            if (image != null && zoom > 1.0)
            {
                float w = (float)(image.Width / zoom), h = (float)(image.Height / zoom);
                float cx = zoomCenter.X < 0 ? image.Width / 2f : zoomCenter.X, cy = zoomCenter.Y < 0 ? image.Height / 2f : zoomCenter.Y;
                RectangleF src = new RectangleF(Math.Max(0, Math.Min(image.Width - w, cx - w / 2)), Math.Max(0, Math.Min(image.Height - h, cy - h / 2)), w, h);
                g.DrawImage(image, ClientRectangle, src, GraphicsUnit.Pixel);
            }
            else if (image != null)
                g.DrawImage(image, ClientRectangle);
            else
            {
                // blank placeholder: a frame with a cross
                using (Pen p = new Pen(Color.DimGray))
                {
                    Rectangle r = ClientRectangle;
                    r.Width -= 1; r.Height -= 1;
                    g.DrawRectangle(p, r);
                    g.DrawLine(p, r.Left, r.Top, r.Right, r.Bottom);
                    g.DrawLine(p, r.Left, r.Bottom, r.Right, r.Top);
                }
            }
            if (OverlayVisible && Annotations != ANNOTATIONTYPE.ANNO_NONE)
            {
                string text = "";
                if ((Annotations & ANNOTATIONTYPE.ANNO_SOURCE_NAME) != 0) text += sourceName + "  ";
                if ((Annotations & ANNOTATIONTYPE.ANNO_DATETIME) != 0 && current >= 0) text += DateTime.FromFileTimeUtc(frames[current].Time).ToLocalTime().ToString("G");
                if ((Annotations & ANNOTATIONTYPE.ANNO_NETWORKERROR) != 0 && networkFailure) text += "  no connection";
                if (text.Length > 0) TextRenderer.DrawText(g, text, Font, new Point(4, 4), Color.White);
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                timer.Dispose();
                SetImage(null);
            }
            base.Dispose(disposing);
        }
    }
}
