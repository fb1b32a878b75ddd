/*
 * Persists and reacts to the server node's connection settings: a quality value kept at 1 or above
 * by a compute callback, and a connected state whose change callback logs the transition, starts
 * the event loop or shuts down, then refreshes the icon. Both properties are built lazily on
 * serverSettings at first access, and later reads return that same stored instance. The icon
 * combines the persisted connected state with the live ConnectionState. Helpers measure how long
 * ago each camera produced a JPEG, a string lookup caches its results per slot, and guarded
 * wrappers forward to framework calls only when their two keys match.
 */
using System;
using System.IO;
using System.Net;
using System.Security;
using System.Text;
using System.Windows;
using System.Windows.Media;
using System.Windows.Threading;
using global::go1984Silverlight.Pages;
using global::go1984Silverlight.ViewModels.NodeBase;
using global::go1984Silverlight.ViewModels.Tree.Servers.Server.Cameras;
using global::go1984Silverlight.ViewModels.Tree.Servers.Server.Cameras.Camera;
using global::go1984Silverlight.ViewModels.Tree.Servers.Server.Cameras.Camera.Month;
using global::go1984Silverlight.ViewModels.Tree.Views;
using global::go1984Silverlight.ViewModels.Tree.Views.View.ViewControls;
using global::weldavia.Core;
using global::weldavia.SL.Controls;
using global::weldavia.SL.HPC71;
using global::Pairs;

namespace go1984Silverlight.ViewModels.Tree.Servers.Server
{
    partial class ServerNode
    {
        #region Quality
        /// <summary>
        /// Quality Remanent Property. Default(static) Quality = 100. 
        /// </summary>
        public RemanentProperty<int> QualityRemanentProperty
        {
            get
            {
                // Created on first access and stored on serverSettings, so every later getter call
                // returns the same property, with default 100 and ComputeQuality as its compute
                // callback.
                if (serverSettings.QualityProperty == null)
                {
                    serverSettings.QualityProperty = new RemanentProperty<int>(this, ReplayManager.StartOrEndChangedEventArgs.DecodeString(null, '²', 1385596824, 8),
                        100, true, 0, false, ComputeQuality, null, true);
                }
                return serverSettings.QualityProperty;
            }
        }
        private int ComputeQuality(int oldValue, int newValue)
        {
            // Math.Max keeps the stored quality at 1 or above whatever GetMinimum returns; a
            // result of 0 becomes 1.
            return Convert.ToInt32(Math.Max(1, ViewsDetail.GetMinimum(100, newValue, 243, 'ß')));
        }
        public int Quality { get { return QualityRemanentProperty.Value; } set { QualityRemanentProperty.Value = value; } }
        #endregion //Quality
        #region RemanentProperty<ConnectedState> ConnectedStateRemanentProperty { get; }
        /// <summary>
        /// Remanent ConnectedState Property. ConnectedState is the last persisted state of the server regarding connectivity.
        /// </summary>
        public RemanentProperty<ConnectedState> ConnectedStateRemanentProperty
        {
            get
            {
                if (serverSettings.ConnectedStateProperty == null)
                {
                    // Starts as Disconnected and has no compute callback; LogStateChange is the
                    // change callback, so each change is logged and drives the event loop or
                    // shutdown.
                    serverSettings.ConnectedStateProperty = new RemanentProperty<ConnectedState>(this, NotOOBPage.DecodeString(1578374366, 8L, 5), ConnectedState.Disconnected, true,
                        99, false, null, LogStateChange, true);
                }
                return serverSettings.ConnectedStateProperty;
            }
        }

        private void LogStateChange(ConnectedState oldValue, ConnectedState newValue)
        {
            Log(LogLevel.None, ReplayManager.JoinArguments(new object[] { LocalizedStrings.ResolveString(7, 1437369752, null), oldValue, LocalizedStrings.ResolveString(2, 1437370011, null), newValue }, 378, 'ŋ'), null);
            // Branches on the value read back through the property rather than on newValue; every
            // state other than Connected leads to ShutdownAsync.
            if (GetConnectedState() == ConnectedState.Connected)
            {
                StartEventLoop();
            }
            else
            {
                ShutdownAsync();
            }
            // The icon is refreshed after either branch, so it follows each persisted state
            // change.
            UpdateIcon();
        }
        #endregion //RemanentProperty<ConnectedState> ConnectedStateRemanentProperty { get; }

