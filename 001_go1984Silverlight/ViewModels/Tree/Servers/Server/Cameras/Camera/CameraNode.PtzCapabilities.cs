/*
 * Holds a camera node's pan, tilt, zoom and related control flags, together with fifteen preset
 * label strings, as properties that report their own changes. Every setter first compares the
 * incoming value with what its own getter returns. Only when they differ does it store the value
 * and call NotifyPropertyChanged with the property's name, so writing the same value again raises
 * nothing. Most properties keep their value in a field of this class. CanZoom, CanStepMove,
 * CanAutoFocus, CanAreaZoom, Preset4, Preset5, Preset12 and Preset13 instead read and write
 * members of controlState, so code that changes controlState directly goes around these setters
 * and raises no notification here.
 */
using go1984Silverlight.ViewModels.NodeBase;
using go1984Silverlight.ViewModels.Tree.Servers.Server.Cameras.Camera.Month;
using System;

namespace go1984Silverlight.ViewModels.Tree.Servers.Server.Cameras.Camera {
    public sealed partial class CameraNode : NodeParentNodeChildBase<CamerasNode, CameraNode, MonthNode> {
        /// <summary>
        /// Boolean setters compare with != against the getter. For example, if canManualIris is
        /// already false, assigning false returns without writing or notifying, while assigning
        /// true stores it and raises one notification for "CanManualIris".
        /// </summary>
        public bool CanManualIris {
            get {
                return canManualIris;
            }
            set {
                if (value != CanManualIris) {
                    canManualIris = value;
                    // The literal repeats the property name, so renaming the property without
                    // updating this string would report a name that no longer matches it; the same
                    // holds for every setter below.
                    NotifyPropertyChanged("CanManualIris");
                }
            }
        }
        
        public bool CanPan {
            get {
                return canPan;
            }
            set {
                if (value != CanPan) {
                    canPan = value;
                    NotifyPropertyChanged("CanPan");
                }
            }
        }
        
        public bool CanTilt {
            get {
                return canTilt;
            }
            set {
                if (value != CanTilt) {
                    canTilt = value;
                    NotifyPropertyChanged("CanTilt");
                }
            }
        }
        
        /// <summary>
        /// Unlike the flags above, CanZoom has no field of its own: both accessors go through
        /// controlState, so the check in the setter compares against the current
        /// controlState.CanZoom value.
        /// </summary>
        public bool CanZoom {
            get {
                return controlState.CanZoom;
            }
            set {
                if (value != CanZoom) {
                    controlState.CanZoom = value;
                    NotifyPropertyChanged("CanZoom");
                }
            }
        }
        
        /// <summary>
        /// CanSliderZoom is stored apart from CanZoom, so setting either one never changes or
        /// notifies the other.
        /// </summary>
        public bool CanSliderZoom {
            get {
                return canSliderZoom;
            }
            set {
                if (value != CanSliderZoom) {
                    canSliderZoom = value;
                    NotifyPropertyChanged("CanSliderZoom");
                }
            }
        }
        
        public bool CanPreset {
            get {
                return canPreset;
            }
            set {
                if (value != CanPreset) {
                    canPreset = value;
                    NotifyPropertyChanged("CanPreset");
                }
            }
        }
        
        /// <summary>
        /// Like CanZoom, CanStepMove lives in controlState, so its stored value and its comparison
        /// baseline both come from there.
        /// </summary>
        public bool CanStepMove {
            get {
                return controlState.CanStepMove;
            }
            set {
                if (value != CanStepMove) {
                    controlState.CanStepMove = value;
                    NotifyPropertyChanged("CanStepMove");
                }
            }
        }
        
        /// <summary>
        /// The backing field is named diagonalMoveEnabled, but the notification carries the
        /// property name, CanDiagonalMove.
        /// </summary>
        public bool CanDiagonalMove {
            get {
                return diagonalMoveEnabled;
            }
            set {
                if (value != CanDiagonalMove) {
                    diagonalMoveEnabled = value;
                    NotifyPropertyChanged("CanDiagonalMove");
                }
            }
        }
        
        public bool CanStop {
            get {
                return canStop;
            }
            set {
                if (value != CanStop) {
                    canStop = value;
                    NotifyPropertyChanged("CanStop");
                }
            }
        }
        
        /// <summary>
        /// The two display flags follow the same split of names: CanDisplayFocusValue stores into
        /// focusValueDisplayed and CanDisplayIrisValue into irisValueDisplayed.
        /// </summary>
        public bool CanDisplayFocusValue {
            get {
                return focusValueDisplayed;
            }
            set {
                if (value != CanDisplayFocusValue) {
                    focusValueDisplayed = value;
                    NotifyPropertyChanged("CanDisplayFocusValue");
                }
            }
        }
        
        public bool CanDisplayIrisValue {
            get {
                return irisValueDisplayed;
            }
            set {
                if (value != CanDisplayIrisValue) {
                    irisValueDisplayed = value;
                    NotifyPropertyChanged("CanDisplayIrisValue");
                }
            }
        }
        
        /// <summary>
        /// CanAutoFocus is another controlState-backed flag; a direct write to
        /// controlState.CanAutoFocus elsewhere would change what this getter returns without any
        /// notification.
        /// </summary>
        public bool CanAutoFocus {
            get {
                return controlState.CanAutoFocus;
            }
            set {
                if (value != CanAutoFocus) {
                    controlState.CanAutoFocus = value;
                    NotifyPropertyChanged("CanAutoFocus");
                }
            }
        }
        
