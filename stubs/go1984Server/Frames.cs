// Stand-in for a go1984 server's camera images: each JPEG frame is drawn for the request's
// camera and time (its colour, a bar that moves with the time, the camera's name and the time
// written on it) and encoded by the native codec stand-in (stubs/native, WeldaviaHPC71's
// JpegEncode over libturbojpeg). Nothing is read from fixed files.
using System;
using System.Globalization;
using System.Runtime.InteropServices;

namespace go1984Server
{
    public static class FrameMaker
    {
        private const int JC_BGRA = 7;
        private const int JS_411 = 3; // 4:2:0 in the stand-in's mapping

        [DllImport("WeldaviaHPC71.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern int JpegEncode(IntPtr jpeg, int jpegSize, IntPtr bitmap, int bitmapSize, int stride,
            int width, int height, int color, int sampling, int restart, int huffOpt, int quality);

        /// <summary>The JPEG of <paramref name="camera"/> at <paramref name="time"/>.</summary>
        public static byte[] Make(StandInCamera camera, DateTime time, int width = 320, int height = 240, int quality = 75)
        {
            width = Math.Max(16, width);
            height = Math.Max(16, height);
            quality = Math.Min(100, Math.Max(1, quality));
            int stride = width * 4;
            var pixels = new byte[stride * height];
            byte r = camera.Color[0], g = camera.Color[1], b = camera.Color[2];

            // Background: the camera's colour, darker towards the bottom.
            for (int y = 0; y < height; y++)
            {
                double shade = 1.0 - 0.5 * y / height;
                byte br = (byte)(r * shade), bg = (byte)(g * shade), bb = (byte)(b * shade);
                int row = y * stride;
                for (int x = 0; x < width; x++)
                {
                    int p = row + x * 4;
                    pixels[p] = bb;
                    pixels[p + 1] = bg;
                    pixels[p + 2] = br;
                    pixels[p + 3] = 255;
                }
            }

            // A bar that sweeps across once every ten seconds: consecutive frames differ.
            long ms = time.Ticks / TimeSpan.TicksPerMillisecond;
            int barX = (int)(ms % 10000 * (width - 8) / 10000);
            FillRect(pixels, stride, width, height, barX, height / 2, 8, height / 2 - 2, 230, 230, 230);

            // The camera's name and the frame's time.
            int scale = Math.Max(1, width / 160);
            DrawText(pixels, stride, width, height, 4, 4, (camera.Name ?? camera.Id).ToUpperInvariant(), scale);
            DrawText(pixels, stride, width, height, 4, 4 + 9 * scale, time.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture), scale);
            DrawText(pixels, stride, width, height, 4, 4 + 18 * scale, time.ToString("HH:mm:ss.fff", CultureInfo.InvariantCulture), scale);
            return Encode(pixels, stride, width, height, quality);
        }

        /// <summary>Encodes BGRA pixels through the native codec stand-in.</summary>
        public static byte[] Encode(byte[] bgra, int stride, int width, int height, int quality)
        {
            var jpeg = new byte[width * height * 4 + 65536];
            var pin = GCHandle.Alloc(bgra, GCHandleType.Pinned);
            var pout = GCHandle.Alloc(jpeg, GCHandleType.Pinned);
            try
            {
                int length = JpegEncode(pout.AddrOfPinnedObject(), jpeg.Length, pin.AddrOfPinnedObject(), bgra.Length, stride,
                    width, height, JC_BGRA, JS_411, 0, 0, quality);
                if (length <= 0)
                    throw new InvalidOperationException("JpegEncode failed");
                Array.Resize(ref jpeg, length);
                return jpeg;
            }
            finally
            {
                pout.Free();
                pin.Free();
            }
        }

        private static void FillRect(byte[] px, int stride, int width, int height, int x0, int y0, int w, int h, byte r, byte g, byte b)
        {
            for (int y = Math.Max(0, y0); y < Math.Min(height, y0 + h); y++)
            {
                for (int x = Math.Max(0, x0); x < Math.Min(width, x0 + w); x++)
                {
                    int p = y * stride + x * 4;
                    px[p] = b;
                    px[p + 1] = g;
                    px[p + 2] = r;
                }
            }
        }

        private static void DrawText(byte[] px, int stride, int width, int height, int x, int y, string text, int scale)
        {
            foreach (char c in text)
            {
                byte[] glyph = Glyph(c);
                for (int col = 0; col < 5; col++)
                {
                    for (int row = 0; row < 7; row++)
                    {
                        if ((glyph[col] >> row & 1) != 0)
                            FillRect(px, stride, width, height, x + col * scale, y + row * scale, scale, scale, 255, 255, 255);
                    }
                }
                x += 6 * scale;
            }
        }