        private void UpdateIcon()
        {
            // A persisted Disconnected state takes priority over the live ConnectionState, so the
            // node shows this icon even while a connection attempt is in progress.
            if (GetConnectedState() == ConnectedState.Disconnected)
            {
                ImageSource = ImageResources.GetImage(ServersNode.DecodeString(2002152734, typeof(ServersNodeControl), 8));
                return;
            }
            // ConnectError, ConnectOK and Disconnected share one image; Connecting, Disconnecting
            // and Reconnecting share a second; only Connected gets a third.
            switch (ConnectionState)
            {
                case ConnectionState.ConnectError:
                case ConnectionState.ConnectOK:
                case ConnectionState.Disconnected:
                    ImageSource = ImageResources.GetImage(PlayManager.DecodeString(6, 464567259, 1L));
                    break;
                case ConnectionState.Connecting:
                case ConnectionState.Disconnecting:
                case ConnectionState.Reconnecting:
                    ImageSource = ImageResources.GetImage(CamerasNodeControl.DecryptString(3709331, null, 1));
                    break;
                case ConnectionState.Connected:
                    ImageSource = ImageResources.GetImage(ServersNode.DecodeString(2002153376, typeof(Pair<,>), 1));
                    break;
                default:
                    // Any ConnectionState value not listed above throws instead of leaving the
                    // previous image.
                    throw new ArgumentOutOfRangeException();
            }
        }

        private ConnectedState GetConnectedState()
        {
            return ConnectedStateRemanentProperty.Value;
        }

        private void SetConnectedState(ConnectedState value)
        {
            ConnectedStateRemanentProperty.Value = value;
        }

        /// <summary>
        /// Indicate potential changes inside node (based on node)
        /// </summary>
        private void RaisePropertyChanges()
        {
            // Four property names are announced before commands are refreshed, so bindings and
            // command states update together.
            NotifyPropertyChanged(CameraSelectorUserControl.DecodeString(5, 5L, 2147297030));
            NotifyPropertyChanged(LocalizedStrings.ResolveString(7, 1437369829, null));
            NotifyPropertyChanged(PlayManager.DecodeString(5, 464567245, 9L));
            NotifyPropertyChanged(DecodeString(15, 622502068, 4));
            ViewsNode.UpdateCommands<object, object>(this, null, 'ȿ', 558);
            // The icon is refreshed last, after the notifications and command updates.
            UpdateIcon();
        }

        private void StartTimer()
        {
            // Starts the timer returned by GetPollTimer.
            MonthNode.StartTimer<DispatcherTimer>(GetPollTimer(), 692, 680);
        }
        private bool IsSameServer(ServerNode item)
        {
            // Nodes whose LicenseID differs are never treated as the same server.
            if (!LocalizedStrings.AreEqual<string, string>(item.LicenseID, LicenseID, 'ˍ', 736)) return false;
            // A node is not a duplicate of itself; only another instance with an equal LicenseID
            // returns true.
            return item != this;        // all (other) nodes from a single (ONE) server should have the same (unique) LicenseID!
        }
        private void ShowName()
        {
            MessageBox.Show(Go1984TreeItem.ConcatenateValues<string, string, string>(NotOOBPage.DecodeString(1578374350, 11L, 6), Name, NodeDelegateCommand.DecodeString(8, null, null, 1542337908), 'Ǣ', 485));
        }
        private static Holder<CameraNode, TimeSpan> CreateCameraEntry(CameraNode camera)
        {
            // Pairs the camera with the time since its last JPEG; with a current timestamp of
            // 12:00:30 and JpegDateTime 12:00:15 the elapsed value is 15 seconds.
            return new Holder<CameraNode, TimeSpan>(camera, Home.CurrentTimestamp(325, 298) - camera.JpegDateTime);
        }
        private static bool IsStale(Holder<CameraNode, TimeSpan> t)
        {
            // The comparison is strictly greater, so an entry whose elapsed time exactly equals
            // the span built from 10d is not stale.
            return t.Target > TextBlockViewControl.SecondsToTimeSpan(10d, 564, 559);
        }
        private static bool IsActive(Holder<CameraNode, TimeSpan> t)
        {
            return t.Origin.Active;
        }
        private static bool HasNoError(Holder<CameraNode, TimeSpan> t)
        {
            return !t.Origin.Error;
        }
        private static TimeSpan GetElapsed(Holder<CameraNode, TimeSpan> t)
        {
            return t.Target;
        }
        private static CameraNode GetCamera(Holder<CameraNode, TimeSpan> t)
        {
            return t.Origin;
        }

