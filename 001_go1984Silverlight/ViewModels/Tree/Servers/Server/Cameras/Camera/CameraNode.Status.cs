/*
 * Keeps the live status of one camera tree node, mostly stored in the shared controlState object,
 * and raises a change notification for each bound property that changes. Changes to Active, Error,
 * IsMotionMode and the streaming flag call RequestRefresh, which waits out any reset and then asks
 * the cameras collection to reload this camera. Time strings from the server are parsed into
 * DateTime values. ServerTimeString compares the server time with the last motion time to choose
 * between full opacity with streaming and dimming driven by the motion timer.
 */
namespace go1984Silverlight.ViewModels.Tree.Servers.Server.Cameras.Camera
{
  using System;
  using System.IO;
  using System.Threading.Tasks;
  using System.Windows.Media.Imaging;
  using System.Windows.Threading;

  using weldavia.SL.Core;

  using go1984Silverlight.ViewModels.Tree.Views;
  using go1984Silverlight.ViewModels.Tree.Servers.Server.Cameras.Camera.Month;
  using go1984Silverlight.ViewModels.Tree.Servers.Server.Cameras.Camera.Month.Day.Scene;
  using go1984Silverlight.ViewModels.Tree.Servers.Server.Cameras.Camera.Month.Day;
  using go1984Silverlight.ViewModels.NodeBase;



  #region CameraNode ~ CameraNode (Camera tree node)
  public sealed partial class CameraNode: NodeParentNodeChildBase<CamerasNode, CameraNode, MonthNode>
  {
    #region Preset16
    public string Preset16 {
      get { return this.preset16Text; }
      set {
        if (this.preset16Text != value) { this.preset16Text = value; this.NotifyPropertyChanged("Preset16"); }
      }
    }
    #endregion

    #region bool Active
    public bool Active {
      get { return this.activeFlag; }
      set {
        if (value != this.activeFlag) {
          this.activeFlag = value;
          // RequestRefresh is not awaited, so the refresh runs on its own and the notification
          // below is raised without waiting for it.
          this.RequestRefresh();
          this.NotifyPropertyChanged("Active"); 
        }
      }
    }
    #endregion
    #region bool Error
    public bool Error {
      get { return this.controlState.Error;}
      set {
        if (value != this.Error) {
          this.controlState.Error = value;
          this.RequestRefresh();
          this.NotifyPropertyChanged("Error"); 
        }
      }
    }
    #endregion

    /// <summary>
    /// Polls every 250 ms until the root server list and then this server's camera list stop
    /// resetting. A refresh is requested only for R12000 connections whose camera list is not
    /// playable, and only while this node is still in that list.
    /// </summary>
    private async void RequestRefresh() {
      while (this.Root.Servers.GetIsResetting()) {
        await Task.Delay(250);
      }
      while (Server.Cameras.GetIsResetting()) {
        await Task.Delay(250);
      }
      if (Server.ConnectionType == ConnectionType.R12000 && !Server.Cameras.IsPlayable) {
        int id = Server.Cameras.IndexOf(this);
        if (id != -1) {
          await Server.Cameras.RefreshCameraAsync(this);
        }
        return;
      }
    }

    #region int WebIndex
    public int WebIndex {
      get { return this.webIndex; }
      set {
        if (value != this.WebIndex) {
          this.webIndex = value;
          this.NotifyPropertyChanged("WebIndex"); 
          // The WebIndex and WebIndex2 notifications are also raised on the node from
          // ResolveFolderNode, so bindings there update with this camera.
          base.ResolveFolderNode().NotifyPropertyChanged("WebIndex");
          this.ResolveFolderNode().NotifyPropertyChanged("WebIndex2");
        }
      }
    }
    #endregion

    #region bool IsIP
    public bool IsIP {
      get { return this.controlState.IsIP; }
      set {
        if (value != this.IsIP) {
          this.controlState.IsIP = value;
          this.NotifyPropertyChanged("IsIP");
        }
      }
    }
    #endregion

    #region bool IsMotionMode
    public bool IsMotionMode {
      get { return this.isMotionMode; }
      set {
        if (value != this.isMotionMode) {
          this.isMotionMode = value;
          this.RequestRefresh();
          this.NotifyPropertyChanged("IsMotionMode");
        }
      }
    }
    #endregion

    #region double MotionOpacity
    public double MotionOpacity {
      get { return this.controlState.MotionOpacity; }
      set {
        // Compares with a tolerance so that rounding noise does not raise notifications.
        if (Math.Abs(value - this.MotionOpacity) > 1e-09) {
          this.controlState.MotionOpacity = value;
          // The motion timer stops once opacity reaches the 0.2 floor or exactly 1.0.
          // GetMotionTimer can be null, so both calls are guarded.
          if (this.MotionOpacity <= 0.2) {
            if (GetMotionTimer() != null) { GetMotionTimer().Stop(); }
          }
          if (Math.Abs(this.MotionOpacity - 1.0) < 0.0000001) {
            if (GetMotionTimer() != null) { GetMotionTimer().Stop(); }
          }
          this.NotifyPropertyChanged("MotionOpacity");
        }
      }
    }
    #endregion

