/*
 * Shows one camera inside a view, either live or as replayed frames, and counts how many replay
 * frames arrive per timer tick. The camera is found by matching CameraID against
 * Model.Root.Cameras, and the lookup runs again when the ID changes, when the collection changes
 * or after a manual add. Stretch, DimmMode and CameraID sit in RemanentProperty wrappers that are
 * created on first access. Each replay stream is decoded as JPEG into a WriteableBitmap, by the
 * HPC native decoder when the dimmer and HPC are active and by BitmapImage otherwise.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;
using System.Windows.Media.Effects;
using System.Windows.Media.Imaging;
using System.Windows.Input;
using System.Windows.Media.Animation;
using weldavia.SL.Controls;
using System.Linq;
using System.Windows.Threading;
using go1984Silverlight.ViewModels.Tree.Servers.Server;
using go1984Silverlight.ViewModels.Tree.Servers.Server.Cameras.Camera;
using System.ComponentModel;
using System.Collections.Specialized;
using go1984Silverlight.UserControls;
using weldavia.SL.HPC71;
using System.IO;
using System.Runtime.InteropServices;
using weldavia.Core;
using System.Threading.Tasks;
using weldavia.SL.Core;


namespace go1984Silverlight.ViewModels.Tree.Views.View.ViewControls
{
    [PresetTag(Name = "Camera")]
    public sealed partial class CameraViewControl : ViewControl
    {
        /// <summary>
        /// Backing text for FPS, which holds the frame count published at the last timer tick.
        /// </summary>
        private string _fPS;

        public CameraViewControl()
        {
            InitializeComponent();


            // The handler is attached only at run time and only when a Model exists, so in the
            // designer the camera is resolved only through CameraID changes.
            if (!DesignerProperties.IsInDesignTool && this.Model != null)
            {
                this.Model.Root.Cameras.CollectionChanged += CamerasCollectionChanged;
            }

            // The timer runs on the UI thread, so FpsTimerTick never overlaps with the UI-thread
            // parts of SetReplayStreamAsync that raise the counter.
            FPSTimer = new DispatcherTimer { Interval = 1.0._s() };
            FPSTimer.Tick += FpsTimerTick;
            FPSTimer.Start();
        }

        /// <summary>
        /// Publishes the number of frames counted since the previous tick, then starts the count
        /// again; for example, 12 new streams between ticks make FPS "12".
        /// </summary>
        private void FpsTimerTick(object sender, EventArgs e)
        {
            FPS = FPSCounter.ToString();
            FPSCounter = 0;
        }

        protected DispatcherTimer FPSTimer { get; set; }
        /// <summary>
        /// Raised by one for each new non-null stream passed to SetReplayStreamAsync, whichever
        /// decode path that frame takes.
        /// </summary>
        private Int32 FPSCounter { get; set; }

        public String FPS
        {
            get
            {
                return _fPS;
            }
            set
            {
                // Notifies only on a real change, so a steady rate raises no further events.
                if (value != FPS)
                {
                    _fPS = value;
                    NotifyPropertyChanged("FPS");
                }
            }
        }


        public override void WindowShow()
        {
            base.WindowShow();
        }

        public override void WindowHide()
        {
            base.WindowHide();
        }

        public override void AddedManual()
        {
            base.AddedManual();
            // Picks the first camera that is active and not in error; if none qualifies, CameraID
            // becomes null and the lookup leaves Camera null.
            CameraID = Model.Root.Cameras.Where(camera => camera.Active && !camera.Error).Select(camera => camera.Id).FirstOrDefault();
            UpdateCamera();
        }

        /// <summary>
        /// Zooms the owning view onto this control and reports the double click as handled by
        /// returning true.
        /// </summary>
        public override bool DoubleClick()
        {
            ViewNode.ZoomTo(this);
            return true;
        }

        private RemanentProperty<Stretch> _stretch;

        public RemanentProperty<Stretch> StretchRemanentProperty
        {
            get
            {
                // Created on first access under the key "Stretch", with Uniform as the default.
                if (_stretch == null)
                    _stretch = new RemanentProperty<Stretch>(this, "Stretch", Stretch.Uniform);
                return _stretch;
            }
        }
        public Stretch Stretch
        {
            get
            {
                return StretchRemanentProperty.Value;
            }
            set
            {
                StretchRemanentProperty.Value = value;
            }
        }

        private RemanentProperty<bool> _dimmMode;


        public RemanentProperty<bool> DimmModeRemanentProperty
        {
            get
            {
                // Defaults to true when no value has been set.
                if (_dimmMode == null)
                    _dimmMode = new RemanentProperty<bool>(this, "DimmMode", defaultValue: true);
                return _dimmMode;
            }
        }
        public bool DimmMode
        {
            get
            {
                return DimmModeRemanentProperty.Value;
            }
            set
            {
                DimmModeRemanentProperty.Value = value;
            }
        }

        private bool _replayMode = false;


        public bool ReplayMode
        {
            get
            {
                return _replayMode;
            }
            set
            {
                // The early return keeps the visual state switch and the notification to real
                // changes.
                if (value == ReplayMode)
                    return;

                _replayMode = value;
                // Switches to the "Replay" or "Live" visual state with transitions.
                if (value)
                    VisualStateManager.GoToState(this, "Replay", true);
                else
                    VisualStateManager.GoToState(this, "Live", true);
                NotifyPropertyChanged("ReplayMode");
            }
        }


        private RemanentProperty<string> _cameraID;

        public RemanentProperty<string> CameraIDRemanentProperty
        {
            get
            {

                if (_cameraID == null)
                {
                    // Starts as null, and each change runs CameraIDChanged so Camera follows the
                    // new ID; the inplace editor and the dialog are attached here once, together
                    // with the wrapper.
                    _cameraID = new RemanentProperty<string>(this, "CameraID", null, true, whenChangedValueAction: CameraIDChanged);

                    _cameraID.GetCustomInplacePropertyEditor = CameraIdInplaceEditor;
                    _cameraID.PropertyDialog = ShowCameraDialog;
                }
                return _cameraID;
            }
        }

        /// <summary>
        /// The inplace editor is a read-only TextBlock bound one way to this control's CameraID, so
        /// editing goes through ShowCameraDialog.
        /// </summary>
        FrameworkElement CameraIdInplaceEditor()
        {
            var textblock = new TextBlock();
            var nameBinding = new Binding("CameraID");
            nameBinding.Source = this;
            nameBinding.Mode = BindingMode.OneWay;
            textblock.SetBinding(TextBlock.TextProperty, nameBinding);
            return textblock;
        }

        public String CameraID
        {
            get
            {
                return CameraIDRemanentProperty.Value;
            }
            set
            {
                CameraIDRemanentProperty.Value = value;
            }
        }

        /// <summary>
        /// Runs the lookup again so that a camera missing earlier is picked up once it appears in
        /// the collection.
        /// </summary>
        void CamerasCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            UpdateCamera();
        }

        private void UpdateCamera()
        {
            try
            {
                // Sets Camera to the first camera whose Id equals CameraID, or to null when none
                // matches.
                Camera = Model.Root.Cameras.Where(camera => camera.Id == CameraID)
                    .FirstOrDefault();
            }
            catch (Exception)
            {
                throw;
            }
        }

        private void CameraIDChanged(String oldValue, String newValue)
        {
            UpdateCamera();
        }

        private CameraNode _camera;

        public CameraNode Camera
        {
            get
            {
                return _camera;
            }
            set
            {
                // When Camera is set to null, CameraID keeps its value; a camera that is missing
                // for now is found again once it shows up.
                if (value != Camera)
                {
                    _camera = value;
                    if (Camera != null)
                    { 
                        // After a lookup, the ID written back equals the CameraID that found the
                        // camera.
                        CameraID = Camera.Id; 
                    }
                    if (ViewNode != null)
                    {
                        // Tells the owning view that its content changed, when this control
                        // belongs to one.
                        ViewNode.Modified();
                    }
                    NotifyPropertyChanged("Camera");
                }
            }
        }

        public async Task<bool> ShowCameraDialog()
        {
            // The dialog gets this control as its parameter, and its CameraTree supplies the
            // chosen camera.
            var dialog = new DialogBox<CameraSelectorUserControl>(Text: Texts.CameraSelect, ButtonSet: DialogButton.OKCancel, Parameter: this);

            // Showing starts before the tree marks are set; the task is awaited only once the tree
            // has been prepared.
            var showTask = dialog.ShowAsync();

            // Clears Selected on every node first, so only the marks set below remain.
            foreach (var node in Model.Root.DescendantsAndSelf)
            {
                node.Selected = false;
            }

            // Marks each visible CameraNode together with every ancestor up to the root; hidden
            // nodes and nodes that are not cameras stay unmarked.
            foreach (var node in Model.Root.DescendantsAndSelf)
            {
                if (node.Hidden)
                    continue;
                if (!(node is CameraNode))
                    continue;

                node.Selected = true;
                foreach (var ancestor in node.AncestorsToRoot)
                {
                    ancestor.Selected = true;
                }
            }

            // Queued on the dispatcher so the tree is expanded after the dialog content is built;
            // selecting the current camera is queued once more so it runs after the expansion.
            Dispatcher.BeginInvoke(() =>
            {
                dialog.DialogControl.CameraTree.ExpandAll();
                if (Camera != null)
                {
                    Dispatcher.BeginInvoke(() => dialog.DialogControl.CameraTree.SelectItem(Camera));
                }
            });

            var result = await showTask;
            // Cancel or any result other than OK leaves CameraID as it was.
            if (result != DialogButtonResult.OK)
                return false;

            var camera = dialog.DialogControl.CameraTree.SelectedItem as CameraNode;
            // When OK is pressed with a node that is not a camera selected, the method still
            // returns true but CameraID stays the same.
            if (camera != null)
            {
                CameraID = camera.Id;
            }
            return true;
        }

        private void DimmMouseEnter(object sender, MouseEventArgs e)
        {
            // The control is taken from the DataContext of the element under the mouse, not from
            // the sender.
            if (!(e.OriginalSource is FrameworkElement)) return;

            var camera = ((FrameworkElement)e.OriginalSource).DataContext as CameraViewControl;
            if (camera == null) return;
            if (camera.Camera == null) return;
            if (camera.Camera.Error) return;
            if (!camera.Camera.Active) return;

            // Dimming is suppressed only for an active camera that is not in error; DimmMouseLeave
            // lifts it under the same conditions.
            camera.Camera.SuppressDimm = true;
        }

        private void DimmMouseLeave(object sender, System.Windows.Input.MouseEventArgs e)
        {
            if (!(e.OriginalSource is FrameworkElement)) return;

            var camera = ((FrameworkElement)e.OriginalSource).DataContext as CameraViewControl;
            if (camera == null) return;
            if (camera.Camera == null) return;
            if (camera.Camera.Error) return;
            if (!camera.Camera.Active) return;
            camera.Camera.SuppressDimm = false;
        }

        private Stream _replayStream;

        internal Stream ReplayStream
        {
            get
            {
                return _replayStream;
            }
        }

        public async Task SetReplayStreamAsync(Stream value)
        {
            // Passing the current stream again does nothing; passing null clears the stream but
            // keeps the last ReplayBitmap.
            if (value == _replayStream)
                return;

            if (value != null)
            {
                Boolean useFallback = true;
                FPSCounter++;

                if (MainPageDetail.DimmerActive && Model.Root.HPCActive)
                {
                    // The whole JPEG is copied into a managed buffer, and the stream is then
                    // rewound so the fallback path can read it again from the start.
                    byte[] jpegbuffer = new byte[value.Length];
                    value.Read(jpegbuffer, 0, jpegbuffer.Length);
                    value.Seek(0, SeekOrigin.Begin);
                    // Pinned so the native decoder gets a fixed address; the outer finally
                    // releases it after the background decode has finished.
                    GCHandle jpegHandle = GCHandle.Alloc(jpegbuffer, GCHandleType.Pinned);

                    try
                    {
                        int width = 0;
                        int height = 0;
                        int components = 0;
                        JCOLOR colorMode = default(JCOLOR);
                        JSS sampling = JSS.JS_444;
                        int precision = 0;

                        HPC.JpegReadHeader(
                            jpegHandle.AddrOfPinnedObject(),
                            jpegbuffer.Length,
                            out width,
                            out height,
                            out components,
                            out colorMode,
                            out sampling,
                            out precision);

                        // The sampling the header reports is replaced with 4:4:4 before decoding.
                        sampling = JSS.JS_444;

                        // If the header gives a zero or negative size, useFallback stays true and
                        // BitmapImage decodes the frame.
                        if (width > 0 && height > 0)
                        {
                            // An existing bitmap of the same size is reused, so frames of a fixed
                            // size write into one pixel array.
                            if (ReplayBitmap == null
                                || ReplayBitmap.PixelWidth != width
                                || ReplayBitmap.PixelHeight != height)
                            {
                                ReplayBitmap = new WriteableBitmap(width, height);
                            }

                            System.Action decode = null;
                            int[] pixels = ReplayBitmap.Pixels;

                            decode = delegate
                            {
                                // Bytes per row: a 640x480 bitmap has 307200 pixels, 307200 / 480
                                // * 4 = 2560, which is 640 four-byte BGRA pixels.
                                int buffer_size = pixels.Length / height * 4;
                                GCHandle pixelHandle = GCHandle.Alloc(pixels, GCHandleType.Pinned);
                                try
                                {
                                    HPC.JpegDecode(
                                        jpegHandle.AddrOfPinnedObject(),
                                        jpegbuffer.Length,
                                        pixelHandle.AddrOfPinnedObject(),
                                        buffer_size,
                                        width, height, 3, JCOLOR.JC_BGRA,
                                        sampling, precision, JDD.JD_1_1);

                                    // Cleared only after JpegDecode returns, so the fallback runs
                                    // only when the fast path did no decoding.
                                    useFallback = false;
                                }
                                finally
                                {
                                    pixelHandle.Free();
                                }
                            };

                            // The native decode runs off the UI thread; Invalidate then redraws
                            // the bitmap with the pixels written into its array.
                            await Task.Factory.StartNew(decode);
                            ReplayBitmap.Invalidate();
                        }
                    }
                    finally
                    {
                        jpegHandle.Free();
                    }
                }


                // The fallback builds a new WriteableBitmap for each frame, from a BitmapImage
                // that reads the stream.
                if (useFallback)
                {
                    /* fall back to regular implementation */
                    var bitmap = new BitmapImage();
                    bitmap.SetSource(value);
                    ReplayBitmap = new WriteableBitmap(bitmap);
                }
            }


            // The stream is stored and announced only after ReplayBitmap holds the decoded frame.
            _replayStream = value;
            NotifyPropertyChanged("ReplayStream");
        }

        /// <summary>
        /// Defaults to 3600 seconds.
        /// </summary>
        private Double _replayDistanceInSeconds = 3600d;

        public Double ReplayDistanceInSeconds
        {
            get
            {
                return _replayDistanceInSeconds;
            }
            set
            {
                // Changes of 0.0001 or less count as equal and raise no notification.
                if ((value - ReplayDistanceInSeconds).Abs() > 0.0001)
                {
                    _replayDistanceInSeconds = value;
                    NotifyPropertyChanged("ReplayDistanceInSeconds");
                }
            }
        }

        private WriteableBitmap _replayBitmap;

        public WriteableBitmap ReplayBitmap
        {
            get
            {
                return _replayBitmap;
            }
            set
            {
                // When the decoder rewrites the pixels of the same instance, no notification is
                // raised here; only the Invalidate call makes those frames show.
                if (value != ReplayBitmap)
                {
                    _replayBitmap = value;
                    NotifyPropertyChanged("ReplayBitmap");
                }
            }
        }
    }
}
