/*
 * Sends camera settings to the server and saves the current snapshot to a file the user picks. The
 * FPS and zoom setters each build a CommandSet request through Server.BuildUrl, with the node's
 * Text as CameraId, and await the server's reply. The reply text is only logged, and any exception
 * is caught and logged rather than rethrown.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;

using weldavia.Core;
using weldavia.SL.Controls;
using go1984Silverlight.UserControls;
using go1984Silverlight.Dialogs;
using go1984Silverlight.ViewModels.NodeBase;
using go1984Silverlight.ViewModels.Tree.Servers.Server.Events.Event;
using System.IO;
using System.Runtime.CompilerServices;
using go1984Silverlight.ViewModels.Tree.Servers.Server.Cameras.Camera.Month.Day.Scene;
using go1984Silverlight.ViewModels.Tree.Servers.Server.Cameras.Camera.Month.Day;
using go1984Silverlight.ViewModels.Tree.Servers.Server.Cameras.Camera.Month;
using go1984Silverlight.Pages;

namespace go1984Silverlight.ViewModels.Tree.Servers.Server.Cameras.Camera
{
    public sealed partial class CameraNode : NodeParentNodeChildBase<CamerasNode, CameraNode, MonthNode> { 

        public async void SetFpsAsync(double fpsLevel)
        {
            // Maps the level onto an exponential scale: 1 gives 100, 1.5 gives 10 and 2 gives 1;
            // below 1 the exponent is clamped at -0.01, so 0 gives about 104.7, which rounds to
            // 105.
            int newFpsLevel = Convert.ToInt32(100d * Math.Pow(0.01, Math.Max(-0.01, fpsLevel - 1d)));
            Log(LogLevel.Debug, fpsLevel + " - < " + newFpsLevel, null);
            try
            {
                string rs = await RequestStringAsync(Server.BuildUrl("&RequestType=CommandSet" +
                                                            "&CameraId=" + Text +
                                                            "&FPS=" + newFpsLevel), null);
                Log(LogLevel.Debug, fpsLevel + " - >" + newFpsLevel + " - " + rs, null);
            }
            catch (Exception)
            {
                Log(LogLevel.Error, fpsLevel + " - ? - < " + newFpsLevel + " : ", null);
            }
        }

		public async void SetSliderZoomAsync(int value)
		{
            // When slider zoom is unavailable, no request is sent and nothing is logged.
            if(!CanSliderZoom)
                return;

            Log(LogLevel.Debug, "setting slider zoom : " + value, null);
        
			try
			{
				string rs = await RequestStringAsync(Server.BuildUrl("&RequestType=CommandSet" +
															"&CameraId=" + Text +
															"&Mode=" + value), null);
           
				Log(LogLevel.Debug, "setting slider zoom : " + value + " - " + rs, null);
			}
			catch (Exception)
			{
				Log(LogLevel.Error, "setting slider zoom : " + value + " : ", null);
			}
		}

        public async void SaveImageAsync(object parameter)
        {
            SaveFileDialog saveFileDialog = new SaveFileDialog();
            saveFileDialog.DefaultFileName = Text + "_Scene_" + DateTime.Now.ToString("yyyyMMddHHmmss");
            saveFileDialog.Filter = "Uygun SPK Dosyaları (*.spk)|*.spk";
            
            // ShowDialog returns a nullable bool, so a cancelled or closed dialog returns before
            // any file is created.
            if (saveFileDialog.ShowDialog() != true)
            {
                return;
            }

            // The stream opened here is disposed in the finally block whether or not the copy
            // succeeds.
            Stream fileStream = saveFileDialog.OpenFile();
            
            try
            {
                // Rewinds the snapshot stream so the copy starts at its beginning even if the
                // stream was read before.
                GetSnapshotStream().Seek(0, SeekOrigin.Begin);
                await GetSnapshotStream().CopyToAsync(fileStream);
            }
            finally { if (fileStream != null) fileStream.Dispose(); }
        }

		#region Inner Types

		#region Delegates

        public delegate void FpsHandler(object sender, CameraNode.FpsEventArgs e);

        public delegate void PtzCommandSentHandler(object sender, CameraNode.PtzCommandSentEventArgs e);

		#endregion Delegates  

        #endregion Inner Types
    }
}
