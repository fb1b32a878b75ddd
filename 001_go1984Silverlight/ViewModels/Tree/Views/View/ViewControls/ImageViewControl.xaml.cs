/*
 * Shows one bitmap chosen by name, with a persisted stretch mode and image name. Each change to
 * the name resolves the image in one of three ways: the placeholder text clears it, a name already
 * in the shared RemoteImages cache reuses that bitmap, and any other name is downloaded from
 * "Images/" and cached through SetImage. The name property also supplies an in-place combo box of
 * server image names and an editor button. That button loads a local file, shows it at once,
 * uploads it, and then adds and selects the new name on the UI thread.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Ink;
using System.Windows.Media;
using System.Windows.Interop;
using System.Windows.Browser;
using System.IO;
using System.IO.IsolatedStorage;
using System.Windows.Resources;
using System.Windows.Media.Imaging;
using weldavia.SL.Controls;
using go1984Silverlight.ViewModels.Tree.Servers.Server.Cameras.Camera.Month;

namespace go1984Silverlight.ViewModels.Tree.Views.View.ViewControls
{
    [PresetTag(Name = "Image")]
    public sealed class ImageViewControl : ViewControl
    {
        /// <summary>
        /// Loads the XAML markup for this control through InitializeComponent.
        /// </summary>
        public ImageViewControl()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Created lazily by its getter, so every access shares one instance.
        /// </summary>
        private RemanentProperty<Stretch> stretchRemanentProperty;
        public RemanentProperty<Stretch> StretchRemanentProperty
        {
            get
            {
                if (this.stretchRemanentProperty == null)
                {
                    // The default stretch is Stretch.Uniform.
                    this.stretchRemanentProperty = new RemanentProperty<Stretch>(this, "StretchRemanentProperty", Stretch.Uniform, true, 0, false, null, null, true);
                }
                return this.stretchRemanentProperty;
            }
        }

        /// <summary>
        /// Reads and writes straight through StretchRemanentProperty, so the value is kept with the
        /// other remanent properties.
        /// </summary>
        public Stretch Stretch
        {
            set
            {
                this.StretchRemanentProperty.Value = value;
            }
            get
            {
                return this.StretchRemanentProperty.Value;
            }
        }

        private RemanentProperty<string> imageNameRemanentProperty;
        public RemanentProperty<string> ImageNameRemanentProperty
        {
            get
            {
                if (this.imageNameRemanentProperty == null)
                {
                    this.imageNameRemanentProperty = new RemanentProperty<string>(this, "ImageNameRemanentProperty",
                        "Select an image", true, 0, false, null, async (oldValue, newValue) =>
                        {
                            // Restoring a saved value while Loading is true does not mark the view
                            // as modified; only later edits do.
                            if (!this.ImageNameRemanentProperty.Loading && this.ViewNode != null)
                            {
                                this.ViewNode.Modified();
                            }
                            // While the flag is raised, the change handler skips resolving the
                            // image entirely.
                            if (this.UserIsInteracting())
                            {
                                return;
                            }
                            // The default placeholder text means no image, so the displayed bitmap
                            // is cleared.
                            if (this.ImageName() == "Select an image")
                            {
                                this.Image = null;
                            }
                            else if (App.Model.Root.RemoteImages.ContainsKey(this.ImageName()))
                            {
                                // A cache hit avoids another download for a name that is already
                                // loaded.
                                this.Image = App.Model.Root.RemoteImages[this.ImageName()];
                            }
                            else
                            {
                                // A failed download is ignored, so the previous image stays on
                                // screen.
                                try
                                {
                                    var stream = await App.Model.Root.DownloadImageAsync("Images/" + this.ImageName());
                                    this.SetImage(this.ImageName(), stream);
                                }
                                catch (Exception) { }
                            }
                        }, true);
                    // The combo box lists RemoteImageNames, and its selection is bound two-way to
                    // Value, so picking an entry runs the change handler above.
                    this.imageNameRemanentProperty.GetCustomInplacePropertyEditor = () =>
                        {
                            var imageNamesComboBox = new ComboBox();
                            var binding = new Binding();
                            binding.Source = App.Model.Root.RemoteImageNames;
                            imageNamesComboBox.SetBinding(ComboBox.ItemsSourceProperty, binding);
                            imageNamesComboBox.SelectedItem = this.ImageName() == null ? null : MonthNodeControl.NormalizeName(this.ImageName(), 810, 816);
                            var imageNameBinding = new Binding("Value") { Source = this.ImageNameRemanentProperty, Mode = BindingMode.TwoWay };
                            imageNamesComboBox.SetBinding(ComboBox.SelectedItemProperty, imageNameBinding);
                            return imageNamesComboBox;
                        };

                    // Lets the user pick a local image, show it immediately and upload it under a
                    // normalized name.
                    this.imageNameRemanentProperty.CallPropertyEditor = (PropertyEditorButton propertyEditorButton) =>
                        {
                            var openFileDialog = new OpenFileDialog();
                            openFileDialog.Filter = "Images|*.bmp;*.png;*.jpg";
                            // ShowDialog returns a nullable bool, and only an explicit true
                            // continues.
                            if (openFileDialog.ShowDialog() == true)
                            {
                                var info = openFileDialog.File;
                                byte[] bytes = null;
                                using (var stream = info.OpenRead())
                                {
                                    // The whole file is read into memory once, and the same bytes
                                    // feed both the display and the upload.
                                    bytes = new byte[stream.Length];
                                    stream.Read(bytes, 0, (int)stream.Length);
                                }

                                var imageName = string.Empty;
                                // The flag is lowered in finally, so a decoding error still leaves
                                // it cleared.
                                this.AllowUserInteraction(true);
                                try
                                {
                                    imageName = MonthNodeControl.NormalizeName(info.Name, 827, 801);
                                    this.SetImage(imageName, new MemoryStream(bytes));
                                }
                                finally
                                {
                                    this.AllowUserInteraction(false);
                                }

                                // The upload is not awaited, and its continuation may run off the
                                // UI thread, so UI changes go through the Dispatcher.
                                App.Model.Root.UploadImageAsync("Images/" + imageName, bytes).ContinueWith(task =>
                                    {
                                        // The name is added and selected only when the upload did
                                        // not fault and ParseFlag returns false.
                                        if (!task.IsFaulted && !ReplayEntry.ParseFlag(imageName, 236, '\u009F'))
                                        {
                                            this.Dispatcher.BeginInvoke(() =>
                                                {
                                                    App.Model.Root.RemoteImageNames.Add(imageName);
                                                    // SetImage has already cached this bitmap under
                                                    // imageName, so the change handler finds it in
                                                    // RemoteImages instead of downloading it.
                                                    this.ImageName(imageName);
                                                });
                                        }
                                    });
                            }
                            // The returned value is always null.
                            return null;
                        };
                }
                return this.imageNameRemanentProperty;
            }
        }

        /// <summary>
        /// The getter and setter overloads wrap ImageNameRemanentProperty.Value, so any set goes
        /// through its change handler.
        /// </summary>
        private string ImageName()
        {
            return this.ImageNameRemanentProperty.Value;
        }
        private void ImageName(string imageName)
        {
            this.ImageNameRemanentProperty.Value = imageName;
        }

        bool UserIsInteracting()
        {
            return this.allowUserInteraction;
        }
        void AllowUserInteraction(bool allow)
        {
            this.allowUserInteraction = allow;
        }
        private bool allowUserInteraction = false;

        /// <summary>
        /// Decodes the stream into a new BitmapImage, displays it and stores it in the shared
        /// cache, replacing any earlier entry with the same name.
        /// </summary>
        private void SetImage(string imageName, Stream stream)
        {
            var bitmap = new BitmapImage();
            bitmap.SetSource(stream);
            this.Image = bitmap;
            App.Model.Root.RemoteImages[imageName] = this.Image;
        }

        private BitmapImage image;
        public BitmapImage Image
        {
            get
            {
                return this.image;
            }
            private set
            {
                // PropertyChanged is raised only when the reference actually changes; setting the
                // same bitmap again does nothing.
                if (value != this.Image)
                {
                    this.image = value;
                    this.NotifyPropertyChanged("Image");
                }
            }
        }
        /// <summary>
        /// Ensures the XAML is loaded at most once per instance.
        /// </summary>
        private bool _contentLoaded = false;

        /// <summary>
        /// InitializeComponent
        /// </summary>
        public void InitializeComponent() {
            if (_contentLoaded) {
                return;
            }
            _contentLoaded = true;
            System.Windows.Application.LoadComponent(this, new System.Uri("/go1984Silverlight;component/ViewModels/Tree/Views/View/ViewControls/" +
                        "ImageViewControl.xaml", System.UriKind.Relative));
        }

        /// <summary>
        /// Returns the application's isolated user store only when key1 XOR key2 equals 2, and null
        /// otherwise.
        /// </summary>
        [System.Security.SecuritySafeCritical]
        internal static object GetUserStore(int key1, int key2)
        {
            return (key1 ^ key2) == 2 ? IsolatedStorageFile.GetUserStoreForApplication() : null;
        }
        /// <summary>
        /// Reads the rest of the stream as text only when the XOR of the char code and key2 equals
        /// 18, and returns null otherwise.
        /// </summary>
        [System.Security.SecuritySafeCritical]
        internal static object ReadStreamAsString<T>(T stream, char key1, int key2) where T : Stream
        {
            return (key1 ^ key2) == 18 ? new StreamReader(stream).ReadToEnd() : null;
        }
        /// <summary>
        /// Hands the element straight to the container's LoadFrom.
        /// </summary>
        [System.Security.SecuritySafeCritical]
        internal static void LoadFromXml(AdornableContainer container, System.Xml.Linq.XElement element)
        {
            container.LoadFrom(element);
        }
    }
}
