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
         
         internal async Task<ViewNode> CreateViewAsync(bool IsTopLevel, String ViewName = null)
         {
             var dialog = new DialogBox<AddViewDialog>("Add View", DialogButton.OkCancel, null);
             var names = ChildrenAndFolders.Select(n => n.Text);
             dialog.DialogControl.PtzTextBox.Text = String.IsNullOrEmpty(ViewName) ? "New View".MakeUnique(names) : ViewName;
             if (IsTopLevel || await dialog.ShowAsync() == DialogButtonResult.Ok)
             {
                 var cameraAccessor = dialog.DialogControl;
                 var view = cameraAccessor.ViewGrid;
                 var resolution = cameraAccessor.Resolutions[cameraAccessor.SelectedResolution];
                 var viewNode = new ViewNode
                                {
                                    MasterParent = this,
                                    Text = cameraAccessor.PtzTextBox.Text,
                                    Width = resolution.Width,
                                    Height = resolution.Height,
                                    Title = cameraAccessor.CameraTextBox.Text,
                                    Left = int.Parse(cameraAccessor.ColumnCountTextBox.Text),
                                    Top = int.Parse(cameraAccessor.DescriptionTextBox.Text)
                                };
                 if (cameraAccessor.SecondCheckBox.IsChecked.HasValue)
                     viewNode.TopMost = cameraAccessor.SecondCheckBox.IsChecked.Value;
                 if (cameraAccessor.AllowOverlapCheckBox.IsChecked.HasValue)
                     viewNode.HasBorder = cameraAccessor.AllowOverlapCheckBox.IsChecked.Value;
                 if (cameraAccessor.AllCheckBox.IsChecked.HasValue)
                     viewNode.ShowOnStartup = cameraAccessor.AllCheckBox.IsChecked.Value;
                 if (cameraAccessor.LockAspectCheckBox.IsChecked.HasValue)
                     viewNode.AllowZoom = cameraAccessor.LockAspectCheckBox.IsChecked.Value;
                 var maxX = view.Value.Select(gr => gr.x + gr.w).Max();
                 var maxY = view.Value.Select(gr => gr.y + gr.h).Max();
                 var cameras = Model.Root.Cameras.ToArray();
                 var cameraIndex = 0;
                 foreach (var viewport in view.Value)
                 {
                     var cameraControl = new CameraViewControl {ViewNode = viewNode};
                     if (cameraIndex >= cameras.Count())
                         cameraIndex = 0;
                     if (cameraIndex < cameras.Count())
                         cameraControl.CameraID = cameras[cameraIndex].Id;
                     cameraControl.Stretch = System.Windows.Media.Stretch.UniformToFill;
                     if (cameraAccessor.RecordCheckBox.IsChecked.HasValue)
                         cameraControl.DimmMode = cameraAccessor.RecordCheckBox.IsChecked.Value;
                     var viewportControl = new AdornableControl((Double) viewport.x/maxX*resolution.Width, (Double) viewport.y/maxY*resolution.Height);
                     viewportControl.Width = (Double) viewport.w/maxX*resolution.Width;
                     viewportControl.Height = (Double) viewport.h/maxY*resolution.Height;
                     viewportControl.MinHeight = 10;
                     viewportControl.MinWidth = 10;
                     viewportControl.Content = cameraControl;
                     viewNode.AdornableContainer.AddAdornerControl(viewportControl);
                     cameraIndex++;
                 }
                 viewNode.AdornableContainer.UnselectAllCommand.Execute(null);
                 if (Global.Instance.IsOutOfBrowser)
                     viewNode.ShowWindowCommand.Execute(null);
                 if (IsTopLevel)
                     Children.Add(viewNode);
                 return viewNode;
             }
             return null;
         }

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
             if ((key1 ^ key2) == 17)
             {
                 value.UpdateDelegateCommands(parameter);
             }
         }
     }
}