        /// <summary>
        /// The field is clickPtEnabled, while the notified name keeps the uppercase PT of the
        /// property, CanClickPT.
        /// </summary>
        public bool CanClickPT {
            get {
                return clickPtEnabled;
            }
            set {
                if (value != CanClickPT) {
                    clickPtEnabled = value;
                    NotifyPropertyChanged("CanClickPT");
                }
            }
        }
        
        /// <summary>
        /// CanAreaZoom is the last of the four controlState-backed flags, alongside CanZoom,
        /// CanStepMove and CanAutoFocus.
        /// </summary>
        public bool CanAreaZoom {
            get {
                return controlState.CanAreaZoom;
            }
            set {
                if (value != CanAreaZoom) {
                    controlState.CanAreaZoom = value;
                    NotifyPropertyChanged("CanAreaZoom");
                }
            }
        }
        
        /// <summary>
        /// Preset labels use the static string.Equals, which accepts null on either side and
        /// compares ordinally: setting null over null is equal and skipped, but setting "" over
        /// null differs, so that write stores "" and notifies "Preset1".
        /// </summary>
        public String Preset1 {
            get {
                return preset1Text;
            }
            set {
                // The comparison is case-sensitive, so changing a label from "Gate" to "gate"
                // counts as a change and notifies.
                if (!string.Equals(value, Preset1)) {
                    preset1Text = value;
                    NotifyPropertyChanged("Preset1");
                }
            }
        }
        
        public String Preset2 {
            get {
                return preset2Text;
            }
            set {
                if (!string.Equals(value, Preset2)) {
                    preset2Text = value;
                    NotifyPropertyChanged("Preset2");
                }
            }
        }
        
        public String Preset3 {
            get {
                return preset3Text;
            }
            set {
                if (!string.Equals(value, Preset3)) {
                    preset3Text = value;
                    NotifyPropertyChanged("Preset3");
                }
            }
        }
        
        /// <summary>
        /// Preset4 and Preset5 break the run of field-backed labels and are held in controlState,
        /// so their baseline for comparison is whatever controlState currently holds.
        /// </summary>
        public String Preset4 {
            get {
                return controlState.Preset4;
            }
            set {
                if (!string.Equals(value, Preset4)) {
                    controlState.Preset4 = value;
                    NotifyPropertyChanged("Preset4");
                }
            }
        }
        
        public String Preset5 {
            get {
                return controlState.Preset5;
            }
            set {
                if (!string.Equals(value, Preset5)) {
                    controlState.Preset5 = value;
                    NotifyPropertyChanged("Preset5");
                }
            }
        }
        
        /// <summary>
        /// From Preset6 through Preset11 the labels return to fields of this class.
        /// </summary>
        public String Preset6 {
            get {
                return preset6Text;
            }
            set {
                if (!string.Equals(value, Preset6)) {
                    preset6Text = value;
                    NotifyPropertyChanged("Preset6");
                }
            }
        }
        
        public String Preset7 {
            get {
                return preset7Text;
            }
            set {
                if (!string.Equals(value, Preset7)) {
                    preset7Text = value;
                    NotifyPropertyChanged("Preset7");
                }
            }
        }
        
        public String Preset8 {
            get {
                return preset8Text;
            }
            set {
                if (!string.Equals(value, Preset8)) {
                    preset8Text = value;
                    NotifyPropertyChanged("Preset8");
                }
            }
        }
        
        public String Preset9 {
            get {
                return preset9Text;
            }
            set {
                if (!string.Equals(value, Preset9)) {
                    preset9Text = value;
                    NotifyPropertyChanged("Preset9");
                }
            }
        }
        
        public String Preset10 {
            get {
                return preset10Text;
            }
            set {
                if (!string.Equals(value, Preset10)) {
                    preset10Text = value;
                    NotifyPropertyChanged("Preset10");
                }
            }
        }
        
        public String Preset11 {
            get {
                return preset11Text;
            }
            set {
                if (!string.Equals(value, Preset11)) {
                    preset11Text = value;
                    NotifyPropertyChanged("Preset11");
                }
            }
        }
        
        /// <summary>
        /// Preset12 and Preset13 are again read from and written to controlState rather than a
        /// field.
        /// </summary>
        public String Preset12 {
            get {
                return controlState.Preset12;
            }
            set {
                if (!string.Equals(value, Preset12)) {
                    controlState.Preset12 = value;
                    NotifyPropertyChanged("Preset12");
                }
            }
        }
        
        public String Preset13 {
            get {
                return controlState.Preset13;
            }
            set {
                if (!string.Equals(value, Preset13)) {
                    controlState.Preset13 = value;
                    NotifyPropertyChanged("Preset13");
                }
            }
        }
        
        /// <summary>
        /// Preset14 and Preset15 go back to fields and follow the same rule of comparing, storing,
        /// then notifying.
        /// </summary>
        public String Preset14 {
            get {
                return preset14Text;
            }
            set {
                if (!string.Equals(value, Preset14)) {
                    preset14Text = value;
                    NotifyPropertyChanged("Preset14");
                }
            }
        }
        
        public String Preset15 {
            get {
                return preset15Text;
            }
            set {
                if (!string.Equals(value, Preset15)) {
                    preset15Text = value;
                    NotifyPropertyChanged("Preset15");
                }
            }
        }
    }
}
