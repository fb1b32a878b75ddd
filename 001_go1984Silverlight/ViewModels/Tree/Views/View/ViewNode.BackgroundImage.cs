using System;
using System.Windows;
using go1984Silverlight.UserControls;
using go1984Silverlight.ViewModels.NodeBase;
using go1984Silverlight.ViewModels.Tree.Servers.Server.Cameras.Camera;
using go1984Silverlight.ViewModels.Tree.Views.View.ViewControls;
using go1984Silverlight.Dialogs;
using System.IO;
using weldavia.SL.Controls;
using go1984Silverlight.ViewModels.Tree.Servers.Server;

namespace go1984Silverlight.ViewModels.Tree.Views.View
{
  public sealed partial class ViewNode : NodeParentNodeChildBase<ViewsNode, ViewNode, NodeBase.NodeBase>
  {
    #region Events
    public delegate void ReplayTimeBigChangeHandler (object sender, ReplayTimeBigChangeEventArgs e);

    public delegate void ReplayModeChangedHandler (object sender, ReplayModeChangedEventArgs e);
    #endregion

    #region Private Functions
    private async void RefreshAsync (string oldValue, string newValue)
    {
      /// if the image is already loading, we don't want to start another
      if (BackgroundImageNameRemanentProperty.Loading)
        return;
      Modified ();
      if (!IsUploading)
      {
        if (string.IsNullOrEmpty (BackgroundImageName) || BackgroundImageName == "Gratis_DefaultElement.png")
        {
          /// if there is no background image, or the default, then clear the background image
          BackgroundImage = null;
          return;
        }
        else if (App.Model.Root.RemoteImages.ContainsKey (BackgroundImageName))
          /// if we've already downloaded it, use it
          BackgroundImage = App.Model.Root.RemoteImages[BackgroundImageName];
        else
        {
          Stream stream = null;
          try
          {
            ///Start the download

            stream = await App.Model.Root.DownloadImageAsync(ServiceResourcesFolder + "/DayViewImages/" + BackgroundImageName);

            ///resume execution, because DownloadImageAsync has finished
            CacheBackgroundImage (BackgroundImageName, stream);
          }
          catch (Exception) { }
        }
      }
    }

    #endregion
  }
}