        // The classic 5x7 font, one byte a column, bit 0 at the top.
        private static byte[] Glyph(char c)
        {
            switch (c)
            {
                case '-': return new byte[] { 0x08, 0x08, 0x08, 0x08, 0x08 };
                case '.': return new byte[] { 0x00, 0x60, 0x60, 0x00, 0x00 };
                case '/': return new byte[] { 0x20, 0x10, 0x08, 0x04, 0x02 };
                case ':': return new byte[] { 0x00, 0x36, 0x36, 0x00, 0x00 };
                case '0': return new byte[] { 0x3E, 0x51, 0x49, 0x45, 0x3E };
                case '1': return new byte[] { 0x00, 0x42, 0x7F, 0x40, 0x00 };
                case '2': return new byte[] { 0x42, 0x61, 0x51, 0x49, 0x46 };
                case '3': return new byte[] { 0x21, 0x41, 0x45, 0x4B, 0x31 };
                case '4': return new byte[] { 0x18, 0x14, 0x12, 0x7F, 0x10 };
                case '5': return new byte[] { 0x27, 0x45, 0x45, 0x45, 0x39 };
                case '6': return new byte[] { 0x3C, 0x4A, 0x49, 0x49, 0x30 };
                case '7': return new byte[] { 0x01, 0x71, 0x09, 0x05, 0x03 };
                case '8': return new byte[] { 0x36, 0x49, 0x49, 0x49, 0x36 };
                case '9': return new byte[] { 0x06, 0x49, 0x49, 0x29, 0x1E };
                case 'A': return new byte[] { 0x7E, 0x11, 0x11, 0x11, 0x7E };
                case 'B': return new byte[] { 0x7F, 0x49, 0x49, 0x49, 0x36 };
                case 'C': return new byte[] { 0x3E, 0x41, 0x41, 0x41, 0x22 };
                case 'D': return new byte[] { 0x7F, 0x41, 0x41, 0x22, 0x1C };
                case 'E': return new byte[] { 0x7F, 0x49, 0x49, 0x49, 0x41 };
                case 'F': return new byte[] { 0x7F, 0x09, 0x09, 0x01, 0x01 };
                case 'G': return new byte[] { 0x3E, 0x41, 0x41, 0x51, 0x32 };
                case 'H': return new byte[] { 0x7F, 0x08, 0x08, 0x08, 0x7F };
                case 'I': return new byte[] { 0x00, 0x41, 0x7F, 0x41, 0x00 };
                case 'J': return new byte[] { 0x20, 0x40, 0x41, 0x3F, 0x01 };
                case 'K': return new byte[] { 0x7F, 0x08, 0x14, 0x22, 0x41 };
                case 'L': return new byte[] { 0x7F, 0x40, 0x40, 0x40, 0x40 };
                case 'M': return new byte[] { 0x7F, 0x02, 0x04, 0x02, 0x7F };
                case 'N': return new byte[] { 0x7F, 0x04, 0x08, 0x10, 0x7F };
                case 'O': return new byte[] { 0x3E, 0x41, 0x41, 0x41, 0x3E };
                case 'P': return new byte[] { 0x7F, 0x09, 0x09, 0x09, 0x06 };
                case 'Q': return new byte[] { 0x3E, 0x41, 0x51, 0x21, 0x5E };
                case 'R': return new byte[] { 0x7F, 0x09, 0x19, 0x29, 0x46 };
                case 'S': return new byte[] { 0x46, 0x49, 0x49, 0x49, 0x31 };
                case 'T': return new byte[] { 0x01, 0x01, 0x7F, 0x01, 0x01 };
                case 'U': return new byte[] { 0x3F, 0x40, 0x40, 0x40, 0x3F };
                case 'V': return new byte[] { 0x1F, 0x20, 0x40, 0x20, 0x1F };
                case 'W': return new byte[] { 0x7F, 0x20, 0x18, 0x20, 0x7F };
                case 'X': return new byte[] { 0x63, 0x14, 0x08, 0x14, 0x63 };
                case 'Y': return new byte[] { 0x03, 0x04, 0x78, 0x04, 0x03 };
                case 'Z': return new byte[] { 0x61, 0x51, 0x49, 0x45, 0x43 };
                default: return new byte[5];
            }
        }
    }
}
