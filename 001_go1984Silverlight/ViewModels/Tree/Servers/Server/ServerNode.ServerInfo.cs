/*
 * Part of the server tree node that decides whether a server's reported version and license text
 * are acceptable, builds request URLs for it, and tracks its connection state. TryParseServerInfo
 * compares a four-digit version read from a global value against one split from the server's text,
 * and ApplyLicenseDetails takes license fields from another split of that text. Task, polling and
 * last-error fields are read and written only through small get/set pairs. ChangeConnectionState
 * clears the last error, which BuildRequestUrl would otherwise append to every URL.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Resources;
using System.Windows.Threading;
using System.Windows.Browser;

using weldavia.Core;

using go1984Silverlight.UserControls;
using go1984Silverlight.ViewModels;
using go1984Silverlight.ViewModels.NodeBase;
using go1984Silverlight.ViewModels.Tree.Servers.Server.Cameras;
using go1984Silverlight.ViewModels.Tree.Servers.Server.Cameras.Camera.Month.Day.Scene;
using go1984Silverlight.ViewModels.Tree.Views;
using go1984Silverlight.ViewModels.Tree.Views.View.ViewControls;
using System.Threading.Tasks;

namespace go1984Silverlight.ViewModels.Tree.Servers.Server {
    public sealed partial class ServerNode : NodeParentNodeChildBase <ServersNode, ServerNode, NodeBase.NodeBase> {

        /// <summary>
        /// Returns false on any early check; version is set to empty first so a failed parse leaves
        /// no partial value.
        /// </summary>
        private bool TryParseServerInfo (string name, out string version) {

            version = string.Empty;
            var v = SceneNodeControl.GetVersion<weldavia.SL.Core.Global>(ViewsNodeControl.GetGlobalInstance('\u0088', 'Û'), 691, '˂') as string;
            if (ReplayEntry.ParseFlag(v, 769, 'Ͳ')) return false;
            if (ReplayEntry.ParseFlag(name, 18, 'a')) return false;
            // The length check protects the single-character reads at offsets 0, 2, 4 and 6 below.
            if (PlayManager.GetStringLength(v, 195, 'þ') < 7) return false;

            var v0 = ViewsDetail.GetSubstring(v, 0, 1, 678, 679);
            var v1 = ViewsDetail.GetSubstring(v, 2, 1, 677, 676);
            var v2 = ViewsDetail.GetSubstring(v, 4, 1, 395, 394);
            var v3 = ViewsDetail.GetSubstring(v, 6, 1, 311, 310);

            var m0 = Go1984TreeItem.ParseInt(v0, 180, 216);
            var m1 = Go1984TreeItem.ParseInt(v1, 709, 681);
            var m2 = Go1984TreeItem.ParseInt(v2, 838, 810);
            var m3 = Go1984TreeItem.ParseInt(v3, 578, 558);

            var nn = DelegateCommandSelectorTreeItemControl.SplitText(name, new string[] { ServerNodeControl.DecodeString(5, 6, 29, 1706829069) }
                                   , StringSplitOptions.None, 319, 299);
            // At least four pieces are needed because nn[0] to nn[3] are read unconditionally.
            if (nn.Length < 4) return false;

            var n0 = Go1984TreeItem.ParseInt(nn[0], 811, 839);
            var n1 = Go1984TreeItem.ParseInt(nn[1], 939, 967);
            var n2 = Go1984TreeItem.ParseInt(nn[2], 749, 641);
            var n3 = Go1984TreeItem.ParseInt(nn[3], 409, 501);

            // The formatted version text is built before the comparisons, so the caller gets it
            // even when the method returns false.
            version = string.Concat(new object[] {
                          CameraSelectorUserControl.DecodeString(3, 0L, 2147297034), m0,
                          ReplayManager.StartOrEndChangedEventArgs.DecodeString(null, '\u0013', 1385595951, 4), m1,
                          ReplayManager.StartOrEndChangedEventArgs.DecodeString(null, 'R', 1385595951, 4), m2,
                          ReplayManager.StartOrEndChangedEventArgs.DecodeString(name, 'Ç', 1385595947, 0), m3,
                          CamerasNodeControl.DecryptString(3710084, null, 0), n0,
                          ReplayManager.StartOrEndChangedEventArgs.DecodeString(null, '"', 1385595939, 8), n1,
                          ReplayManager.StartOrEndChangedEventArgs.DecodeString(name, 'U', 1385595949, 6), n2,
                          ReplayManager.StartOrEndChangedEventArgs.DecodeString(name, '\u008B', 1385595947, 0), n3 });

            // Each group of four values is folded into one number with weights 1000, 100, 10 and
            // 1, so pieces 3, 7, 2 and 3 give 3723.
            var lll = n0 * 1000 + n1 * 100 + n2 * 10 + n3;
            var lll2 = m0 * 1000 + m1 * 100 + m2 * 10 + m3;

            // The server's number must be at least the one from the global value, and at least
            // 3723; with parts 3, 7, 2, 2 the result is 3722 and the method fails.
            if (lll < lll2)
                return false;

            if (lll < 3723)
                return false;

            return true;
        }

        private bool ApplyLicenseDetails (string name) {

            if (ReplayEntry.ParseFlag(name, 636, 'ȏ')) return false;

            var vv = DelegateCommandSelectorTreeItemControl.SplitText(name, new string[] { ServerNodeControl.DecodeString(3, 13, 24, 1706829067) }
                                  , StringSplitOptions.None, 525, 537);
            // Thirteen pieces are required because index 12 is the highest read.
            if (vv.Length < 13) return false;

            // LicenseID and Edition are assigned before the duplicate check, so they stay set even
            // when the method then returns false.
            LicenseID = vv[6];
            Edition = vv[12];

            // Rejects the server if any child of MasterParent matches IsSameServer, and the info
            // log is written only after this passes.
            if (MasterParent.Children.Where(IsSameServer).Any()) return false;
            Log (LogLevel.Info, DecodeString(2, 622501972, 7), null);

            return true;
        }

        /// <summary>
        /// The polling flag is stored in isLoading.
        /// </summary>
        internal bool GetPollingFlag () {
            return isLoading;
        }

        internal void SetPollingFlag (bool value) {
            isLoading = value;
        }

        private Task<Stream> GetDetailsTask () {
            return detailsTask;
        }

        private void SetDetailsTask (Task<Stream> value) {
            detailsTask = value;
        }

        private Task<Stream> GetStreamTask () {
            return streamTask;
        }

        private void SetStreamTask (Task<Stream> value) {
            streamTask = value;
        }

        private Task<List<Task>> GetPendingChildren () {
            return childTasks;
        }

        private void SetPendingChildren (Task<List<Task>> value) {
            childTasks = value;
        }

        private Task<List<Task>> GetPendingChildrenTask () {
            return pendingChildTasks;
        }

        private void SetPendingChildrenTask (Task<List<Task>> value) {
            pendingChildTasks = value;
        }

        public void Shutdown () {

            ShutdownAsync();

        }

        /// <summary>
        /// The error text becomes Status, and ok chooses between ConnectOK and ConnectError.
        /// </summary>
        private void ChangeConnectionState (string error, bool ok = true) {

            SetLastError (string.Empty);
            // Once the node is in ConnectError or Disconnecting it stays there, so a later success
            // cannot hide a failure or undo a shutdown; the last error is still cleared.
            if (ConnectionState == ConnectionState.ConnectError) return;
            if (ConnectionState == ConnectionState.Disconnecting) return;

            Status = error;

            ConnectionState = !ok ? 
                              ConnectionState.ConnectError : 
                              ConnectionState.ConnectOK;

            // Commands are refreshed only when the state actually changed here.
            ViewsNode.UpdateCommands<object, object> (this, null, 'ê', 251);
        }

        private string GetLastError () {
            return lastError;
        }

        private void SetLastError (string value) {
            lastError = value;
        }

        /// <summary>
        /// Joins scheme, Host, a separator and Port, appends the last error when ParseFlag reports
        /// false for it, then adds the action path and escapes the whole result.
        /// </summary>
        internal string BuildRequestUrl (string action) {
            try {

                var url = ReplayManager.JoinArguments(new object[] { GetProtocolScheme(), Host
                              , ServerNodeControl.DecodeString(7, 12, 18, 1706828820), Port }
                              , 164, '\u0095');
                if (!ReplayEntry.ParseFlag(GetLastError(), 369, 'Ă'))
                    url = Go1984TreeItem.ConcatenateValues<string, string, string>(url, CameraSelectorUserControl.DecodeString(4, 12L, 2147295938), GetLastError(), '>', 57);
                url = System.Uri.EscapeUriString(NodeControlBase.CombinePaths<string, string>(url, action, 450, 484));
                return url;
            } catch (Exception) { return null; }
        }

        private string GetProtocolScheme () {
            // UseSSL picks which of the two scheme strings starts the URL.
            if (UseSSL) return ReplayManager.StartOrEndChangedEventArgs.DecodeString(null, 'v', 1385596501, 7);
            return ServersNode.DecodeString(2002152556, typeof(Go1984Node.DownloadImageStateMachine), 1);
        }
    }
}
