using System;
using System.Runtime.InteropServices;

namespace weldavia.SL.HPC71
{
    /// <summary>
    /// 高性能DLLのインターフェースクラス
    /// </summary>
    public static class HPC
    {
        /// <summary>
        /// WeldaviaHPC71.dllのバージョンを取得する
        /// </summary>
        /// <returns>バージョン番号</returns>
        [DllImport("WeldaviaHPC71.dll", CallingConvention = CallingConvention.Cdecl)]
        public extern static uint WeldaviaVersion();

        /// <summary>
        /// JPEGのヘッダーを読み取る
        /// </summary>
        /// <param name="jpegBuffer">JPEGバッファのポインタ</param>
        /// <param name="jpegBufferSize">バッファのバイトサイズ</param>
        /// <param name="width">横幅</param>
        /// <param name="height">高さ</param>
        /// <param name="channels">チャンネル数</param>
        /// <param name="color">カラーモード</param>
        /// <param name="sampling">サンプリング方式</param>
        /// <param name="precision">色深度</param>
        [DllImport("WeldaviaHPC71.dll", CallingConvention = CallingConvention.Cdecl)]
        [return: MarshalAs(UnmanagedType.I1)]
        public extern static bool JpegReadHeader(IntPtr jpegBuffer, int jpegBufferSize, out int width, out int height, out int channels, out JCOLOR color, out JSS sampling, out int precision);

        /// <summary>
        /// JPEGをデコードする
        /// </summary>
        /// <param name="jpegBuffer">JPEGバッファのポインタ</param>
        /// <param name="jpegBufferSize">バッファのバイトサイズ</param>
        /// <param name="bitmapBuffer">ビットマップバッファのポインタ</param>
        /// <param name="stride">ビットマップバッファの横幅(バイト数)</param>
        /// <param name="width">横幅</param>
        /// <param name="height">高さ</param>
        /// <param name="channels">チャンネル数</param>
        /// <param name="color">カラーモード</param>
        /// <param name="sampling">サンプリング方式</param>
        /// <param name="precision">色深度</param>
        /// <param name="scale">デコード後のスケール</param>
        [DllImport("WeldaviaHPC71.dll", CallingConvention = CallingConvention.Cdecl)]
        [return: MarshalAs(UnmanagedType.I1)]
        public extern static bool JpegDecode(IntPtr jpegBuffer, int jpegBufferSize, IntPtr bitmapBuffer, int stride, int width, int height, int channels, JCOLOR color, JSS sampling, int precision, JDD scale);

        /// <summary>
        /// JPEGをエンコードする
        /// </summary>
        /// <param name="jpegBuffer">JPEGバッファのポインタ</param>
        /// <param name="jpegBufferSize">バッファのバイトサイズ</param>
        /// <param name="bitmapBuffer">ビットマップバッファのポインタ</param>
        /// <param name="bitmapBufferSize">ビットマップバッファのバイト数</param>
        /// <param name="stride">ビットマップバッファの横幅(バイト数)</param>
        /// <param name="width">横幅</param>
        /// <param name="height">高さ</param>
        /// <param name="color">カラーモード</param>
        /// <param name="sampling">サンプリング方式</param>
        /// <param name="restart">リスタート間隔</param>
        /// <param name="huff_opt">Huffmanテーブルの最適化レベル</param>
        /// <param name="quality">圧縮率</param>
        /// <returns>エンコード済みのバイト数</returns>
        [DllImport("WeldaviaHPC71.dll", CallingConvention = CallingConvention.Cdecl)]
		public extern static int JpegEncode(IntPtr jpegBuffer, int jpegBufferSize, IntPtr bitmapBuffer, int bitmapBufferSize, int stride, int width, int height, JCOLOR color, JSS sampling, int restart, int huff_opt, int quality);

        /// <summary>
        /// WeldaviaHPC.dllが使用可能かどうか
        /// </summary>
        public static bool Available { get; private set; }

        /// <summary>
        /// 静的コンストラクタ
        /// </summary>
        static HPC()
        {
            // Starts false so that the Mac return and any failed setup both leave the DLL marked
            // unusable. Callers should check Available before calling the extern methods.
            Available = false;

            // Macの場合は使用しない
            if (Platform.IsMacPlatform(StringResolver.GlobalHelpers.GetGlobalInstance()))
                return;

            // Exceptions from the setup are caught here and only shown, so the static constructor
            // does not throw and HPC stays usable with Available left false.
            try
            {
                // This runs before any extern method here is called, because the static
                // constructor runs before the first use of any HPC member. DllImport loads
                // WeldaviaHPC71.dll only on the first call, so the setup has to happen first.
                NativeDllHelper.SetupNativeDllFolder("x86/WeldaviaHPC71.dll");
                // Set only when the setup returns without throwing.
                Available = true;
            }
            catch (Exception ex)
            {
                // エラー
                // DLLが使用不可の場合に表示してください
                System.Windows.MessageBox.Show(ex.Message);
            }
        }
    }
}
