using System.Collections.Generic;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace go1984Silverlight
{
    /// <summary>
    /// Texts of the tree's folder commands.
    /// </summary>
    internal static class Localization
    {
        internal const string CreateNewFolder = "New Folder";
        internal const string EnterNewName = "Enter the new name:";
        internal const string ExistsWithThisName = " exists already.";
    }

    internal static class NodeTexts
    {
        internal const string EVENTS = "Events";
    }

    internal static class NodeImages
    {
        internal static ImageSource iEvents
        {
            get { return ImageResources.GetImage("events_16.png"); }
        }
    }

    internal static class DownloadMessages
    {
        internal static readonly Dictionary<string, string> Texts = new Dictionary<string, string>
        {
            { "OnGoingDownload", "A download is still running. Please wait until it has finished." },
            { "DownloadCaption", "Download" },
        };
    }

    internal static class Texts
    {
        internal const string CameraSelect = "Select a camera";
    }

    internal static class MainPageDetail
    {
        /// <summary>
        /// Whether cameras without motion are dimmed in views.
        /// </summary>
        internal static bool DimmerActive = true;
    }

    internal static class CachedImageSources
    {
        internal static ImageSource FolderImageSource
        {
            get { return ImageResources.GetImage("folder_16.png"); }
        }
    }
}

namespace go1984Silverlight.Properties
{
    internal static class UiStrings
    {
        internal const string ServerPropertiesTitle = "Server Properties";
    }

    /// <summary>
    /// Texts and image names of the camera and view commands.
    /// </summary>
    internal static class Resources
    {
        internal const string AddControlCommandTextSource = "Add Control";
        internal const string AddControlCommandToolTipSource = "add_24.png";
        internal const string ReplayFasterCommandTextSource = "Replay Faster";
        internal const string ReplaySlowerCommandTextSource = "Replay Slower";
        internal const string CORE_JPEG_IMAGE_FILTER = "JPEG|*.jpg";
        internal const string SAVE_IMAGE = "Save Image";
        internal const string STRETCH_UNIFORM = "Stretch Uniform";
        internal const string STRETCH_UNIFORMTOFILL = "Stretch Uniform To Fill";
        internal const string p_KEY_S = "photo_24.png";
        internal const string p_PTZ_LEFT = "ptz_left_24.png";
        internal const string p_PTZ_LEFTUP = "ptz_leftup_24.png";
        internal const string p_PTZ_RIGHT = "ptz_right_24.png";
        internal const string p_PTZ_RIGHTUP = "ptz_rightup_24.png";
        internal const string p_PTZ_UP = "ptz_up_24.png";
        internal const string c_client_camera_getlivestream_json = "/scene.aspx?s=live&cam=";
        internal const string e_couldNotRetrieveSnapshot = "Could not retrieve the snapshot.";
        internal const string e_unreliableStream = "The stream is unreliable.";
    }

    internal static class ResourcesLanguage
    {
        internal const string Cameras_ColumnCountKey = "ColumnCount";
        internal const string Cameras_DimmKey = "Dimm";
        internal const string Cameras_ColumnCountIncreaseKey = "More Columns";
        internal const string Cameras_ColumnCountDecreaseKey = "Fewer Columns";
    }
}

/// <summary>
/// The program's images, embedded under images/.
/// </summary>
public static class ImageResources
{
    public static BitmapSource GetImage(string name)
    {
        return weldavia.SL.Core.ResourceImageCache.GetImage(name);
    }

    public static ImageSource GetImageSource(string name)
    {
        return GetImage(name);
    }
}
