// Stand-in for a go1984 server's scene export (s=requestavi): the scene's frames, made as the
// scene frames are, put into a plain Motion-JPEG AVI (RIFF 'AVI ', one 'MJPG' video stream).
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace go1984Server
{
    public static class AviWriter
    {
        /// <summary>A Motion-JPEG AVI of the given JPEG frames.</summary>
        public static byte[] Write(IList<byte[]> frames, int width, int height, int microSecondsPerFrame)
        {
            var movi = new MemoryStream();
            var movieWriter = new BinaryWriter(movi);
            var index = new List<(int Offset, int Size)>();
            movieWriter.Write(Ascii("movi"));
            foreach (var frame in frames)
            {
                index.Add(((int)movi.Position, frame.Length));
                movieWriter.Write(Ascii("00dc"));
                movieWriter.Write(frame.Length);
                movieWriter.Write(frame);
                if (frame.Length % 2 == 1)
                    movieWriter.Write((byte)0);
            }
            int maxFrame = 0;
            foreach (var frame in frames)
                maxFrame = Math.Max(maxFrame, frame.Length);

            var output = new MemoryStream();
            var w = new BinaryWriter(output);
            w.Write(Ascii("RIFF"));
            w.Write(0); // patched below
            w.Write(Ascii("AVI "));

            // hdrl: avih + strl(strh, strf)
            var strl = new MemoryStream();
            var s = new BinaryWriter(strl);
            s.Write(Ascii("strl"));
            s.Write(Ascii("strh"));
            s.Write(56);
            s.Write(Ascii("vids"));
            s.Write(Ascii("MJPG"));
            s.Write(0); // flags
            s.Write((short)0); // priority
            s.Write((short)0); // language
            s.Write(0); // initial frames
            s.Write(microSecondsPerFrame); // scale
            s.Write(1000000); // rate
            s.Write(0); // start
            s.Write(frames.Count); // length
            s.Write(maxFrame); // suggested buffer size
            s.Write(-1); // quality
            s.Write(0); // sample size
            s.Write((short)0);
            s.Write((short)0);
            s.Write((short)width);
            s.Write((short)height);
            s.Write(Ascii("strf"));
            s.Write(40);
            s.Write(40);
            s.Write(width);
            s.Write(height);
            s.Write((short)1);
            s.Write((short)24);
            s.Write(Ascii("MJPG"));
            s.Write(width * height * 3);
            s.Write(0);
            s.Write(0);
            s.Write(0);
            s.Write(0);

            var hdrl = new MemoryStream();
            var h = new BinaryWriter(hdrl);
            h.Write(Ascii("hdrl"));
            h.Write(Ascii("avih"));
            h.Write(56);
            h.Write(microSecondsPerFrame);
            h.Write(maxFrame * Math.Max(1, 1000000 / Math.Max(1, microSecondsPerFrame)));
            h.Write(0); // padding granularity
            h.Write(0x10); // AVIF_HASINDEX
            h.Write(frames.Count);
            h.Write(0); // initial frames
            h.Write(1); // streams
            h.Write(maxFrame);
            h.Write(width);
            h.Write(height);
            h.Write(0);
            h.Write(0);
            h.Write(0);
            h.Write(0);
            h.Write(Ascii("LIST"));
            h.Write((int)strl.Length);
            h.Write(strl.ToArray());

            w.Write(Ascii("LIST"));
            w.Write((int)hdrl.Length);
            w.Write(hdrl.ToArray());

            w.Write(Ascii("LIST"));
            w.Write((int)movi.Length);
            w.Write(movi.ToArray());

            w.Write(Ascii("idx1"));
            w.Write(index.Count * 16);
            foreach (var entry in index)
            {
                w.Write(Ascii("00dc"));
                w.Write(0x10); // AVIIF_KEYFRAME
                w.Write(entry.Offset); // from the 'movi' fourcc
                w.Write(entry.Size);
            }

            w.Flush();
            var bytes = output.ToArray();
            BitConverter.GetBytes(bytes.Length - 8).CopyTo(bytes, 4);
            return bytes;
        }

        private static byte[] Ascii(string fourcc)
        {
            return Encoding.ASCII.GetBytes(fourcc);
        }
    }
}
