// Part of the ZenriTec tracker display stand-in: writes JPEG frames as a Motion-JPEG AVI file (RIFF 'AVI ' with one
// video stream 'MJPG', the frames as '00dc' chunks and an 'idx1' index), for AxCC21TrackerDisplay.SaveAVIFileRange.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Text;

namespace AxZenriTec
{
    internal static class MjpegAvi
    {
        public static void Write(string fileName, Size size, int microSecPerFrame, List<byte[]> frames)
        {
            int maxFrame = 0;
            foreach (byte[] f in frames) maxFrame = Math.Max(maxFrame, f.Length);
            using (FileStream fs = File.Create(fileName))
            using (BinaryWriter w = new BinaryWriter(fs))
            {
                long riffSize = Begin(w, "RIFF", "AVI ");

                long hdrl = Begin(w, "LIST", "hdrl");
                Chunk(w, "avih");
                w.Write(56);
                w.Write(microSecPerFrame);
                w.Write(maxFrame * (1000000 / Math.Max(1, microSecPerFrame)));   // max bytes per second
                w.Write(0);                    // padding granularity
                w.Write(0x10);                 // AVIF_HASINDEX
                w.Write(frames.Count);
                w.Write(0);                    // initial frames
                w.Write(1);                    // streams
                w.Write(maxFrame);             // suggested buffer size
                w.Write(size.Width);
                w.Write(size.Height);
                w.Write(new byte[16]);         // reserved

                long strl = Begin(w, "LIST", "strl");
                Chunk(w, "strh");
                w.Write(56);
                w.Write(Encoding.ASCII.GetBytes("vids"));
                w.Write(Encoding.ASCII.GetBytes("MJPG"));
                w.Write(0);                    // flags
                w.Write((short)0);             // priority
                w.Write((short)0);             // language
                w.Write(0);                    // initial frames
                w.Write(microSecPerFrame);     // scale
                w.Write(1000000);              // rate → rate/scale frames per second
                w.Write(0);                    // start
                w.Write(frames.Count);         // length
                w.Write(maxFrame);             // suggested buffer size
                w.Write(-1);                   // quality
                w.Write(0);                    // sample size
                w.Write((short)0); w.Write((short)0); w.Write((short)size.Width); w.Write((short)size.Height);

                Chunk(w, "strf");
                w.Write(40);
                w.Write(40);                   // BITMAPINFOHEADER size
                w.Write(size.Width);
                w.Write(size.Height);
                w.Write((short)1);             // planes
                w.Write((short)24);            // bit count
                w.Write(Encoding.ASCII.GetBytes("MJPG"));
                w.Write(size.Width * size.Height * 3);
                w.Write(0); w.Write(0); w.Write(0); w.Write(0);
                End(w, strl);
                End(w, hdrl);

                long movi = Begin(w, "LIST", "movi");
                long moviData = movi + 4;      // offsets in idx1 count from the movi fourcc
                List<int[]> index = new List<int[]>();
                foreach (byte[] f in frames)
                {
                    index.Add(new[] { (int)(fs.Position - moviData), f.Length });
                    Chunk(w, "00dc");
                    w.Write(f.Length);
                    w.Write(f);
                    if (f.Length % 2 == 1) w.Write((byte)0);
                }
                End(w, movi);

                Chunk(w, "idx1");
                w.Write(index.Count * 16);
                foreach (int[] e in index)
                {
                    w.Write(Encoding.ASCII.GetBytes("00dc"));
                    w.Write(0x10);             // AVIIF_KEYFRAME
                    w.Write(e[0]);
                    w.Write(e[1]);
                }
                End(w, riffSize);
            }
        }

        private static void Chunk(BinaryWriter w, string id)
        {
            w.Write(Encoding.ASCII.GetBytes(id));
        }

        /// <summary>Writes "id size type" with a size placeholder; returns the position of the size field.</summary>
        private static long Begin(BinaryWriter w, string id, string type)
        {
            Chunk(w, id);
            long pos = w.BaseStream.Position;
            w.Write(0);
            Chunk(w, type);
            return pos;
        }

        private static void End(BinaryWriter w, long sizePos)
        {
            long end = w.BaseStream.Position;
            w.BaseStream.Position = sizePos;
            w.Write((int)(end - sizePos - 4));
            w.BaseStream.Position = end;
        }
    }
}
