/*
 * Builds the tree node that holds views and creates new view nodes from the Add View dialog.
 * CreateViewAsync fills the dialog with a default or given name, shows it unless a top-level view
 * is requested, then reads its fields into a ViewNode. It places one camera control per grid cell
 * of the chosen layout, scaled to the chosen resolution. AddAsync sends ordinary adds through it,
 * and AddFolder creates nested ViewsNode folders.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using weldavia.SL.Controls;
using weldavia.SL.Core;
using go1984Silverlight.ViewModels.NodeBase;
using go1984Silverlight.ViewModels.Tree.Servers.Server.Cameras.Camera;
using go1984Silverlight.ViewModels.Tree.Views.View;
using go1984Silverlight.ViewModels.Tree.Views.View.ViewControls;

namespace go1984Silverlight.ViewModels.Tree.Views
{
     public sealed class ViewsNode : NodeParentNodeChildBase<Go1984Node, ViewsNode, ViewNode>
     {
         public ViewsNode()
             : base(true, true, false, false, true, false)
         {
             Text = "Views";
             ImageSource = "images/Desktop16.png";
         }
         
         protected override async Task<ViewNode> AddAsync()
         {
             return await CreateViewAsync(false);
         }
         
         /// <summary>
         /// When IsTopLevel is true the dialog is never shown, so the dialog's defaults plus the
         /// given name are used, and the new node is added to Children here. Otherwise it is only
         /// returned, and null means the user cancelled.
         /// </summary>
         internal async Task<ViewNode> CreateViewAsync(bool IsTopLevel, String ViewName = null)
         {
             var dialog = new DialogBox<AddViewDialog>("Add View", DialogButton.OkCancel, null);
             var names = ChildrenAndFolders.Select(n => n.Text);
             dialog.DialogControl.PtzTextBox.Text = String.IsNullOrEmpty(ViewName) ? "New View".MakeUnique(names) : ViewName;
             if (IsTopLevel || await dialog.ShowAsync() == DialogButtonResult.Ok)
             {
                 var addViewDialog = dialog.DialogControl;
                 var layout = addViewDialog.ViewGrid;
                 var resolution = addViewDialog.Resolutions[addViewDialog.SelectedResolution];
                 // Left and Top come from int.Parse, so non-numeric text in those boxes throws
                 // FormatException.
                 var viewNode = new ViewNode
                                {
                                    MasterParent = this,
                                    Text = addViewDialog.PtzTextBox.Text,
                                    Width = resolution.Width,
                                    Height = resolution.Height,
                                    Title = addViewDialog.CameraTextBox.Text,
                                    Left = int.Parse(addViewDialog.ColumnCountTextBox.Text),
                                    Top = int.Parse(addViewDialog.DescriptionTextBox.Text)
                                };
                 // A checkbox in the indeterminate (null) state leaves the ViewNode's own default
                 // untouched.
                 if (addViewDialog.SecondCheckBox.IsChecked.HasValue)
                     viewNode.TopMost = addViewDialog.SecondCheckBox.IsChecked.Value;
                 if (addViewDialog.AllowOverlapCheckBox.IsChecked.HasValue)
                     viewNode.HasBorder = addViewDialog.AllowOverlapCheckBox.IsChecked.Value;
                 if (addViewDialog.AllCheckBox.IsChecked.HasValue)
                     viewNode.ShowOnStartup = addViewDialog.AllCheckBox.IsChecked.Value;
                 if (addViewDialog.LockAspectCheckBox.IsChecked.HasValue)
                     viewNode.AllowZoom = addViewDialog.LockAspectCheckBox.IsChecked.Value;
                 // maxX and maxY are the grid's extents, and every cell is scaled by resolution
                 // divided by extent. For example, with an extent of 4, a cell at x=2 with w=2 and
                 // a width of 1920, the cell gets a left of 960 and a width of 960. An empty
                 // layout makes Max throw.
                 var maxX = layout.Value.Select(gr => gr.x + gr.w).Max();
                 var maxY = layout.Value.Select(gr => gr.y + gr.h).Max();
                 var cameras = Model.Root.Cameras.ToArray();
                 var cameraIndex = 0;
                 foreach (var viewport in layout.Value)
                 {
                     var cameraControl = new CameraViewControl {ViewNode = viewNode};
                     // Cameras are handed out round-robin: with 2 cameras and 3 cells, the cells
                     // get cameras 0, 1, 0. With no cameras the index resets to 0, the next check
                     // fails and CameraID stays unset.
                     if (cameraIndex >= cameras.Count())
                         cameraIndex = 0;
                     if (cameraIndex < cameras.Count())
                         cameraControl.CameraID = cameras[cameraIndex].Id;
                     cameraControl.Stretch = System.Windows.Media.Stretch.UniformToFill;
                     if (addViewDialog.RecordCheckBox.IsChecked.HasValue)
                         cameraControl.DimmMode = addViewDialog.RecordCheckBox.IsChecked.Value;
                     var viewportControl = new AdornableControl((Double) viewport.x/maxX*resolution.Width, (Double) viewport.y/maxY*resolution.Height);
                     viewportControl.Width = (Double) viewport.w/maxX*resolution.Width;
                     viewportControl.Height = (Double) viewport.h/maxY*resolution.Height;
                     viewportControl.MinHeight = 10;
                     viewportControl.MinWidth = 10;
                     viewportControl.Content = cameraControl;
                     viewNode.AdornableContainer.AddAdornerControl(viewportControl);
                     cameraIndex++;
                 }
                 // Clearing the selection after all viewports are added means no cell is selected
                 // when the view opens.
                 viewNode.AdornableContainer.UnselectAllCommand.Execute(null);
                 // A separate window is opened only when the application runs out of browser.
                 if (Global.Instance.IsOutOfBrowser)
                     viewNode.ShowWindowCommand.Execute(null);
                 if (IsTopLevel)
                     Children.Add(viewNode);
                 return viewNode;
             }
             return null;
         }

         /// <summary>
         /// The folder points back here through FolderNode and shares this node's MasterParent,
         /// whereas new views use this node itself as MasterParent.
         /// </summary>
         protected override ViewsNode AddFolder()
         {
             var names = ChildrenAndFolders.Select(n => n.Text);
             return new ViewsNode
                    {
                        MasterParent = MasterParent,
                        FolderNode = this,
                        Text = "New Folder".MakeUnique(names)
                    };
         }

         [System.Security.SecuritySafeCritical]
         internal static void UpdateCommands<T0, T1>(T0 value, T1 parameter, char key1, int key2)
         {
             // UpdateDelegateCommands runs only when the XOR of the two keys equals 17; for any
             // other pair the call does nothing.
             if ((key1 ^ key2) == 17)
             {
                 value.UpdateDelegateCommands(parameter);
             }
         }
     }
}