        internal static string DecodeString(int tag, int seed, int salt)
        {
            // The start offset into the character table comes from seed XOR salt XOR a fixed
            // constant, so the same seed and salt always reach the same entry.
            int offset = seed ^ 622502969 ^ salt;
            char[] table = (char[])CharTable;
            // The cache slot comes from two table characters at the offset, so strings sharing a
            // slot share one cached result.
            int slot = table[offset + 2] ^ table[offset];
            string[] cache = (string[])StringTable;
            string result = cache[slot];
            // A cached result is returned early, skipping the rebuild below.
            if (result != null) return result;
            char[] key = (char[])syncLock;
            int position = offset;
            StringBuilder builder = new StringBuilder();
            char mask = table[position];
            int header = table[position + 1] ^ mask;
            position += 3;
            // The low 5 bits and the bits from 6 upward, shifted down one, form the length; a
            // header of 69 gives 5 | 32 = 37, and bit 5 is clear so no extension follows.
            int length = (header & 31) | ((header & 65472) >> 1);
            if ((header & 32) != 0)
            {
                // When bit 5 is set, the length is shifted left 15 bits and one more masked table
                // character is added as its low part.
                length = (length << 15) | (table[position++] ^ mask);
            }
            for (int i = 1; i <= length; i++)
            {
                // Characters are read from the end of the segment backward, each XORed with the
                // mask and with a key character chosen cyclically by position.
                builder.Append((char)(mask ^ table[position + length - i] ^ key[(i + position + 17) % key.Length]));
            }
            result = builder.ToString();
            // Storing the result makes later calls with the same slot return this same string
            // instance.
            cache[slot] = result;
            return result;
        }

        [SecuritySafeCritical]
        internal static DependencyObject FindParentElement<T>(T element, char key1, short key2) where T : FrameworkElement
        {
            // Returns the element's Parent only when the two keys XOR to 75; any other pair yields
            // null.
            return (key1 ^ key2) == 75 ? element.Parent : null;
        }
        [SecuritySafeCritical]
        internal static DateTime OffsetTime(ref DateTime time, double minutes, short key1, int key2)
        {
            // Any other key pair returns default(DateTime) instead of the offset time.
            return (key1 ^ key2) == 48 ? time.AddMinutes(minutes) : default(DateTime);
        }
        [SecuritySafeCritical]
        internal static Stream GetResponseStream<T>(T response, char key1, char key2) where T : WebResponse
        {
            // A mismatched key pair returns null and leaves the response stream untouched.
            return (key2 ^ key1) == 80 ? response.GetResponseStream() : null;
        }
        [SecuritySafeCritical]
        internal static void SetDataContext<T0, T1>(T0 element, T1 value, short key1, short key2) where T0 : FrameworkElement
        {
            // DataContext is assigned only when the keys XOR to 34; otherwise the call does
            // nothing.
            if ((key1 ^ key2) == 34)
            {
                element.DataContext = value;
            }
        }
        [SecuritySafeCritical]
        internal static void SetProjection<T0, T1>(T0 element, T1 projection, char key1, char key2) where T0 : UIElement where T1 : Projection
        {
            if ((key2 ^ key1) == 27)
            {
                element.Projection = projection;
            }
        }
        [SecuritySafeCritical]
        internal static double MeasureElement<T>(T element, int key1, short key2) where T : FrameworkElement
        {
            // A key XOR of 16 returns ActualWidth, 17 returns ActualHeight, and any other value
            // returns a fixed constant.
            switch ((key1 ^ key2) - 16)
            {
                case 0:
                    return element.ActualWidth;
                case 1:
                    return element.ActualHeight;
                default:
                    return 1.0202592391316705;
            }
        }
        [SecuritySafeCritical]
        internal static bool ReadJpegHeader(IntPtr data, int length, ref int width, ref int height, ref int components, ref JCOLOR colorSpace, ref JSS subsampling, ref int precision, short key1, int key2)
        {
            // On a key mismatch the header is not read and true is returned with all ref arguments
            // left as passed in.
            if ((key2 ^ key1) == 36)
            {
                return HPC.JpegReadHeader(data, length, out width, out height, out components, out colorSpace, out subsampling, out precision);
            }
            return true;
        }
    }
}
