/*
 * Holds the persisted window settings of a view node. Each setting is kept in a RemanentProperty
 * that is built on first access. Some of these live in viewState (width, title, show-on-startup,
 * the selected control name and the upload flag), and the rest live in fields of this partial
 * class. LoadFrom restores the saved values through the base class and then acts on them. A
 * background image picked from disk is shown at once from a local cache and then uploaded to the
 * server, and the previous image name comes back if that upload fails.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using System.Windows.Media.Imaging;
using System.Xml.Linq;
using go1984Silverlight.ViewModels.NodeBase;
using go1984Silverlight.ViewModels.Tree.Servers.Server.Cameras.Camera;
using System.Linq;
using weldavia.SL.Controls;
using go1984Silverlight.ViewModels.Tree.Views.View.ViewControls;
using weldavia.SL.Core;
using System.IO;
using System.Windows.Controls.Primitives;
using weldavia.Core;
using go1984Silverlight.ViewModels.Tree.Servers.Server.Events;
using go1984Silverlight.ViewModels.Tree.Servers.Server.Cameras.Camera.Month.Day;

namespace go1984Silverlight.ViewModels.Tree.Views.View
{
    public sealed partial class ViewNode : NodeParentNodeChildBase<ViewsNode, ViewNode, NodeBase.NodeBase>
    {
        public override void LoadFrom(XElement element)
        {
            // The base call restores the saved values first, and the steps below read
            // ShowOnStartup and BackgroundImageName, so they must run after it.
            base.LoadFrom(element);
            RefreshAsync(null, BackgroundImageName); // the saved background: RefreshAsync skipped it while loading
            // Opens the view's window right after loading only when the restored setting is true.
            if (ShowOnStartup)
                ShowWindowCommand.ExecuteIfCan(null);
            // Each hosted control whose content is a ViewControl gets a back-reference to this
            // node, and adornable controls with other content are skipped by the Where filter.
            foreach (ViewControl vc in this.AdornableContainer.AdornableControls.Where(it => it.Content is ViewControl).Select(it => it.Content as ViewControl))
                vc.ViewNode = this;
        }

        /// <summary>
        /// A static registry from control name to Type, shared by every ViewNode.
        /// CreateSelectedViewControl looks names up here.
        /// </summary>
        public static Dictionary<string,Type> ViewControls
        {
            get
            {
                // The null-coalescing assignment creates the dictionary once, empty, and every
                // later call returns that same instance.
                return viewControlTypes ?? ( viewControlTypes = new Dictionary<string,Type>() );
            }
        }

        public string SelectedViewControl
        {
            get
            {
                return viewState.SelectedViewControl;
            }
            set
            {
                // Assigning the current value again changes nothing and raises no notification.
                if (value != SelectedViewControl)
                {
                    // Null is ignored, so once a control name is chosen this setter cannot clear
                    // it.
                    if (null == value)
                        return;
                    viewState.SelectedViewControl = value;
                    NotifyPropertyChanged("SelectedViewControl");
                }
            }
        }

        public ViewControl CreateSelectedViewControl()
        {
            if ( SelectedViewControl == null)
                throw new InvalidOperationException("The property values of the View Control must be set before calling this method.");
            // Creates the registered type through its public parameterless constructor. A name
            // missing from ViewControls throws KeyNotFoundException, and a registered type that is
            // not a ViewControl yields null through the as cast.
            return Activator.CreateInstance(ViewControls[SelectedViewControl]) as ViewControl;
        }

        public RemanentProperty<double> WidthRemanentProperty
        {
            get
            {
                // Built on first access and kept in viewState. The key is the runtime type name
                // plus a suffix, and since ViewNode is sealed it is always
                // "ViewNodeWidthRemanentProperty". The 1024 sits where Height passes 768 and Left
                // and Top pass 100.
                if (viewState.WidthProperty == null)
                    viewState.WidthProperty =
                        new RemanentProperty<double>
                        (
                            this,
                            GetType().Name + "WidthRemanentProperty",
                            1024d,
                            true,
                            0,
                            false,
                            null,
                            null,
                            true
                        );
                return viewState.WidthProperty;
            }
        }
        /// <summary>
        /// Reads and writes go straight through to the RemanentProperty, so either accessor creates
        /// it on first use.
        /// </summary>
        public double Width
        {
            get
            {
                return WidthRemanentProperty.Value;
            }
            set
            {
                WidthRemanentProperty.Value = value;
            }
        }

        public RemanentProperty<double> HeightRemanentProperty
        {
            get
            {
                // Unlike Width, this one lives in a field of this partial class rather than in
                // viewState, and its key becomes "ViewNodeHeightRemanentProperty".
                if (heightProperty == null)
                    heightProperty =
                        new RemanentProperty<double>
                        (
                            this,
                            GetType().Name + "HeightRemanentProperty",
                            768d,
                            true,
                            0,
                            false,
                            null,
                            null,
                            true
                        );
                return heightProperty;
            }
        }
        public double Height
        {
            get
            {
                return HeightRemanentProperty.Value;
            }
            set
            {
                HeightRemanentProperty.Value = value;
            }
        }

        public RemanentProperty<double> LeftRemanentProperty
        {
            get
            {
                // Left and Top share the value 100 in the position where Width and Height pass
                // 1024 and 768, so both start at the same offset.
                if (leftProperty == null)
                    leftProperty =
                        new RemanentProperty<double>
                        (
                            this,
                            GetType().Name + "LeftRemanentProperty",
                            100d,
                            true,
                            0,
                            false,
                            null,
                            null,
                            true
                        );
                return leftProperty;
            }
        }
        public double Left
        {
            get
            {
                return LeftRemanentProperty.Value;
            }
            set
            {
                LeftRemanentProperty.Value = value;
            }
        }

        public RemanentProperty<double> TopRemanentProperty
        {
            get
            {
                if (topProperty == null)
                    topProperty =
                        new RemanentProperty<double>
                        (
                            this,
                            GetType().Name + "TopRemanentProperty",
                            100d,
                            true,
                            0,
                            false,
                            null,
                            null,
                            true
                        );
                return topProperty;
            }
        }
        public double Top
        {
            get
            {
                return TopRemanentProperty.Value;
            }
            set
            {
                TopRemanentProperty.Value = value;
            }
        }

        public RemanentProperty<string> TitleRemanentProperty
        {
            get
            {
                // The value passed after the key is the runtime type name itself, "ViewNode",
                // rather than a number or flag.
                if (viewState.TitleProperty == null)
                    viewState.TitleProperty =
                        new RemanentProperty<string>
                        (
                            this,
                            GetType().Name + "TitleRemanentProperty",
                            GetType().Name,
                            true,
                            0,
                            false,
                            null,
                            null,
                            true
                        );
                return viewState.TitleProperty;
            }
        }
        public string Title
        {
            get
            {
                return TitleRemanentProperty.Value;
            }
            set
            {
                TitleRemanentProperty.Value = value;
            }
        }

        public RemanentProperty<bool> TopMostRemanentProperty
        {
            get
            {
                // TopMost and HasBorder differ only in the flag passed after the key, which is
                // false here and true for HasBorder.
                if (topMostProperty == null)
                    topMostProperty =
                        new RemanentProperty<bool>
                        (
                            this,
                            GetType().Name + "TopMostRemanentProperty",
                            false,
                            true,
                            0,
                            false,
                            null,
                            null,
                            true
                        );
                return topMostProperty;
            }
        }
        public bool TopMost
        {
            get
            {
                return TopMostRemanentProperty.Value;
            }
            set
            {
                TopMostRemanentProperty.Value = value;
            }
        }

        public RemanentProperty<bool> HasBorderRemanentProperty
        {
            get
            {
                if (hasBorderProperty == null)
                    hasBorderProperty =
                        new RemanentProperty<bool>
                        (
                            this,
                            GetType().Name + "HasBorderRemanentProperty",
                            true,
                            true,
                            0,
                            false,
                            null,
                            null,
                            true
                        );
                return hasBorderProperty;
            }
        }
        public bool HasBorder
        {
            get
            {
                return HasBorderRemanentProperty.Value;
            }
            set
            {
                HasBorderRemanentProperty.Value = value;
            }
        }

        public RemanentProperty<bool> ShowOnStartupRemanentProperty
        {
            get
            {
                // Kept in viewState. LoadFrom reads ShowOnStartup after the base load to decide
                // whether to open the window.
                if (viewState.ShowOnStartupProperty == null)
                    viewState.ShowOnStartupProperty =
                        new RemanentProperty<bool>
                        (
                            this,
                            GetType().Name + "ShowOnStartupRemanentProperty",
                            false,
                            true,
                            0,
                            false,
                            null,
                            null,
                            true
                        );
                return viewState.ShowOnStartupProperty;
            }
        }
        public bool ShowOnStartup
        {
            get
            {
                return ShowOnStartupRemanentProperty.Value;
            }
            set
            {
                ShowOnStartupRemanentProperty.Value = value;
            }
        }

        public RemanentProperty<string> BackgroundImageNameRemanentProperty
        {
            get
            {
                // Besides the usual arguments, this property passes RefreshAsync as a delegate. It
                // also sets two editor hooks: CreateRemoteImageSelector for in-place editing, and
                // the lambda below for picking a local file.
                if (backgroundImageNameProperty == null)
                    backgroundImageNameProperty =
                        new RemanentProperty<string>
                        (
                            this,
                            GetType().Name + "BackgroundImageNameRemanentProperty",
                            string.Empty,
                            true,
                            0,
                            false,
                            null,
                            RefreshAsync,
                            true
                        )
                        {
                            GetCustomInplacePropertyEditor = CreateRemoteImageSelector,
                            CallPropertyEditor = it =>
                            {
                                // The parts are joined with an empty separator, so the explicit
                                // "|" items divide the filter into description and pattern pairs.
                                // The first pair accepts every listed image type, and each later
                                // pair accepts one format.
                                OpenFileDialog dialog = new OpenFileDialog
                                {
                                    Filter = string.Join
                                    (
                                        string.Empty,

                                        new string[]
                                        { 
                                            "Image Files (*.BMP;*.EMF;*.GIF;*.ICO;*.JPG;*.JPE;*.JPEG;*.PNG;*.TIF;*.TIFF;*.WMF)|*.BMP;*.EMF;*.GIF;*.ICO;*.JPG;*.JPE;*.JPEG;*.PNG;*.TIF;*.TIFF;*.WMF", 
                                            "|",
                                            "Bitmap Files (*.BMP)",
                                            "|",
                                            "*.BMP",
                                            "|",
                                            "MS Enhanced Metafiles (*.EMF)",
                                            "|",
                                            "*.EMF",
                                            "|",
                                            "Graphics Interchange Format Files (*.GIF)",
                                            "|",
                                            "*.GIF",
                                            "|",
                                            "Icon Files (*.ICO)",
                                            "|",
                                            "*.ICO",
                                            "|",
                                            "JPEG Files (*.JPG;*.JPE;*.JPEG)",
                                            "|",
                                            "*.JPG;*.JPE;*.JPEG",
                                            "|",
                                            "Portable Network Graphics Files (*.PNG)",
                                            "|",
                                            "*.PNG",
                                            "|",
                                            "Tag Image File Format Files (*.TIF;*.TIFF)",
                                            "|",
                                            "*.TIF;*.TIFF",
                                            "|",
                                            "MS Windows Metafiles (*.WMF)",
                                            "|",
                                            "*.WMF"
                                        }
                                    )
                                };
                                // Cancelling the dialog, so that ShowDialog returns false or null,
                                // leaves the background unchanged.
                                if (dialog.ShowDialog() != true)
                                    return null;
                                byte[] bytes;
                                // The whole file is read into memory because the same bytes feed
                                // both the local cache and the upload.
                                using (Stream stream = dialog.File.OpenRead())
                                {
                                    bytes = new byte[stream.Length];
                                    stream.Read(bytes, 0, (int) stream.Length);
                                }
                                string fileName = string.Empty;
                                // Remembered so that a failed upload can put the previous
                                // background back.
                                string previousImageName = BackgroundImageName;
                                IsUploading = true;

                                // The finally clears IsUploading even when decoding the image
                                // throws, and in that case the exception leaves the lambda before
                                // any upload starts.
                                try
                                {
                                    fileName = System.IO.Path.GetFileName(dialog.File.Name);
                                    // The image is decoded and shown from memory before the server
                                    // has it. For example, a picked file named floor.png is cached
                                    // and named "floor.png".
                                    CacheBackgroundImage(fileName, new System.IO.MemoryStream(bytes));
                                    BackgroundImageName = fileName; // the uploaded image is the view's background (RefreshAsync skips its download while uploading)
                                }
                                finally
                                {
                                    IsUploading = false;
                                }
                                // The server path is ServiceResourcesFolder followed by
                                // "/DayViewImages/" and the file name, for example
                                // .../DayViewImages/floor.png. The task is not awaited, so the
                                // lambda returns while the upload is still running.
                                App.Model.Root.UploadImageAsync(NodeBase.NodeBase.ServiceResourcesFolder + "/DayViewImages/" + fileName, bytes).ContinueWith
                                (
                                    uploadTask =>
                                    {
                                        // The continuation may run off the UI thread, so the
                                        // revert is sent through the Dispatcher. Only a faulted
                                        // upload reverts, and the bitmap cached under the new name
                                        // stays in RemoteImages.
                                        if (uploadTask.IsFaulted)
                                            Dispatcher.BeginInvoke(() => BackgroundImageName = previousImageName);
                                    }
                                );
                                // The editor returns null on every path, and the chosen image
                                // reaches the node through the BackgroundImageName assignment
                                // instead.
                                return null;
                            }
                        };
                return backgroundImageNameProperty;
            }
        }
        public string BackgroundImageName
        {
            get
            {
                return BackgroundImageNameRemanentProperty.Value;
            }
            set
            {
                BackgroundImageNameRemanentProperty.Value = value;
            }
        }
        /// <summary>
        /// Stored in viewState and set to true only around the local caching and naming step of the
        /// file picker.
        /// </summary>
        private bool IsUploading
        {
            get
            {
                return viewState.IsUploading;
            }
            set
            {
                viewState.IsUploading = value;
            }
        }
        private void CacheBackgroundImage(string imageID, Stream imageStream)
        {
            BitmapImage image = new BitmapImage();
            image.SetSource(imageStream);
            // The decoded bitmap becomes the view's background immediately, before anything is
            // uploaded.
            BackgroundImage = image;
            // Indexer assignment replaces any entry with the same key, so picking floor.png twice
            // keeps only the newest bitmap, stored under the plain file name.
            App.Model.Root.RemoteImages[imageID] = BackgroundImage;
        }
    }
}
