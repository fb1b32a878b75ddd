/*
 * Static helpers for dictionaries that map a camera node to its list of replay entries. Predicates
 * keep cameras that have at least one entry. Selectors pair a camera with its first, its last or a
 * given entry, and key selectors read the paired entry's timestamp or the camera's WebIndex. The
 * internal members each forward to one framework or library call and return its result unchanged.
 * No member keeps state, so they can be called in any order.
 */
using System;
using System.Collections.Generic;
using System.IO.IsolatedStorage;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Media.Animation;
using System.Xml.Linq;
using System.Net;
using System.Threading.Tasks;
using weldavia.Core;
using weldavia.SL.Core;
using go1984Silverlight.ViewModels.NodeBase;
using go1984Silverlight.ViewModels.Tree.Servers.Server.Cameras.Camera;
using Pairs;

namespace go1984Silverlight.ViewModels.Tree
{
    public sealed partial class ReplayManager : NotifiableObject
    {
        private static bool HasEntries(KeyValuePair<CameraNode, List<ReplayEntry>> e)
        {
            // This filter must run before SelectFirst, because First() throws
            // InvalidOperationException on an empty list.
            return e.Value.Count > 0;
        }

        private static Pair<KeyValuePair<CameraNode, List<ReplayEntry>>, ReplayEntry> SelectFirst(KeyValuePair<CameraNode, List<ReplayEntry>> e)
        {
            // The whole key/value pair goes in First so the camera stays attached to its entry.
            // "First" means list position, not the smallest timestamp.
            return new Pair<KeyValuePair<CameraNode, List<ReplayEntry>>, ReplayEntry>(e, e.Value.First());
        }

        private static DateTime GetFirstTimeStamp(Pair<KeyValuePair<CameraNode, List<ReplayEntry>>, ReplayEntry> e)
        {
            // This gives the paired entry's TimeStamp as a key for ordering or comparing pairs.
            return e.Second.TimeStamp;
        }

        private static ReplayEntry GetFirstEntry(Pair<KeyValuePair<CameraNode, List<ReplayEntry>>, ReplayEntry> e)
        {
            return e.Second;
        }

        private static bool HasAnyEntries(KeyValuePair<CameraNode, List<ReplayEntry>> e)
        {
            // This guard must run before SelectLast, because Last() also throws on an empty list.
            return e.Value.Count > 0;
        }

        private static Pair<KeyValuePair<CameraNode, List<ReplayEntry>>, ReplayEntry> SelectLast(KeyValuePair<CameraNode, List<ReplayEntry>> e)
        {
            // Last() returns the element at index Count - 1, so a one-entry list yields the same
            // entry as SelectFirst.
            return new Pair<KeyValuePair<CameraNode, List<ReplayEntry>>, ReplayEntry>(e, e.Value.Last());
        }

        private static DateTime GetLastTimeStamp(Pair<KeyValuePair<CameraNode, List<ReplayEntry>>, ReplayEntry> e)
        {
            return e.Second.TimeStamp;
        }

        private static ReplayEntry GetLastEntry(Pair<KeyValuePair<CameraNode, List<ReplayEntry>>, ReplayEntry> e)
        {
            return e.Second;
        }

        private static bool CheckIsolatedStorage()
        {
            using (IsolatedStorageFile store = IsolatedStorageFile.GetUserStoreForApplication())
            {
                // Only the file's existence is checked; its contents are not read. The result is
                // taken before the using block disposes the store.
                return store.FileExists(NodeDelegateCommand.DecodeString(8, null, null, 1542339703));
            }
        }

        private static int GetWebIndex(KeyValuePair<CameraNode, List<ReplayEntry>> e)
        {
            return e.Key.WebIndex;
        }

        private static IEnumerable<ReplayEntry> GetEntries(KeyValuePair<CameraNode, List<ReplayEntry>> e)
        {
            // The camera's own list object is returned, so changing that list while the sequence
            // is enumerated throws.
            return e.Value;
        }

        private static Pair<KeyValuePair<CameraNode, List<ReplayEntry>>, ReplayEntry> CreateSelection(KeyValuePair<CameraNode, List<ReplayEntry>> e, ReplayEntry entry)
        {
            // The (pair, entry) shape fits a result selector after GetEntries, giving one pair per
            // entry of each camera.
            return new Pair<KeyValuePair<CameraNode, List<ReplayEntry>>, ReplayEntry>(e, entry);
        }

        private static DateTime GetSelectionStamp(Pair<KeyValuePair<CameraNode, List<ReplayEntry>>, ReplayEntry> e)
        {
            return e.Second.TimeStamp;
        }

        private static DateTime GetSelectionStampMarked(Pair<KeyValuePair<CameraNode, List<ReplayEntry>>, ReplayEntry> e)
        {
            return e.Second.TimeStamp;
        }

        internal static Size MeasureElement<T0>(T0 element, short unused1, int unused2) where T0 : UIElement
        {
            // DesiredSize holds a meaningful value only after the element has been measured;
            // before that it is zero.
            return element.DesiredSize;
        }

        internal static void WaitForResult(ref TaskAwaiter awaiter, char unused1, int unused2)
        {
            // If the task faulted or was cancelled, GetResult rethrows that exception here.
            awaiter.GetResult();
        }

        internal static object GetDataContext<T0>(T0 element, char unused1, char unused2) where T0 : FrameworkElement
        {
            return element.DataContext;
        }

        internal static string JoinArguments(object[] values, short unused1, char unused2)
        {
            // Null elements count as empty, so {"a", 1, null} gives "a1".
            return string.Concat(values);
        }

        internal static bool IsAfter(DateTime first, DateTime second, int unused1, short unused2)
        {
            // The comparison is strict, so equal times give false. Only ticks are compared; Kind
            // is ignored.
            return first > second;
        }

        internal static int GetWheelDelta<T0>(T0 args, int unused1, char unused2) where T0 : MouseWheelEventArgs
        {
            // Delta is positive when the wheel turns away from the user.
            return args.Delta;
        }

        internal static void AddToContainer<T0, T1>(T1 container, T0 content, int unused1, short unused2) where T1 : XContainer
        {
            container.Add(content);
        }

        internal static bool SelectTreeItem<T0, T1>(T0 treeView, T1 item, short unused1, char unused2) where T0 : TreeView
        {
            return TreeViewExtensions.SelectItem(treeView, item);
        }

        internal static Task PostAsyncRequest<T0, T1, T2>(T2 url, T0 data, T1 headers, int unused1, short unused2) where T0 : class where T1 : WebHeaderCollection where T2 : class
        {
            // The class constraint admits any reference type, so a url or data value that is not a
            // string throws InvalidCastException at this cast.
            return GoWebClient.PostAsync((string)(object)url, (string)(object)data, headers);
        }

        internal static Task PostDataRequest<T0, T1>(T1 url, byte[] data, T0 headers, short unused1, int unused2) where T0 : WebHeaderCollection where T1 : class
        {
            // Only the url is cast to string; the body is sent as the given bytes.
            return GoWebClient.PostDataAsync((string)(object)url, data, headers);
        }

        internal static Content GetHostContent<T0>(T0 host, int unused1, short unused2) where T0 : SilverlightHost
        {
            return host.Content;
        }
    }
}
