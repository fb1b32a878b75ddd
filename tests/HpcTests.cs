using System;
using System.Runtime.InteropServices;
using weldavia.SL.HPC71;
using Xunit;

namespace go1984Silverlight.Tests
{
    public class HpcTests
    {
        [Fact]
        public void EncodedJpegIsReadBackByHeaderAndDecode()
        {
            Assert.True(HPC.Available);
            const int width = 32, height = 16;
            var bgra = new byte[width * height * 4];
            for (int i = 0; i < width * height; i++)
            {
                bgra[i * 4] = 200;      // blue
                bgra[i * 4 + 1] = 40;   // green
                bgra[i * 4 + 2] = 10;   // red
                bgra[i * 4 + 3] = 255;
            }
            var jpeg = new byte[64 * 1024];
            GCHandle jpegHandle = GCHandle.Alloc(jpeg, GCHandleType.Pinned), bitmapHandle = GCHandle.Alloc(bgra, GCHandleType.Pinned);
            int length;
            try
            {
                length = HPC.JpegEncode(jpegHandle.AddrOfPinnedObject(), jpeg.Length, bitmapHandle.AddrOfPinnedObject(), bgra.Length, width * 4, width, height, JCOLOR.JC_BGRA, JSS.JS_444, 0, 0, 95);
            }
            finally
            {
                bitmapHandle.Free();
            }
            Assert.True(length > 0);

            // Into a buffer too small for the image: failure, and nothing written past it.
            var small = new byte[1024];
            Array.Fill(small, (byte)0xAA);
            GCHandle smallHandle = GCHandle.Alloc(small, GCHandleType.Pinned);
            bitmapHandle = GCHandle.Alloc(bgra, GCHandleType.Pinned);
            try
            {
                Assert.Equal(0, HPC.JpegEncode(smallHandle.AddrOfPinnedObject(), 100, bitmapHandle.AddrOfPinnedObject(), bgra.Length, width * 4, width, height, JCOLOR.JC_BGRA, JSS.JS_444, 0, 0, 95));
            }
            finally
            {
                smallHandle.Free();
                bitmapHandle.Free();
            }
            Assert.All(small[100..], b => Assert.Equal(0xAA, b));

            var decoded = new byte[width * height * 4];
            bitmapHandle = GCHandle.Alloc(decoded, GCHandleType.Pinned);
            try
            {
                int w, h, channels, precision;
                JCOLOR color;
                JSS sampling;
                Assert.True(HPC.JpegReadHeader(jpegHandle.AddrOfPinnedObject(), length, out w, out h, out channels, out color, out sampling, out precision));
                Assert.Equal((width, height, 3, JCOLOR.JC_YCBCR, JSS.JS_444, 8), (w, h, channels, color, sampling, precision));
                Assert.True(HPC.JpegDecode(jpegHandle.AddrOfPinnedObject(), length, bitmapHandle.AddrOfPinnedObject(), width * 4, w, h, channels, JCOLOR.JC_BGRA, sampling, precision, JDD.JD_1_1));
                Assert.False(HPC.JpegReadHeader(bitmapHandle.AddrOfPinnedObject(), decoded.Length, out w, out h, out channels, out color, out sampling, out precision));
            }
            finally
            {
                jpegHandle.Free();
                bitmapHandle.Free();
            }
            int middle = (height / 2 * width + width / 2) * 4;
            Assert.InRange(decoded[middle], 190, 210);
            Assert.InRange(decoded[middle + 1], 30, 50);
            Assert.InRange(decoded[middle + 2], 0, 20);
        }
    }
}
