using System;
using System.IO;
using System.IO.IsolatedStorage;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;

namespace Helpers
{
    internal static class CoreHelper
    {
        private static readonly byte[] Salt = Encoding.UTF8.GetBytes("SALT_PLACEHOLDER");

        private static byte[] EncryptBytes(byte[] data, byte[] key, byte[] iv)
        {
            AesManaged aes = null;
            MemoryStream memoryStream;
            CryptoStream cryptoStream;

            // Create a MemoryStream.
            memoryStream = new MemoryStream();

            // Create a new AesManaged.    
            aes = new AesManaged();

            // Set the key and the initialization vector (IV).
            aes.Key = key;
            aes.IV = iv;

            // Create a CryptoStream using the MemoryStream and an encryptor.
            cryptoStream = new CryptoStream(memoryStream, aes.CreateEncryptor(), CryptoStreamMode.Write);

            // Write the byte array to the crypto stream and flush it.
            cryptoStream.Write(data, 0, data.Length);
            cryptoStream.Close();

            // Get an array of bytes from the MemoryStream that holds the
            // encrypted data.
            byte[] ret;
            ret = memoryStream.ToArray();

            // Return the encrypted buffer.
            return ret;
        }

        /// <summary>
        /// Encrypts an UTF8 encoded string
        /// </summary>
        /// <param name="text">Text to be encrypted</param>
        /// <param name="password">A password used to generate a key for encryption.</param>
        public static string Encrypt(string text, string password)
        {
            byte[] plain = Encoding.UTF8.GetBytes(text);
            DeriveBytes deriveBytes = new Rfc2898DeriveBytes(password, Salt);

            return Convert.ToBase64String
            (
                CoreHelper.EncryptBytes
                (
                    plain,
                    deriveBytes.GetBytes(32),
                    deriveBytes.GetBytes(16)
                )
            );
        }

        private static byte[] DecryptBytes(byte[] data, byte[] key, byte[] iv)
        {
            AesManaged aes = null;
            MemoryStream memoryStream = default(MemoryStream);
            CryptoStream cryptoStream;

            // Create a MemoryStream.
            memoryStream = new MemoryStream();

            // Create a new AesManaged.    
            aes = new AesManaged();

            // Set the key and the initialization vector (IV).
            aes.Key = key;
            aes.IV = iv;

            // Create a CryptoStream using the MemoryStream and a decryptor.
            cryptoStream = new CryptoStream(memoryStream, aes.CreateDecryptor(), CryptoStreamMode.Write);

            // Write the byte array to the crypto stream and flush it.
            cryptoStream.Write(data, 0, data.Length);
            cryptoStream.Close();

            // Get an array of bytes from the MemoryStream that holds the
            // decrypted data.
            var ret = memoryStream.ToArray();

            // Return the decrypted buffer.
            return ret;
        }

        /// <summary>
        /// Decrypts an UTF8 encoded string
        /// </summary>
        /// <param name="text">Text to be decrypted</param>
        /// <param name="password">A password used to generate a key for decryption.</param>
        public static string Decrypt(string text, string password)
        {
            byte[] cipher = Convert.FromBase64String(text);
            DeriveBytes deriveBytes = new Rfc2898DeriveBytes(password, Salt);

            var plain = CoreHelper.DecryptBytes
                (
                    cipher,
                    deriveBytes.GetBytes(32),
                    deriveBytes.GetBytes(16)
                );
            return Encoding.UTF8.GetString(plain, 0, plain.Length);
        }

        /// <summary>
        /// Deletes the files and subdirectories of a directory in isolated storage.
        /// </summary>
        public static bool DeleteDirectoryRecursive(this IsolatedStorageFile store, string path)
        {
            if (store == null)
            {
                throw new ArgumentNullException(weldavia.SL.Core.DelegateCommand.DecodeString(7, 25, null, 1442822271));
            }
            bool ret = true;
            if (store.DirectoryExists(path) == false)
            {
                return ret;
            }
            foreach (var fileName in store.GetFileNames(path + weldavia.SL.Core.BoolBrushConverter.DecodeString(path, 1185042842, 7, null)))
            {
                try
                {
                    store.DeleteFile(Path.Combine(path, fileName));
                }
                catch (System.Exception)
                {
                    ret = false;
                }
            }
            foreach (var subDirectory in store.GetDirectoryNames(path + @"\*"))
            {
                if (DeleteDirectoryRecursive(store, Path.Combine(path, subDirectory)) == false)
                {
                    ret = false;
                }
                try
                {
                    store.DeleteDirectory(Path.Combine(path, subDirectory));
                }
                catch (System.Exception)
                {
                    ret = false;
                }
            }
            return ret;
        }

        /// <summary>
        /// Sets the key or the IV on the SymmetricAlgorithm
        /// </summary>
        [System.Security.SecuritySafeCritical]
        internal static void SetKeyOrIV<T0>(T0 algorithm, byte[] value, char selector, short mask) where T0 : SymmetricAlgorithm
        {
            switch ((mask ^ selector) - 91)
            {
                case 0:
                    algorithm.Key = value;
                    break;
                case 1:
                    algorithm.IV = value;
                    break;
            }
        }

        [System.Security.SecuritySafeCritical]
        internal static void AddTickHandler<T0, T1>(T1 timer, T0 handler, short selector, short mask) where T1 : DispatcherTimer
        {
            if ((mask ^ selector) - 65 == 0)
            {
                timer.Tick += (EventHandler)(object)handler;
            }
        }

        [System.Security.SecuritySafeCritical]
        internal static bool QueryApplication<T0>(T0 application, char selector, int mask) where T0 : Application
        {
            switch (mask ^ selector)
            {
                case 0:
                    return application.IsRunningOutOfBrowser;
                case 1:
                    return application.HasElevatedPermissions;
                default:
                    return false;
            }
        }

        [System.Security.SecuritySafeCritical]
        internal static void AddMouseLeftButtonUpHandler<T0, T1>(T0 element, T1 handler, short selector, char mask) where T0 : UIElement
        {
            if ((mask ^ selector) - 127 == 0)
            {
                element.MouseLeftButtonUp += (MouseButtonEventHandler)(object)handler;
            }
        }

        [System.Security.SecuritySafeCritical]
        internal static Point GetPosition<T0, T1>(T0 args, T1 relativeTo, char selector, int mask) where T0 : MouseEventArgs where T1 : UIElement
        {
            if ((selector ^ mask) - 37 == 0)
            {
                return args.GetPosition(relativeTo);
            }
            return new Point();
        }

        [System.Security.SecuritySafeCritical]
        internal static void InvokeHandler<T0, T1, T2>(T0 handler, T2 sender, T1 args, int selector, int mask) where T1 : EventArgs
        {
            if ((selector ^ mask) - 13 == 0)
            {
                ((EventHandler)(object)handler)(sender, args);
            }
        }

        [System.Security.SecuritySafeCritical]
        internal static long GetLength<T0>(T0 stream, int selector, char mask) where T0 : Stream
        {
            if ((selector ^ mask) - 89 == 0)
            {
                return stream.Length;
            }
            return 14L;
        }

        [System.Security.SecuritySafeCritical]
        internal static void SetMethodOrContentType<T0, T1>(T1 request, T0 value, short selector, char mask) where T0 : class where T1 : WebRequest
        {
            switch ((mask ^ selector) - 120)
            {
                case 0:
                    request.Method = (string)(object)value;
                    break;
                case 1:
                    request.ContentType = (string)(object)value;
                    break;
            }
        }
    }
}
