/*
 * Runs one live-update exchange with a server. It sends an XML "Live" document that lists every
 * camera with its last image time, motion time and an active flag, then reads the reply as a
 * sequence of length-prefixed records and applies each one to the event and camera nodes. The
 * request body is written and the request stream closed before the response is awaited. Snapshot
 * loads started while reading are not awaited here; they are collected and returned so the caller
 * can await them.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading.Tasks;
using System.Xml.Linq;
using go1984Silverlight.ViewModels.NodeBase;
using go1984Silverlight.ViewModels.Tree.Servers.Server.Cameras;
using go1984Silverlight.ViewModels.Tree.Servers.Server.Cameras.Camera;
using go1984Silverlight.ViewModels.Tree.Servers.Server.Cameras.Camera.Month;
using go1984Silverlight.ViewModels.Tree.Servers.Server.Cameras.Camera.Month.Day.Scene;
using go1984Silverlight.ViewModels.Tree.Servers.Server.Events.Event;
using go1984Silverlight.ViewModels.Tree.Views;
using go1984Silverlight.ViewModels.Tree.Views.View.ViewControls;
using Pairs;

namespace go1984Silverlight.ViewModels.Tree.Servers.Server
{
    public sealed partial class ServerNode : NodeParentNodeChildBase<ServersNode, ServerNode, NodeBase.NodeBase>
    {
        /// <summary>
        /// Returns the snapshot-load tasks started for cameras whose record carried frame bytes.
        /// The list is empty when the response carries no frames or when NodeBase.Exited is set
        /// once the response arrives.
        /// </summary>
        async Task<List<Task>> ReadChildListAsync(HttpWebRequest request, Stream requestStream)
        {
            List<Task> tasks = new List<Task>();
            var rootElement = new XElement("Live",
                new XAttribute(NodeDelegateCommand.DecodeString(2, null, null, 1542340262),
                    SceneNodeControl.GetVersion(ViewsNodeControl.GetGlobalInstance('Ź', 'Ī'), 912, 'ϡ')));

            var cameraElement = new XElement(ServerNodeControl.DecodeString(3, 1, 30, 1706828927));
            var itemElement = new XElement(NotOOBPage.DecodeString(1578374578, 9L, 8));
            rootElement.Add(cameraElement, itemElement);

            // Picks at most one camera: among entries that pass IsStale, IsActive and HasNoError,
            // the one with the largest GetElapsed value. The result is null when no entry passes.
            // The camera picked here is reported as inactive below.
            var camera = GetCamerasNode().Children.
                Select(CreateCameraEntry).
                       Where(IsStale).
                       Where(IsActive).
                       Where(HasNoError).
                       OrderByDescending(GetElapsed).
                       Select(GetCamera).
                       FirstOrDefault();
            foreach (CameraNode cameraNode in GetCamerasNode().Children)
            {
                var cameraEntry = new XElement("Camera");
                // active is true only when the camera is not showing recording thumbs,
                // Model.EnforceLive is false, and the camera is not the one picked above. Any one
                // of these conditions makes it false.
                cameraEntry.Add(new XAttribute("id", cameraNode.Id),
                      new XAttribute("itimestamp", cameraNode.LiveImageTimeString),
                      new XAttribute("rtimestamp", cameraNode.GetMotionTimeText()),
                      new XAttribute("quality", Quality.ToString(CultureInfo.InvariantCulture)),
                      new XAttribute("tilemode", ServersNode.DecodeString(2002152525, typeof(MonthNodeControl), 0)),
                      new XAttribute("active", !cameraNode.GetShowsRecordingThumbs() && !Model.EnforceLive && (cameraNode != camera)));
                cameraElement.Add(cameraEntry);
            }
            var xml = new XDocument(new XDeclaration("1.0", null, null), rootElement);

            BuildUrl(ReplayManager.StartOrEndChangedEventArgs.DecodeString(null, '\u009D', 1385596646, 1));
            try
            {
                // The whole XML text is copied and flushed before the response is requested. The
                // finally block closes the request stream even if the write fails, and the request
                // must be complete before GetResponseAsync is called.
                await ToTextStream(xml.ToString(), 856, 837).CopyToAsync(requestStream);
                await requestStream.FlushAsync();
            }
            finally
            {
                requestStream.Close();
            }
            var webResponse = await request.GetResponseAsync();
            
            // If shutdown was flagged while the request was pending, the response body is left
            // unread and an empty list is returned.
            if (NodeBase.NodeBase.Exited) return tasks;
            using (var wr = webResponse.GetResponseStream())
            {
                StartMonitorTimer();
                using (var reader = new BinaryReader(wr))
                {
                    // Each record starts with an Int32 byte count followed by that many bytes of
                    // UTF-8 XML. A record that has a camera element is followed by a second Int32
                    // count and that many frame bytes. The loop ends when Position reaches Length.
                    while (wr.Position < wr.Length)
                    {
                        int numBytes = reader.ReadInt32();
                        string data = new UTF8Encoding().GetString(reader.ReadBytes(numBytes), 0, numBytes);
                        XDocument post = XDocument.Parse(data);

                        XElement events = post.Element(NotOOBPage.DecodeString(1578374591, 7L, 5));
                        if (events != null)
                        {
                            // Each event element is matched to an existing EventNode by its text.
                            // A match has its Value updated. With no match, a new EventNode is
                            // added with that text, and its Value is true only when the attribute
                            // equals the compared string.
                            foreach (XElement eventElement in events.Elements(ReplayManager.StartOrEndChangedEventArgs.DecodeString(null, 'ú', 1385596659, 6)))
                            {
                                var matcher = new EventMatcher();
                                matcher.ExpectedText = eventElement.Attribute(LocalizedStrings.ResolveString(5, 1437369597, null)).Value;
                                var evNode = GetEventsNode().Children.Where(matcher.MatchesText).FirstOrDefault();
                                if (evNode != null)
                                {
                                    evNode.Value = eventElement.Attribute(LocalizedStrings.ResolveString(8, 1437369595, null)).Value == CamerasNodeControl.DecryptString(3708967, null, 3);
                                }
                                else
                                {
                                    GetEventsNode().Children.Add(new EventNode
                                                                 {
                                                                     MasterParent = GetEventsNode(),
                                                                     Text = matcher.ExpectedText,
                                                                     Value = eventElement.Attribute(LocalizedStrings.ResolveString(2, 1437369585, null)).Value == CamerasNodeControl.DecryptString(3708960, null, 4)
                                                                 });
                                }

                                // The events node is attached to this server's Children the first
                                // time an event arrives. The IndexOf check stops it from being
                                // added again on later records.
                                if (Children.IndexOf(GetEventsNode()) == -1) Children.Add(GetEventsNode());
                            }
                        }

                        XElement cameraUpdate = post.Element(CameraSelectorUserControl.DecodeString(1, 2L, 2147295626));
                        // A record without a camera element has no frame block after it, so the
                        // loop moves straight on to the next record.
                        if (cameraUpdate == null)
                            continue;
                        var filter = new CameraIdFilter();
                        filter.ExpectedId = cameraUpdate.Attribute(ServerNodeControl.DecodeString(6, 2, 6, 1706827795)).Value;
                        string liveImageTime = cameraUpdate.Attribute(CamerasNodeControl.DecryptString(3709525, null, 1)).Value;
                        string motionTime = cameraUpdate.Attribute(CameraSelectorUserControl.DecodeString(2, 5L, 2147296907)).Value;
                        string serverTime = cameraUpdate.Attribute(DecodeString(12, 622503759, 7)).Value;
                        var cameraNode = GetCamerasNode().Children.Where(filter.MatchesId).FirstOrDefault();
                        // For an unknown camera id, the frame block is still read and thrown away.
                        // Without this step the next ReadInt32 would land inside frame bytes and
                        // the stream would lose its alignment.
                        if (!(cameraNode is CameraNode))
                        {
                            reader.ReadBytes(reader.ReadInt32());
                            continue;
                        }
                        // changed compares the stored motion time with the incoming one before the
                        // new value overwrites it. It is then passed on to LoadSnapshotAsync.
                        bool changed = cameraNode.GetMotionTimeText() != motionTime;
                        cameraNode.LiveImageTimeString = liveImageTime;
                        cameraNode.SetMotionTimeText(motionTime);
                        
                        #region FPS stuff
                        // A frame length of zero means no image came for this camera in this
                        // record. In that case only an FPS update with false is raised.
                        var reads = reader.ReadInt32();

                        if (reads > 0)
                        {
                            var frameStream = new MemoryStream(reader.ReadBytes(reads));

                            if (Model.IsDebug)
                            {
                                try
                                {
                                    while (cameraNode.FrameLog.Count > 200) cameraNode.FrameLog.RemoveAt(0);
                                    string s = DateTime.Now.ToString("HH:mm:ss")
                                              + PlayManager.DecodeString(4, 464566977, 8L) + cameraNode.Text
                                               + PlayManager.DecodeString(8, 464566989, 11L) + frameStream.Length
                                               + PlayManager.DecodeString(7, 464566978, 9L) + liveImageTime
                                               + PlayManager.DecodeString(2, 464566983, 0L) + motionTime;
                                    // Any exception from building or adding the debug line is
                                    // swallowed, so logging never stops the stream from being
                                    // processed.
                                    cameraNode.FrameLog.Add(s);
                                }
                                catch (Exception)
                                {

                                }
                            }

                            // The load task is started but not awaited here. The frame stream
                            // belongs to that task from this point on.
                            tasks.Add(cameraNode.LoadSnapshotAsync(frameStream, changed));
                            cameraNode.OnFpsUpdate(new CameraNode.FpsEventArgs(true));
                        }
                        else
                        {
                            cameraNode.OnFpsUpdate(new CameraNode.FpsEventArgs(false));
                        }

                        #endregion FPS stuff
                        // The server time is set only for cameras that were found, whether or not
                        // a frame arrived.
                        cameraNode.ServerTimeString = serverTime;
                    }
                }
            }
            return tasks;
        }
    }
}