    #region bool SuppressDimm
    public bool SuppressDimm {
      get { return this.suppressDimm; }
      set {
        if (this.suppressDimm != value) {
          // Setting opacity to 1 stops the timer only if the opacity actually changes.
          MotionOpacity = 1;
          this.suppressDimm = value;
        }
      }
    }
    #endregion


    internal string GetMotionTimeText() { return this.motionTimeText; }
    internal void SetMotionTimeText(string value) {
      if (this.motionTimeText != value) {
        this.motionTimeText = value;
        // An empty or null text leaves MotionDateTime unchanged. Text not in the compact "yyyyMMdd
        // HH:mm:ss" form throws FormatException, because nothing here catches it.
        if (!string.IsNullOrEmpty(motionTimeText)) {
          MotionDateTime = DateTime.ParseExact(motionTimeText, "yyyyMMdd HH:mm:ss", null);
        }
      }
    }

    public string ServerTimeString {
      get { return this.controlState.ServerTimeString;}
      set {
        // Any parse failure is swallowed, but the new string has already been stored by then.
        try {
          if (this.controlState.ServerTimeString != value) {
            this.controlState.ServerTimeString = value; 
            if (!string.IsNullOrEmpty(this.controlState.ServerTimeString)) {
              // For example, a server time 12 s after the last motion gives 12000 ms, which is
              // over 10000, so the camera dims. At 5 s it goes back to full opacity and streaming.
              var dx = DateTime.ParseExact(this.controlState.ServerTimeString, "yyyy-MM-dd HH:mm:ss", null) - MotionDateTime;
              if (dx.TotalMilliseconds > 10000) {
                // Dimming starts only while opacity is above the root DimmValue, so an already
                // dimmed camera does not restart the timer.
                if (this.MotionOpacity > this.Model.Root.DimmValue) {
                  SetStreaming(false);
                  // This call has no null guard, unlike the calls in MotionOpacity.
                  GetMotionTimer().Start();
                }
              } else {
                this.MotionOpacity = 1;
                SetStreaming(true);
              }
            }
          }
        }
        catch (Exception) { 
        }
      }
    }

    #region bool IsStreaming
    internal bool IsStreaming() { return this.controlState.IsStreaming; }
    /// <summary>
    /// Refreshes only on a real change, so repeated server updates with the same state don't queue
    /// refreshes.
    /// </summary>
    void SetStreaming(bool value) {
      if (this.controlState.IsStreaming != value) {
        this.controlState.IsStreaming = value;
        this.RequestRefresh();
      }
    }
    #endregion

    #region DateTime MotionDateTime
    public DateTime MotionDateTime {
      get { return this.controlState.MotionDateTime; }
      set {
        if (value != this.MotionDateTime) {
          this.controlState.MotionDateTime = value; 
          this.NotifyPropertyChanged("MotionDateTime");
        }
      }
    }
    #endregion


    #region string LiveImageTimeString
    public string LiveImageTimeString {
      get { return this.controlState.LiveImageTimeString; }
      set {
        if (this.controlState.LiveImageTimeString != value) {
          this.controlState.LiveImageTimeString = value;
          if (!string.IsNullOrEmpty(this.controlState.LiveImageTimeString)) {
            // This uses the dashed "yyyy-MM-dd HH:mm:ss" format, not the compact format used for
            // motion time.
            LiveImageDateTime = DateTime.ParseExact(this.controlState.LiveImageTimeString, "yyyy-MM-dd HH:mm:ss", null);
          }
        }
      }
    }
    #endregion

    #region DateTime LiveImageDateTime
    public DateTime LiveImageDateTime {
      get { return this.controlState.LiveImageDateTime; }
      set {
        if (value != this.LiveImageDateTime) {
          this.controlState.LiveImageDateTime = value; 
          this.NotifyPropertyChanged("LiveImageDateTime"); 
        }
      }
    }
    #endregion

    #region DateTime JpegDateTime
    /// <summary>
    /// This setter stores the value without an equality check and raises no notification.
    /// </summary>
    public DateTime JpegDateTime {
      get { return this.controlState.LastUpdated; }
      set { this.controlState.LastUpdated = value; }
    }
    #endregion


    internal System.IO.Stream GetSnapshotStream() { return this.imageStream; }

    private int GetFrameCount() { return this.controlState.FrameCount; }
    private void SetFrameCount(int value) { this.controlState.FrameCount = value; }

    public string FPS {
      get { return this.fpsText; }
      set {
        if (this.fpsText != value) { this.fpsText = value; this.NotifyPropertyChanged("FPS"); }
      }
    }


    public WriteableBitmap FullBitmap {
      get { return this.fullBitmapValue; }
      private set {
        if (value != this.FullBitmap) {
          this.fullBitmapValue = value;
          if (fullBitmapValue != null) {
            // Casting to double makes 640 by 480 give 1.333 instead of integer 1. A null bitmap
            // leaves the aspect ratio unchanged.
            this.SetAspectRatio((double) fullBitmapValue.PixelWidth / (double) fullBitmapValue.PixelHeight);
          }
          this.NotifyPropertyChanged("FullBitmap");
        }
      }
    }
  }
  #endregion
}
