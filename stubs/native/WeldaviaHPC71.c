/* Stand-in for the native JPEG codec WeldaviaHPC71.dll that 004's HPC class imports: the same
   four exports, done by libjpeg-turbo's TurboJPEG API (Debian's libturbojpeg0-dev). */
#include <stdint.h>
#include <string.h>
#include <turbojpeg.h>

enum { JC_UNKNOWN, JC_GRAY, JC_RGB, JC_BGR, JC_YCBCR, JC_CMYK, JC_YCCK, JC_BGRA, JC_RGBA };
enum { JS_444, JS_422, JS_244, JS_411, JS_OTHER };

static int pixel_format(int color)
{
    switch (color) {
    case JC_GRAY: return TJPF_GRAY;
    case JC_RGB: return TJPF_RGB;
    case JC_BGR: return TJPF_BGR;
    case JC_RGBA: return TJPF_RGBA;
    case JC_CMYK: return TJPF_CMYK;
    default: return TJPF_BGRA;
    }
}

uint32_t WeldaviaVersion(void)
{
    return 71;
}

uint8_t JpegReadHeader(const unsigned char *jpeg, int size, int *width, int *height, int *channels,
                       int *color, int *sampling, int *precision)
{
    int subsamp, colorspace, ok;
    tjhandle handle = tjInitDecompress();
    if (!handle)
        return 0;
    ok = tjDecompressHeader3(handle, jpeg, (unsigned long)size, width, height, &subsamp, &colorspace) == 0;
    tjDestroy(handle);
    if (!ok)
        return 0;
    switch (colorspace) {
    case TJCS_GRAY: *color = JC_GRAY; *channels = 1; break;
    case TJCS_RGB: *color = JC_RGB; *channels = 3; break;
    case TJCS_CMYK: *color = JC_CMYK; *channels = 4; break;
    case TJCS_YCCK: *color = JC_YCCK; *channels = 4; break;
    default: *color = JC_YCBCR; *channels = 3; break;
    }
    switch (subsamp) {
    case TJSAMP_444: case TJSAMP_GRAY: *sampling = JS_444; break;
    case TJSAMP_422: *sampling = JS_422; break;
    case TJSAMP_440: *sampling = JS_244; break;
    case TJSAMP_420: *sampling = JS_411; break;
    default: *sampling = JS_OTHER; break;
    }
    *precision = 8;
    return 1;
}

/* Decodes into the bitmap at width x height (TurboJPEG scales down to fit), in the pixel
   order that color names. */
uint8_t JpegDecode(const unsigned char *jpeg, int size, unsigned char *bitmap, int stride, int width,
                   int height, int channels, int color, int sampling, int precision, int scale)
{
    int ok;
    tjhandle handle = tjInitDecompress();
    if (!handle)
        return 0;
    ok = tjDecompress2(handle, jpeg, (unsigned long)size, bitmap, width, stride, height,
                       pixel_format(color), TJFLAG_ACCURATEDCT) == 0;
    tjDestroy(handle);
    return (uint8_t)ok;
}

/* Encodes the bitmap into the JPEG buffer; returns the byte count, 0 when it does not fit. */
int JpegEncode(unsigned char *jpeg, int jpegSize, const unsigned char *bitmap, int bitmapSize, int stride,
               int width, int height, int color, int sampling, int restart, int huffOpt, int quality)
{
    static const int subsamp[] = { TJSAMP_444, TJSAMP_422, TJSAMP_440, TJSAMP_420, TJSAMP_444 };
    unsigned long length = 0;
    unsigned char *out = NULL;
    int ok;
    tjhandle handle = tjInitCompress();
    if (!handle)
        return 0;
    /* The library allocates: with TJFLAG_NOREALLOC it would write past a buffer smaller than its worst case. */
    ok = tjCompress2(handle, bitmap, width, stride, height, pixel_format(color), &out, &length,
                     color == JC_GRAY ? TJSAMP_GRAY : subsamp[sampling < 0 || sampling > JS_OTHER ? 0 : sampling],
                     quality, TJFLAG_ACCURATEDCT) == 0 && length <= (unsigned long)jpegSize;
    if (ok)
        memcpy(jpeg, out, length);
    tjFree(out);
    tjDestroy(handle);
    return ok ? (int)length : 0;
}
