/*
 * Shows a PTZ view control tied to one camera of the model's camera list, and keeps a stored
 * camera id and the matching CameraNode in step. The id lives in a RemanentProperty that is built
 * on first use and whose change callback looks Camera up again from the id. The Camera setter
 * moves the PtzCommandSent subscription to the new node and writes its id back, so either side may
 * be set first. Adding the control by hand picks a default camera, changes to the camera list
 * trigger a fresh lookup, and a dialog lets the user choose another PTZ camera.
 */
namespace go1984Silverlight.ViewModels.Tree.Views.View.ViewControls
{
    using System;
    using System.Linq;
    using System.Threading.Tasks;
    using System.Windows.Controls;
    using System.Windows.Data;

    using global::weldavia.SL.Controls;

    using go1984Silverlight.ViewModels.Tree.Servers.Server;
    using go1984Silverlight.ViewModels.Tree.Servers.Server.Cameras.Camera;

    [PresetTag(Name = "Ptz Control")]
    public partial class PtzViewControl : ViewControl
    {
        #region Constructors and Destructors

        public PtzViewControl()
        {
            this.InitializeComponent();
            // When the environment check passes or no model is available, the constructor stops
            // here and the camera list is not watched.
            if (DelegateCommandSelectorControl.CheckEnvironment(136, 220) || this.Model == null)
            {
                return;
            }

            #region  track when cameras added/removed

            // The camera added or removed may be the one named by CameraID, so Camera is looked up
            // again on every change.
            this.Model.Root.Cameras.CollectionChanged += (o, e) =>
                {
                    // check again for camera when new camera added
                    this.UpdateCameraAndCameraId();
                };

            #endregion
        }
        #endregion

        #region Public Methods and Operators

        public override void AddedManual()
        {
            base.AddedManual();

            #region  get camera and set cameraID

            // Takes the id of the first camera that is active and not in error; with no such
            // camera FirstOrDefault yields null.
            this.CameraID =
                this.Model.Root.Cameras.Where(c => c.Active && !c.Error).Select(c => c.Id).
                    FirstOrDefault();

            // Resolves Camera from the chosen id so the command subscription follows it.
            this.UpdateCameraAndCameraId();

            #endregion
        }

        #region  camera remanent property - manually manage change events
        /// <summary>
        ///     Executed when the camera remanent property changes.
        /// </summary>
        private void CameraRemanentPropertyChanged(string oldValue, string newValue)
        {
            this.UpdateCameraAndCameraId();
        }

        public RemanentProperty<string> CameraIDRemanentProperty
        {
            get
            {
                // Built on first access and cached, so CameraID can be read or written before
                // anything else touches this property; CameraRemanentPropertyChanged is passed in
                // as the change callback.
                if (this.PtzCameraIDProperty == null)
                {
                    var cameraIDProperty = new RemanentProperty<string>(this, "CameraID", String.Empty, true, 0, false, null, this.CameraRemanentPropertyChanged, true)
                                     {
                                         GetCustomInplacePropertyEditor = () =>
                                         {
                                             // Each request for the in-place editor makes a new
                                             // TextBlock, bound one way to this control, so the
                                             // editor only displays the value.
                                             var textBlock = new TextBlock();
                                             var binding = new Binding(global::Pairs.LocalizedStrings.ResolveString(6, 1437370152, null))
                                                               {
                                                                   Source = this,
                                                                   Mode = BindingMode.OneWay
                                                               };
                                             textBlock.SetBinding(TextBlock.TextProperty, binding);
                                             return textBlock;
                                         },
                                         PropertyDialog = this.ShowCameraDialog
                                     };

                    this.PtzCameraIDProperty = cameraIDProperty;
                }

                return this.PtzCameraIDProperty;
            }
        }
        #endregion

        #region  CameraID
        /// <remarks>
        /// PropertyChanged event invoked by RemanentProperty identified as
        /// CameraIDRemanentProperty
        /// </remarks>
        public string CameraID
        {
            get
            {
                return this.CameraIDRemanentProperty.Value;
            }
            set
            {
                this.CameraIDRemanentProperty.Value = value;
            }
        }
        #endregion
        #region  Camera

        private void UpdateCameraAndCameraId()
        {
            // Yields null when no camera in the list has the stored id, and the Camera setter then
            // unsubscribes from the old camera.
            this.Camera = this.Model.Root.Cameras.Where(c => c.Id == this.CameraID).FirstOrDefault();
        }

        public CameraNode Camera
        {
            get
            {
                return this.PtzCamera;
            }
            set
            {
                // Ends the cycle: setting CameraID below runs the change callback, which resolves
                // the same node again and returns here.
                if (value == this.Camera)
                {
                    return;
                }

                // Detaches from the old camera so its commands no longer start the storyboard.
                if (this.PtzCamera != null)
                {
                    this.PtzCamera.PtzCommandSent -= this.CameraOnPtzCommandSent;
                }

                this.PtzCamera = value;
                // A null value leaves CameraID unchanged and does not mark the view modified; only
                // a real camera writes its id back and calls Modified.
                if (this.PtzCamera != null)
                {
                    this.PtzCamera.PtzCommandSent += this.CameraOnPtzCommandSent;
                    this.CameraID = this.PtzCamera.Id;
                    if (this.ViewNode != null)
                    {
                        this.ViewNode.Modified();
                    }
                }

                this.NotifyPropertyChanged("Camera");
            }
        }
        #endregion
        #region Event Handlers and Overridden Methods
        private void CameraOnPtzCommandSent(object sender, CameraNode.PtzCommandSentEventArgs e)
        {
            // Runs only for the current camera, because the Camera setter moves this handler
            // whenever the camera changes.
            this.PtzStoryboard.Begin();
        }

        public async Task<bool> ShowCameraDialog()
        {
            var d = new DialogBox<CameraSelectorUserControl>(ServerNodeControl.DecodeString(0, 0, 7, 1706829492), DialogButton.OkCancel, this);

            // The dialog is started before the tree is prepared; its task is awaited only after
            // the node states below are set.
            var task = d.ShowAsync();

            // Collapses every node first, then expands each PTZ camera and its ancestors, so the
            // node states open only the paths leading to PTZ cameras.
            foreach (var node in this.Model.Root.DescendantsAndSelf)
            {
                node.IsExpanded = false;
            }

            foreach (var node in this.Model.Root.DescendantsAndSelf)
            {
                if (node.IsExpanded)
                {
                    continue;
                }

                var cameraNode = node as CameraNode;
                if (cameraNode == null || !cameraNode.IsPtz)
                {
                    continue;
                }

                node.IsExpanded = true;
                foreach (var anc in node.AncestorsToRoot)
                {
                    anc.IsExpanded = true;
                }
            }

            // Deferred to the dispatcher so the tree expands after the current pass; selecting the
            // current camera is deferred once more so it runs after that expansion.
            this.Dispatcher.BeginInvoke(() =>
                {
                    d.DialogControl.CameraTree.ExpandAll();
                    if (this.Camera != null)
                    {
                        this.Dispatcher.BeginInvoke(() => d.DialogControl.CameraTree.SelectItem(this.Camera));
                    }
                });

            if (await task == DialogButtonResult.Ok)
            {
                // Only a PTZ camera is accepted; Cancel or any other selection leaves CameraID
                // unchanged.
                var newCam = d.DialogControl.CameraTree.SelectedItem as CameraNode;
                if (newCam != null && newCam.IsPtz)
                {
                    this.CameraID = newCam.Id;
                }
            }

            // Returns true whatever the dialog result was.
            return true;
        }

        #endregion
        #endregion
    }
}
