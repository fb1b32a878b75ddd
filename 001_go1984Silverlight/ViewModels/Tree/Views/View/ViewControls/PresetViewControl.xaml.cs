/*
 * Lets a view show PTZ presets for one camera, chosen by a persisted camera ID. The ID is kept in
 * a lazily registered remanent property. SetCamera resolves it against the model's camera list
 * whenever that list changes or the control is added manually. The Camera setter moves the
 * PTZ-command subscription to the new camera and writes its ID back. ShowCameraDialog lets the
 * user pick a camera from the camera tree, filtered to PTZ cameras.
 */
#pragma warning disable 1591

namespace go1984Silverlight.ViewModels.Tree.Views.View.ViewControls {
	using go1984Silverlight.ViewModels.Tree.Servers.Server.Cameras.Camera;
	using go1984Silverlight.ViewModels.Tree.Servers.Server.Events.Event;
	using go1984Silverlight.ViewModels.Tree.Servers.Server.Events;
	using go1984Silverlight.ViewModels.Tree.Servers.Server.Cameras;
	using go1984Silverlight.ViewModels.Tree.Servers.Server;
	using weldavia.SL.Controls;
	using System;
	using System.Collections.Specialized;
	using System.ComponentModel;
	using System.Linq;
	using System.Runtime.CompilerServices;
	using System.Windows;
	using System.Windows.Controls;
	using System.Windows.Media.Animation;
	using weldavia.SL.Core;
	using System.Windows.Data;
	using System.Threading.Tasks;

	[PresetTag(Name = "Ptz Presets")]
	public sealed partial class PresetViewControl : ViewControl {
		private RemanentProperty<String> _cameraIDRemanentProperty;
		public PresetViewControl() {
			this.InitializeComponent();
			// In the designer, or without a model, no subscription is made, so Camera is never
			// re-resolved when cameras change.
			if (DesignerProperties.IsInDesignTool) return;
			if (this.Model == null) return;
			this.Model.Root.Cameras.CollectionChanged += this.Cameras_CollectionChanged;
		}

		public override void AddedManual() {
			base.AddedManual();
			// Picks the first camera that is active and has no error. If there is none,
			// FirstOrDefault yields null and SetCamera finds no match.
			this.CameraID = (from camera in this.Model.Root.Cameras
							 where camera.Active && !camera.Error
							 select camera.Id).FirstOrDefault();
			this.SetCamera();
		}

		public RemanentProperty<String> CameraIDRemanentProperty {
			get {
				// Registered on first access with an empty-string default. The property gets a
				// read-only text editor and the camera dialog as its editing hooks.
				if (this._cameraIDRemanentProperty is null) {
					var defaultValue = string.Empty;
					var id = this._cameraIDRemanentProperty = this.RegisterForRemanent(defaultValue);
					id.GetCustomInplacePropertyEditor = this.GetCamsCustomInplacePropertyEditor;
					id.PropertyDialog = this.ShowCameraDialog;
				}
				return this._cameraIDRemanentProperty;
			}
		}

		private FrameworkElement GetCamsCustomInplacePropertyEditor() {
			var textBlock = new TextBlock();
			textBlock.SetBinding(TextBlock.TextProperty, new Binding(nameof(this.CameraID)) {
				Source = this
				,
				Mode = BindingMode.OneWay
			});
			return textBlock;
		}

		public String CameraID {
			get => this.CameraIDRemanentProperty.Value;
			set => this.CameraIDRemanentProperty.Value = value;
		}

		private void Cameras_CollectionChanged(object? sender, NotifyCollectionChangedEventArgs e)
			=> this.SetCamera();
		private void SetCamera() {
			try {
				var cameras = this.Model.Root.Cameras;
				this.Camera = (from camera in cameras
							   where camera.Id == this.CameraID
							   select camera).FirstOrDefault();
			} catch (Exception) {
				throw;
			}
		}

		private void CameraIDRemanentProperty_ValueModified(string? oldValue, string? value)
			=> this.SetCamera();

		public CameraNode? Camera {
			get => this.PresetsCamera;
			set {
				// Detaching from the old camera before the swap keeps a replaced camera from still
				// starting the storyboard.
				if (value != this.Camera) {
					if (this.Camera is not null) this.Camera.PtzCommandSent -= this.Camera_PtzCommandSent;
					this.PresetsCamera = value;
					if (this.Camera is not null) {
						this.Camera.PtzCommandSent += this.Camera_PtzCommandSent;
						this.CameraID = this.Camera.Id;
					}
					this.ViewNode?.Modified();
					this.NotifyPropertyChanged();
				}
			}
		}

		private void Camera_PtzCommandSent(object sender, CameraNode.PtzCommandSentEventArgs e)
			=> this.PtzStoryboard.Begin();

		public async Task<bool> ShowCameraDialog() {
			var dlg = new DialogBox<CameraSelectorUserControl>(nameof(CameraSelectorUserControl), DialogButton.OK | DialogButton.Cancel, this);
			var task = dlg.ShowAsync();
			// Every node is hidden first. Then only non-excluded PTZ cameras, plus all their
			// ancestors so the path to them stays visible, are shown again.
			foreach (var se in this.Model.Root.DescendantsAndSelf) se.SetIsVisible(false);
			foreach (var se in this.Model.Root.DescendantsAndSelf) {
				if (se.IsExcluded()) continue;
				if ((se is CameraNode camera) && camera.IsPtz) {
					se.SetIsVisible(true);
					foreach (var an in se.AncestorsToRoot) an.SetIsVisible(true);
				}
			}
			this.Dispatcher.BeginInvoke(() => {
				dlg.DialogControl.CameraTree.ExpandAll();
				if (this.Camera is not null) {
					// Queued in a second dispatcher pass so the selection runs after the expand
					// call has been processed.
					this.Dispatcher.BeginInvoke(() => dlg.DialogControl.CameraTree.SelectItem(this.Camera));
				}
			});
			var result = await task;
			if (result is not DialogButtonResult.OK) return false;
			var node = dlg.DialogControl.CameraTree.SelectedItem as CameraNode;
			// OK without a PTZ camera selected still returns true but leaves CameraID unchanged.
			// Only Cancel returns false.
			if (node is null) return true;
			if (!node.IsPtz) return true;
			this.CameraID = node.Id;
			return true;
		}
	}
}

#pragma warning restore 1591
