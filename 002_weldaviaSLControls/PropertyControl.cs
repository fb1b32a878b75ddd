/*
 * Base user control whose properties can be saved to and loaded from XML through
 * RemanentExtensions, and which raises PropertyChanged for its own bindings. The adornable
 * container, the runtime flag and the opacity property are stored in a ZoomObjectData instance;
 * the adornable control is a plain field. Derived controls create persisted properties with
 * RegisterForRemanent. Opacity is routed through a lazily created remanent property that clamps
 * values before applying them to the base control.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows.Automation;
using System.Windows.Controls;
using System.Xml.Linq;
using weldavia.SL.Core;
using weldavia.Core;

namespace weldavia.SL.Controls
{
    public abstract class PropertyControl : UserControl, ILoadSave, INotifiable, INotifyPropertyChanged
    {
        private AdornableControl m_AdornableControl;
        private ZoomControl.ZoomObjectData ZoomObject = new ZoomControl.ZoomObjectData();

        protected PropertyControl()
        {
            HorizontalAlignment = System.Windows.HorizontalAlignment.Left;
            VerticalAlignment = System.Windows.VerticalAlignment.Top;

            // In the design tool DataContext is left unset; at runtime bindings in the control's
            // markup resolve against the control itself.
            if (!DesignerProperties.IsInDesignTool)
                DataContext = this;
        }

        #region Zoom
        public AdornableContainer AdornableContainer { get { return ZoomObject.AdornableContainer; } set { if (value != AdornableContainer) { ZoomObject.AdornableContainer = value; NotifyPropertyChanged(Dynamic.Property<PropertyControl>(null, a => a.AdornableContainer)); } } }
        public AdornableControl AdornableControl { get { return m_AdornableControl; } set { if (value != AdornableControl) { m_AdornableControl = value; NotifyPropertyChanged(Dynamic.Property<PropertyControl>(null, a => a.AdornableControl)); } } }
        #endregion

        #region Load/Save/Notification
        /// <summary>
        /// A null element is ignored rather than raising an error; SaveTo does the same.
        /// </summary>
        public void LoadFrom(XElement element) { if (element != null) RemanentExtensions.LoadProperties(this, element); }
        public void SaveTo(XElement element) { if (element != null) RemanentExtensions.SaveProperties(this, element); }
        public virtual bool DoubleClick() { return false; }

        /// <summary>
        /// CallerMemberName fills in the calling property's name; with no subscribers nothing is
        /// raised.
        /// </summary>
        public void NotifyPropertyChanged([CallerMemberName] string propertyName = null) { if (PropertyChanged != null) PropertyChanged(this, new PropertyChangedEventArgs(propertyName)); }
		public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Creates the remanent property that the calling property returns, named after it;
        /// a method "{name}_ValueModified(T, T)" of the control, if any, is called when the value changes.
        /// </summary>
        protected RemanentProperty<T> RegisterForRemanent<T>(T defaultValue, [CallerMemberName] string propertyName = null)
        {
            // The lookup includes non-public instance methods, so a private handler in a derived
            // class is found.
            var method = GetType().GetMethod(propertyName + "_ValueModified", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic);
            // With throwOnBindFailure false, a method whose signature does not fit Action<T, T>
            // yields null, and the property gets no change handler.
            var changed = method == null ? null : (Action<T, T>)Delegate.CreateDelegate(typeof(Action<T, T>), this, method, false);
            return new RemanentProperty<T>(this, propertyName, defaultValue, whenChangedValueAction: changed);
        }
        #endregion

        #region Opacity
        public RemanentProperty<double> OpacityRemanentProperty
        {
            get
            {
                // Created on first access; base Opacity is reset to 1.0 first so the control
                // matches the property's default.
                if (ZoomObject.OpacityRemanentProperty == null)
                {
                    base.Opacity = 1.0D;
                    // The first lambda clamps each new value, e.g. 1.5 becomes 1.0 and -0.2
                    // becomes 0.0; the second applies the result to the base Opacity.
                    ZoomObject.OpacityRemanentProperty = new RemanentProperty<double>(this, Dynamic.Property<PropertyControl>(a => a.Opacity), 1.0D, true, 0, false, (oldValue, newValue) => Math.Min(1.0D, Math.Max(0.0D, newValue)), (oldValue, newValue) => base.Opacity = newValue, true);
                }

                return ZoomObject.OpacityRemanentProperty;
            }
        }
        
        /// <summary>
        /// This hides UserControl.Opacity, so code holding the control as a UIElement bypasses
        /// clamping and persistence.
        /// </summary>
        public new double Opacity { get { return OpacityRemanentProperty.Value; } set { OpacityRemanentProperty.Value = value; } }
        #endregion

        #region IsRuntime
        public bool IsRuntime
        {
            get
            {
                return ZoomObject.IsRuntime;
            }

            set
            {
                // Notification is raised only on an actual change.
                if (value != IsRuntime)
                {
                    ZoomObject.IsRuntime = value;
                    NotifyPropertyChanged(Dynamic.Property<ISimulationDependent>(a => (bool)a.IsRuntime));
                }
            }
        }
        #endregion
    }
}
