/*
 * Brings the server's camera list in line with what the server reports. LoadCamerasAsync requests
 * a camera XML document, creates a CameraNode for each unknown cameraId and updates known ones in
 * place, then removes any children whose id was absent from the response. New nodes are registered
 * with the replay manager, attached under the cameras node, and start loading scenes and images.
 * After the grid column count is defaulted and Status is set, each new node is loaded from the
 * replay cache in turn. Any exception is logged as a warning rather than propagated.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Xml.Linq;
using go1984Silverlight.ViewModels.NodeBase;
using go1984Silverlight.ViewModels.Tree.Servers.Server.Cameras;
using go1984Silverlight.ViewModels.Tree.Servers.Server.Cameras.Camera;
using go1984Silverlight.ViewModels.Tree.Servers.Server.Cameras.Camera.Month;
using go1984Silverlight.ViewModels.Tree.Views.View.ViewControls;
using weldavia.Core;
using Pairs;

namespace go1984Silverlight.ViewModels.Tree.Servers.Server
{
    public sealed partial class ServerNode : NodeParentNodeChildBase<ServersNode, ServerNode, NodeBase.NodeBase>
    {
        public async Task LoadCamerasAsync()
        {
            try
            {
                var addedNodes = new List<CameraNode>();
                // The response stream is disposed when this block ends, so the XML is read to the
                // end inside it.
                using (var s = await RequestStreamAsync(BuildRequestUrl(CamerasNodeControl.DecryptString(3709897, null, 3)), null, null))
                {
                    // The monitor timer starts as soon as a stream is obtained and before parsing,
                    // so it is already running even if parsing later fails.
                    StartMonitorTimer();
                    var responseCamerasXml = XDocument.Parse(new StreamReader(s).ReadToEnd());
                    if (responseCamerasXml.Root != null)
                    {
                        // Collects every id seen in this response so cameras the server no longer
                        // reports can be pruned after the loop.
                        var addedIds = new List<string>();
                        foreach (var cameraElement in responseCamerasXml.Root.Elements())
                        {
                            var isIp = false;
                            if (cameraElement.Attribute("ip") != null)
                            {
                                // Only the exact value "1" counts as true; an absent ip attribute
                                // leaves isIp false. This value feeds IsPtz, while IsIP comes from
                                // the domain attribute.
                                isIp = cameraElement.Attribute("ip").Value == "1";
                            }
                            CameraNode node;
                            var nodeId = cameraElement.Attribute("cameraId");
                            if (nodeId == null)
                            {
                                // A camera element without cameraId aborts the whole load: cameras
                                // processed before it stay, but pruning, the column default,
                                // Status and cache loading are skipped, and the catch logs this
                                // message.
                                throw new Exception("Camera ID not available (possibly session expired)");
                            }
                            var id = nodeId.Value;
                            addedIds.Add(id);
                            node = GetCamerasNode().Children.FirstOrDefault(x => x.Id == id);
                            if (node == null)
                            {
                                // The name, active, error, reserve and domain attributes are read
                                // without null checks, so a missing one throws into the catch
                                // below; reserve must parse as an int or int.Parse throws.
                                node = new CameraNode
                                {
                                    MasterParent = GetCamerasNode(),
                                    Id = id,
                                    Text = cameraElement.Attribute("name").Value,
                                    IsPtz = isIp,
                                    Active = cameraElement.Attribute("active").Value == "1",
                                    Error = cameraElement.Attribute("error").Value == "1",
                                    WebIndex = int.Parse(cameraElement.Attribute("reserve").Value),
                                    IsIP = cameraElement.Attribute("domain").Value == "1"
                                };
                                // ReplayAvailable is set when the normalized Edition equals either
                                // of two decoded values; otherwise the node keeps its default.
                                if (MonthNodeControl.NormalizeName(Edition, 977, 971) == go1984Silverlight.ViewModels.Tree.ReplayManager.StartOrEndChangedEventArgs.DecodeString(null, '¼', 1385596772, 6))
                                {
                                    node.ReplayAvailable = true;
                                }
                                if (MonthNodeControl.NormalizeName(Edition, 241, 235) == NodeDelegateCommand.DecodeString(1, null, null, 1542339126))
                                {
                                    node.ReplayAvailable = true;
                                }
                                Model.Root.ReplayManager.RegisterCamera(node);
                                addedNodes.Add(node);

                                ReadCameraAttributes(cameraElement, node);
                                // LoadChild runs before the node is added to Children.
                                GetCamerasNode().LoadChild(node, id);
                                GetCamerasNode().Children.Add(node);
                                Log(LogLevel.Trace, "Camera ADDED: " + node.Text + LocalizedStrings.ResolveString(3, 1437369362, null), null);
                                // These calls are not awaited, so scene and image loading continue
                                // in the background while the loop moves on.
                                node.RefreshScenesAsync();
                                node.LoadImageAsync();
                            }
                            else
                            {
                                // Known nodes get the same fields refreshed except IsIP and
                                // ReplayAvailable, and they are not registered, reloaded or
                                // cache-loaded again.
                                node.Text = cameraElement.Attribute("name").Value;
                                node.IsPtz = isIp;
                                node.Active = cameraElement.Attribute("active").Value == "1";
                                node.Error = cameraElement.Attribute("error").Value == "1";
                                node.WebIndex = int.Parse(cameraElement.Attribute("reserve").Value);
                                ReadCameraAttributes(cameraElement, node);
                            }
                        }
                        // ToArray snapshots the lazy query so that removing items from Children
                        // does not disturb the enumeration.
                        var removed = GetCamerasNode().Children.Where(x => !addedIds.Contains(x.Id));
                        foreach (var cam in removed.ToArray())
                        {
                            GetCamerasNode().Children.Remove(cam);
                        }
                    }
                }

                // Applied only when no column count is set yet: the floor of the square root of
                // the camera count, at least 1. For example, 10 cameras gives floor(3.16) = 3
                // columns, and 0 cameras gives 1.
                if (GetCamerasNode().ColumnCount == 0)
                {
                    GetCamerasNode().ColumnCount =
                        Convert.ToInt32(Math.Max(1, Math.Floor(Math.Sqrt(GetCamerasNode().Children.Count()))));
                }
                Status = "Loaded";
                if (addedNodes.Count > 0)
                {
                    foreach (var node in addedNodes)
                    {
                        // Cache loads run one after another, in the order the new cameras appeared
                        // in the response.
                        await Model.Root.ReplayManager.LoadCameraFromCacheAsync(node);
                    }
                }
            }
            catch (Exception ex)
            {
                Log(LogLevel.Warn, "Error:" + ex.Message, null);
            }
        }

    }
}
