/*
 * Loads images from the application's resource streams by name and keeps each loaded BitmapImage
 * in a static dictionary, so later requests for the same name return the same instance without
 * reading the resource again.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Media.Imaging;
using System.Windows.Resources;

namespace weldavia.SL.Core {

    public static class ResourceImageCache {

        private static Dictionary<string, BitmapImage> cache;

        private static Dictionary<string, BitmapImage> Cache {
            get {
                return cache;
            }
            set {
                cache = value;
            }
        }

        /// <summary>
        /// Creates the dictionary before any GetImage call can use it.
        /// </summary>
        static ResourceImageCache() {
            Cache = new Dictionary<string, BitmapImage>();
        }

        public static BitmapImage GetImage(string name) {
            // A null name throws from ContainsKey here, outside the try block.
            if (Cache.ContainsKey(name)) {
                return Cache[name];
            }

            BitmapImage result;
            try {
                // The relative path joins two DecodeString results, Global.Instance.ExeName and
                // the requested name.
                string path = (string)MonthConverter.Format<string, string, string, string>(BoolBrushConverter.DecodeString(null, 1185042892, 7, null), Global.Instance.ExeName, DelegateCommand.DecodeString(7, 6, null, 1442822953), name, 768, 856);
                StreamResourceInfo resource = (StreamResourceInfo)TextMonthHasDayConverter.GetResourceStream<Uri>(new Uri(path, UriKind.Relative), 960, 977);
                BitmapImage image = new BitmapImage();
                GoWebClient.SetSource<BitmapSource, Stream>(image, StreamResourceInfoProxy.GetStream<StreamResourceInfo>(resource, 555, 634), '\u031D', 777);
                // Only successful loads are stored, so a failing name is attempted again on every
                // call.
                Cache.Add(name, image);
                result = image;
            }
            catch (Exception) {
                result = null;
            }
            return result;
        }
    }
}
