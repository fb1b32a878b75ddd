/*
 * Keeps one shared cache of images that are stored as files in the application's isolated storage.
 * Instance runs the private constructor once. That constructor makes sure the storage path exists,
 * then decodes each non-empty file it can read into a BitmapImage. Add writes a file, asks the
 * user before replacing an existing one, and then updates the cache. Both paths key the dictionary
 * by the lower-cased file name and append the same name to ImageNames, so Count follows the names
 * that were loaded or added.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.IO.IsolatedStorage;
using System.Windows.Media.Imaging;

namespace weldavia.SL.Core {
    public sealed class LocalImages : weldavia.Core.NotifiableObject
    {
        private const string ImagesFolder = "Images";

        /// <summary>
        /// Volatile so that the unlocked read in Instance cannot see a reference to an object that
        /// is only partly constructed.
        /// </summary>
        private static volatile LocalImages instance;

        /// <summary>
        /// Keys are lower-cased file names; Add relies on this to find an existing entry when it
        /// overwrites a file.
        /// </summary>
        private readonly Dictionary<string, BitmapImage> images;

        /// <summary>
        /// Holds the ImageNames collection, which is created lazily.
        /// </summary>
        private BoolBrushConverter.LocalImagesState imageState;

        private static readonly object syncRoot = new object();

        private LocalImages() {
            imageState = new BoolBrushConverter.LocalImagesState();
            images = new Dictionary<string, BitmapImage>();
            // When this check fails, the instance keeps an empty dictionary and no names, and
            // nothing is read from storage.
            if (!StorageEnabledProxy.IsEnabled('ļ', 365)) {
                return;
            }
            using (IsolatedStorageFile store = (IsolatedStorageFile)EnumToIntConverter.GetUserStoreForApplication(876, 775)) {
                // If the checked path is missing it is created, so the listing below does not fail
                // on a first run.
                if (!StorageExistsProxy.DirectoryOrFileExists<string, IsolatedStorageFile>(store, DelegateCommand.DecodeString(3, 18, null, 1442822520), 'ó', 212)) {
                    EnumToIntConverter.CreateDirectory<string, IsolatedStorageFile>(store, DelegateCommand.DecodeString(2, 7, null, 1442822521), 981, 942);
                }
                string[] fileNames = (string[])StorageFileNamesProxy.GetFileNames<string, IsolatedStorageFile>(store, PathProxy.Combine<string, string>(DelegateCommand.DecodeString(8, 16, null, 1442822515), DelegateCommand.DecodeString(7, 1, null, 1442822507), 553, 632), '˹', 'ʋ');
                // Each file is loaded on its own; an exception from one is caught below and that
                // file is left out, while the loop goes on.
                for (int index = 0; index < fileNames.Length; index++) {
                    string fileName = fileNames[index];
                    try {
                        IsolatedStorageFileStream stream = EnumToIEnumerableConverter.OpenFile<IsolatedStorageFile, string>(store, PathProxy.Combine<string, string>(DelegateCommand.DecodeString(7, 13, null, 1442822524), fileName, 161, 240), FileMode.Open, 202, 249) as IsolatedStorageFileStream;
                        try {
                            // Zero-length files are skipped, so they get neither a dictionary
                            // entry nor a name.
                            if (Helpers.CoreHelper.GetLength<Stream>(stream, 138, 'Ó') > 0L) {
                                // The buffer is sized from the stream length, and the whole file
                                // is read with a single Read call; a 2048-byte file gives a
                                // 2048-byte buffer and a read count of 2048.
                                byte[] buffer = new byte[Helpers.CoreHelper.GetLength<Stream>(stream, 315, 'Ţ')];
                                BoolBrushConverter.Read<Stream>(stream, buffer, 0, (int)Helpers.CoreHelper.GetLength<Stream>(stream, 41, 'p'), 'ŕ', 315);

                                BitmapImage image = new BitmapImage();
                                GoWebClient.SetSource<BitmapSource, Stream>(image, new MemoryStream(buffer), 'Ȍ', 536);
                                // Dictionary.Add throws on a duplicate key, so if two file names
                                // differ only in case, the catch drops the second one.
                                images.Add(fileName.ToLower(), image);
                                ImageNames.Add(fileName.ToLower());
                            }
                        } finally {
                            // The stream is null when the opened object is not an
                            // IsolatedStorageFileStream, because of the as cast above.
                            if (stream != null) {
                                stream.Dispose();
                            }
                        }
                    } catch (Exception) {
                    }
                }
            }
        }

        /// <summary>
        /// The lock is taken only while no instance exists. The second check stops two threads that
        /// both passed the first check from each constructing an instance.
        /// </summary>
        public static LocalImages Instance {
            get {
                if (instance == null) {
                    lock (syncRoot) {
                        if (instance == null) {
                            instance = new LocalImages();
                        }
                    }
                }
                return instance;
            }
        }

        /// <summary>
        /// Returns false only when the file already exists and the user does not press OK;
        /// otherwise it writes the bytes, updates the cache and returns true. The storage path
        /// keeps sourceFilename's case, but cache keys are lower-cased.
        /// </summary>
        public bool Add(string sourceFilename, byte[] image) {
            bool overwrite = false;
            using (IsolatedStorageFile store = (IsolatedStorageFile)EnumToIntConverter.GetUserStoreForApplication(833, 810)) {
                if (!StorageExistsProxy.DirectoryOrFileExists<string, IsolatedStorageFile>(store, DelegateCommand.DecodeString(0, 18, null, 1442822523), 'ɿ', 600)) {
                    EnumToIntConverter.CreateDirectory<string, IsolatedStorageFile>(store, DelegateCommand.DecodeString(8, 7, null, 1442822515), 314, 321);
                }

                string path = PathProxy.Combine<string, string>(DelegateCommand.DecodeString(7, 3, null, 1442822524), sourceFilename, 508, 429);

                if (StorageExistsProxy.DirectoryOrFileExists<string, IsolatedStorageFile>(store, path, 'ǭ', 453)) {
                    // Any result other than OK, including Cancel, leaves both the file and the
                    // cache unchanged.
                    if (MonthConverter.ShowMessageBox<string, string>(DelegateCommand.Concat<string, string>(path, DelegateCommand.DecodeString(5, 2, null, 1442822511), 216, '¿'), DelegateCommand.DecodeString(2, 2, null, 1442822404), System.Windows.MessageBoxButton.OKCancel, 251, 212) != System.Windows.MessageBoxResult.OK) {
                        return false;
                    }
                    overwrite = true;
                }

                // The file is opened through StorageCreateFileProxy.CreateFile whether or not it
                // existed, and the new bytes are written before the cache is touched.
                using (IsolatedStorageFileStream stream = (IsolatedStorageFileStream)StorageCreateFileProxy.CreateFile<string, IsolatedStorageFile>(store, path, 544, 547)) {
                    using (BinaryWriter writer = new BinaryWriter(stream)) {
                        MonthConverter.Write<BinaryWriter>(writer, image, 948, 'Ͽ');
                        // On an overwrite the cached BitmapImage object is kept and given the new
                        // bytes, so ImageNames gains no duplicate. If no entry exists, as when the
                        // old file failed to load, a new one is added instead.
                        if (overwrite && images.ContainsKey(sourceFilename.ToLower())) {
                            GoWebClient.SetSource<BitmapSource, Stream>(images[Extensions.ToLower<string>(sourceFilename, 407, 435)], new MemoryStream(image), 'ŝ', 329);
                        }
                        else {
                            BitmapImage bitmap = new BitmapImage();
                            bitmap.SetSource(new MemoryStream(image));
                            images.Add(sourceFilename.ToLower(), bitmap);
                            ImageNames.Add(sourceFilename.ToLower());
                        }
                        return true;
                    }
                }
            }
        }

        /// <summary>
        /// Returns the live dictionary rather than a copy; changes made through it do not reach
        /// ImageNames or Count.
        /// </summary>
        public Dictionary<string, BitmapImage> ImageDictionary {
            get {
                return images;
            }
        }

        /// <summary>
        /// The collection is created on first access and stored in imageState, so the constructor's
        /// loads and later calls to Add fill one collection.
        /// </summary>
        public ObservableCollection<string> ImageNames {
            get {
                if (imageState.imageNames == null) {
                    imageState.imageNames = new ObservableCollection<string>();
                }
                return imageState.imageNames;
            }
        }

        /// <summary>
        /// Counts names, not dictionary entries.
        /// </summary>
        public int Count {
            get {
                return ImageNames.Count;
            }
        }
    }
}
