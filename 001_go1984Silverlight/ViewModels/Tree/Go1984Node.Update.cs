/*
 * Checks a server for a newer client build and uploads image bytes to that server.
 * CheckForUpdateAsync fetches a build stamp from a path under Source and compares it with the
 * locally read stamp. It reports the outcome through message boxes, while IsCheckingUpdate marks
 * the check as in progress. CheckForUpdate wraps it and turns its argument into the silent flag.
 * UploadImageAsync builds a time-keyed URL under Source and posts the bytes with Base64-encoded
 * credential headers.
 */
using System;
using System.Net;
using System.Threading.Tasks;
using go1984Silverlight.Pages;
using go1984Silverlight.ViewModels.NodeBase;
using go1984Silverlight.ViewModels.Tree.Servers.Server;
using go1984Silverlight.ViewModels.Tree.Servers.Server.Cameras;
using go1984Silverlight.ViewModels.Tree.Servers.Server.Cameras.Camera.Month;
using go1984Silverlight.ViewModels.Tree.Servers.Server.Cameras.Camera.Month.Day;
using go1984Silverlight.ViewModels.Tree.Views;
using go1984Silverlight.ViewModels.Tree.Views.View.ViewControls;

namespace go1984Silverlight.ViewModels.Tree
{
    public sealed partial class Go1984Node : NodeWithChildren<Go1984Node, NodeBase.NodeBase>
    {
        public async Task CheckForUpdateAsync(bool silent)
        {
            // Set before any request so the flag covers the whole check; the inner finally clears
            // it on success, on early return and on failure alike.
            IsCheckingUpdate = true;
            string path = NodeControlBase.CombinePaths(Source,
                ReplayManager.StartOrEndChangedEventArgs.DecodeString(null, '©', 1385596677, 1), 233, 207);
            try
            {
                try
                {
                    var buildStamp = await RequestStringAsync(path, null);
                    // A positive comparison result means the server stamp ranks above the local
                    // one. Only then is the user shown both stamps, and the early return skips the
                    // no-update message below.
                    if (MonthDetail.CompareStrings(buildStamp,
                            MonthNode.RefreshEventArgs.ReadBuildStamp(ViewsNodeControl.GetGlobalInstance('ƙ', 'Ǌ'), 154, 221),
                            '7', 6) > 0)
                    {
                        await
                            this.Model.ShowMessageBoxAsync(global::Pairs.LocalizedStrings.ResolveString(4, 1437369457, null),
                                NotOOBPage.ConcatStrings(
                                    NotOOBPage.DecodeString(1578374243, 4L, 7),
                                    buildStamp,
                                    NodeDelegateCommand.DecodeString(7, null, null, 1542339275),
                                    MonthNode.RefreshEventArgs.ReadBuildStamp(ViewsNodeControl.GetGlobalInstance('Ʌ', 'Ȗ'), 364, 299),
                                    '¿', 210),
                                null);
                        return;
                    }
                }
                finally
                {
                    // Runs before the outer catch, so the flag is already false when any error
                    // message appears.
                    IsCheckingUpdate = false;
                }
            }
            catch (Exception)
            {
                // Exceptions from the request, the comparison or the message box all land here; a
                // silent check fails without telling the user.
                if (!silent)
                {
                    this.Model.ShowMessageBoxAsync(global::Pairs.LocalizedStrings.ResolveString(2, 1437369463, null),
                        CamerasNodeControl.DecryptString(3709863, null, 5), null);
                }
                return;
            }
            // Reached only when the request succeeded and the server stamp did not rank higher
            // than the local one.
            if (!silent)
            {
                await
                    this.Model.ShowMessageBoxAsync(global::Pairs.LocalizedStrings.ResolveString(7, 1437369458, null),
                        CamerasNodeControl.DecryptString(3709779, null, 3), null);
            }
        }

        private async void CheckForUpdate(object payload)
        {
            // Any non-null payload makes the check silent; a null payload reports every outcome.
            await CheckForUpdateAsync(payload != null);
        }

        public async Task UploadImageAsync(string path, byte[] payload)
        {
            // The current time feeds the last URL segment, so each upload gets a time-derived key
            // in its address.
            DateTime now = Home.CurrentTimestamp(434, 477);
            string url = ReplayManager.JoinArguments(new object[]
            {
                Source,
                ServerNode.DecodeString(2, 622503884, 0),
                path,
                CamerasNodeControl.DecryptString(3709807, null, 4),
                go1984Silverlight.ViewModels.Tree.Servers.Server.Cameras.Camera.Month.Day.Scene.SceneImageInfo.ComputeTicksKey(ref now, 114, 21)
            }, 84, 'e');
            string escapedUrl = DayDetail.EscapeUri(url, 'Ǌ', 462);
            var headers = new WebHeaderCollection();
            // Username and password go through the same text encoding and then Base64. Each is
            // added as a header only when ParseFlag returns false for its encoded value.
            string encodedUserName = NodeRequestManager.ToBase64(
                PresetViewControl.EncodeString(PtzViewControl.GetTextEncoding(396, 434), Username, 236, 202), 'ŭ', 297);
            if (!ReplayEntry.ParseFlag(encodedUserName, 382, 'č'))
            {
                CameraViewControl.SetHeaderValue(headers, CameraSelectorUserControl.DecodeString(0, 12L, 2147295415),
                    encodedUserName, 573, 600);
            }
            string encodedPassword = NodeRequestManager.ToBase64(
                PresetViewControl.EncodeString(PtzViewControl.GetTextEncoding(108, 82), Password, 274, 308), 'ł', 262);
            if (!ReplayEntry.ParseFlag(encodedPassword, 370, 'ā'))
            {
                CameraViewControl.SetHeaderValue(headers, ServerNodeControl.DecodeString(0, 2, 16, 1706829090),
                    encodedPassword, 95, 58);
            }
            // Posts the raw bytes to the escaped URL with whichever credential headers were added.
            await ReplayManager.PostDataRequest(escapedUrl, payload, headers, 71, 104);
        }
    }
}
