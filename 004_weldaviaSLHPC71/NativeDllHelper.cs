/*
 * Copies native DLLs embedded as application resources into the local application data folder and
 * puts that folder at the front of the process PATH, so native libraries can be found there.
 * SetupNativeDllFolder drives the process: it ensures the folder exists, edits PATH through
 * kernel32 calls, then resolves each name to a pack URI with CreatePackUri and writes it with
 * copyResNativeDll.
 */
using System;
using System.IO;
using System.Windows;
using System.Windows.Resources;
using System.Reflection;
using System.Text;
using System.Runtime.InteropServices;

namespace weldavia.SL.HPC71
{
    /// <summary>
    /// ネイティブDLL関係のヘルパークラス
    /// </summary>
    public static class NativeDllHelper
    {

        #region DllImport

        [DllImport("kernel32", SetLastError = true)]
        static extern uint GetEnvironmentVariable(string name, [Out] StringBuilder value, uint size); // returns needed size if buffer is too smal

        [DllImport("kernel32", SetLastError = true)]
        static extern bool SetEnvironmentVariable(string name, string value);

        #endregion

        /// <summary>
        /// ネイティブDLLを配置するフォルダへのパス
        /// </summary>
        private readonly static string DLLFolder;

        /// <summary>
        /// 実行中のアセンブリ名
        /// </summary>
		private readonly static string ExecutingAssemblyName = new AssemblyName(Assembly.GetExecutingAssembly().FullName).Name;

		/// <summary>
		/// 静的コンストラクタ
		/// </summary>
		static NativeDllHelper()
        {
            // The folder is the local application data folder itself, ending with a directory
            // separator.
            DLLFolder = string.Format(System.Globalization.CultureInfo.InvariantCulture, @"{0}{1}", Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), Path.DirectorySeparatorChar);
        }

        /// <summary>
        /// ネイティブDLLフォルダの設定
        /// </summary>
        /// <param name="dllPaths">コピーするdllのパス配列</param>
        public static void SetupNativeDllFolder(params string[] dllPaths)
        {
            try
            {
                // ネイティブDLLを配置するフォルダがなければ作成する
                if (!Directory.Exists(DLLFolder))
                    Directory.CreateDirectory(DLLFolder);
            }
            catch (IOException)
            {
                // If the folder cannot be created, PATH is left unchanged and no DLLs are copied.
                return;
            }

            // プロセスPATHの先頭にネイティブDLLフォルダを追加する
            StringBuilder pathValue = new StringBuilder(32767);
            // The return value is not checked; the buffer is filled with the current PATH, up to
            // 32767 characters.
            GetEnvironmentVariable("PATH", pathValue, 32767);
            pathValue.Insert(0, StringResolver.DecodeString(464693877, null, 0, 0));
            // Inserting at index 0 twice leaves the order DLLFolder, then the decoded string, then
            // the old PATH.
            pathValue.Insert(0, DLLFolder);
            if (!SetEnvironmentVariable("PATH", pathValue.ToString()))
                MessageBox.Show(string.Concat(StringResolver.DecodeString(464693868, null, 2, 13), pathValue.ToString()));

            // ネイティブDLLを指定したパスに配置する
            foreach (string path in dllPaths)
            {
                try
                {
                    // A missing resource or a failed write raises one of the caught exceptions, so
                    // that DLL is skipped and the loop continues.
                    copyResNativeDll(Application.GetResourceStream(CreatePackUri(path)), path);
                }
                catch (NullReferenceException)
                {
                }
                catch (IOException)
                {
                }
            }
        }

        /// <summary>
        /// For example, assembly "App" and path "/x.dll" give the relative URI
        /// "/App;component/Native/x.dll".
        /// </summary>
        internal static Uri CreatePackUri(string path)
            => new Uri(string.Format(System.Globalization.CultureInfo.InvariantCulture, @"/{0};component/Native/{1}", ExecutingAssemblyName, path.TrimStart('/')), UriKind.Relative);

        /// <summary>
        /// アプリケーションリソースからネイティブDLLを配置する
        /// </summary>
        /// <param name="stri">リソースストリーム</param>
        /// <param name="fileName">ファイル名</param>
        private static void copyResNativeDll(StreamResourceInfo stri, string fileName)
        {
            // Only the file name part of fileName is kept, and FileMode.Create overwrites any
            // existing copy.
            using (FileStream wr = new FileStream(string.Format(System.Globalization.CultureInfo.InvariantCulture, @"{0}{1}{2}", DLLFolder, Path.DirectorySeparatorChar, System.IO.Path.GetFileName(fileName)), FileMode.Create))
            using (stri.Stream)
            {
                // Both the target file and the resource stream are disposed when the copy ends.
                stri.Stream.CopyTo(wr);
            }
        }
    }

}
