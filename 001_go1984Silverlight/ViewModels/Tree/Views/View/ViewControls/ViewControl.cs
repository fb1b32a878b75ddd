/*
 * Base control for view content, built on PropertyControl. It keeps its Model and ViewNode
 * together in one PtzViewControl.ModelAndViewNode holder that both properties read and write.
 * Subclasses override empty virtual hooks for manual adding and window show/hide. It also offers
 * static pass-through helpers for framework calls, plus two nested classes that only hold fields
 * for node and server state.
 */
using System;
using System.Net;
using System.Threading;
using System.Windows;
using System.Windows.Media;
using System.Windows.Threading;
using weldavia.SL.Controls;
using go1984Silverlight.ViewModels.NodeBase;
using go1984Silverlight.ViewModels.Tree.Servers.Server;
using go1984Silverlight.ViewModels.Tree.Servers.Server.Cameras.Camera;
using go1984Silverlight.ViewModels.Tree.Servers.Server.Events;

namespace go1984Silverlight.ViewModels.Tree.Views.View.ViewControls
{
    public class ViewControl : PropertyControl
    {
        internal RemanentProperty<TextAlignment> AlignmentProperty;
        internal bool TextBlockContentLoaded;
        internal RemanentProperty<string> ButtonCommandPathProperty;
        internal NodeDelegateCommand ButtonCommand;
        internal RemanentProperty<string> PtzCameraIDProperty;
        internal CameraNode PtzCamera;
        internal bool IsLoaded;
        internal CameraNode PresetsCamera;
        /// <summary>
        /// Created per instance, so each control has its own Model/ViewNode pair and never shares
        /// it with other controls.
        /// </summary>
        private PtzViewControl.ModelAndViewNode modelAndViewNode = new PtzViewControl.ModelAndViewNode();
        public ViewControl()
        {
            // Model is taken from App.Model only when this check returns false; otherwise it stays
            // at whatever the holder starts with.
            if (!DelegateCommandSelectorControl.CheckEnvironment(245, 161))
            {
                this.Model = App.Model;
            }
        }
        public Model Model
        {
            get
            {
                return modelAndViewNode.CurrentModel;
            }
            set
            {
                modelAndViewNode.CurrentModel = value;
            }
        }
        public ViewNode ViewNode
        {
            get
            {
                return modelAndViewNode.CurrentViewNode;

            }
            set
            {
                modelAndViewNode.CurrentViewNode = value;
            }
        }
        /// <summary>
        /// Empty in the base class, so calling it does nothing unless a subclass overrides it.
        /// </summary>
        public virtual void AddedManual()
        {
        }
        /// <summary>
        /// Paired with WindowHide; both are no-ops here and exist for subclasses to override.
        /// </summary>
        public virtual void WindowShow()
        {
        }

        public virtual void WindowHide()
        {
        }
        /// <summary>
        /// The value is boxed to object before SetValue, so T2 may be a value type such as bool or
        /// double.
        /// </summary>
        [System.Security.SecuritySafeCriticalAttribute]
        internal static void SetDependencyValue<T0, T1, T2>(T0 target, T1 property, T2 value, short seed1, int seed2) where T0 : DependencyObject where T1 : DependencyProperty
        {
            target.SetValue(property, (object)value);
        }
        [System.Security.SecuritySafeCriticalAttribute]
        internal static Exception GetUnhandledException<T0>(T0 args, short seed1, short seed2) where T0 : ApplicationUnhandledExceptionEventArgs
        {
            return args.ExceptionObject;
        }
        /// <summary>
        /// Type.IsInstanceOfType returns false for a null value, so a null never counts as an
        /// instance.
        /// </summary>
        [System.Security.SecuritySafeCriticalAttribute]
        internal static bool IsInstanceOf<T0, T1>(T1 type, T0 value, short seed1, int seed2) where T1 : Type
        {
            return type.IsInstanceOfType((object)value);
        }
        [System.Security.SecuritySafeCriticalAttribute]
        internal static int GetManagedThreadId<T0>(Thread thread, short seed1, int seed2)
        {
            return thread.ManagedThreadId;
        }
        /// <summary>
        /// Only the date is returned, with the time set to midnight: a value of 14:30 on some day
        /// yields 00:00 of that same day.
        /// </summary>
        [System.Security.SecuritySafeCriticalAttribute]
        internal static DateTime GetDatePart(ref DateTime value, char seed1, short seed2)
        {
            return value.Date;
        }
        [System.Security.SecuritySafeCriticalAttribute]
        internal static HttpStatusCode GetStatusCode<T0>(T0 response, int seed1, char seed2) where T0 : HttpWebResponse
        {
            return response.StatusCode;
        }
        /// <summary>
        /// Alpha comes first, so MakeColor(255, 255, 0, 0, …) gives opaque red and an alpha of 0
        /// gives a fully transparent color.
        /// </summary>
        [System.Security.SecuritySafeCriticalAttribute]
        internal static Color MakeColor(byte a, byte r, byte g, byte b, char seed1, char seed2)
        {
            return Color.FromArgb(a, r, g, b);
        }
        /// <summary>
        /// Math.Floor rounds toward negative infinity, so 2.7 gives 2 and -2.5 gives -3.
        /// </summary>
        [System.Security.SecuritySafeCriticalAttribute]
        internal static double FloorValue(double value, short seed1, char seed2)
        {
            return Math.Floor(value);
        }
        /// <summary>
        /// Pairs a node with a loosely typed state object; callers must cast State back to its real
        /// type.
        /// </summary>
        internal sealed class NodeContext
        {
            internal NodeBase.NodeBase Node;
            internal object State;
            internal NodeContext()
            {
            }
        }
        /// <summary>
        /// Holds one server's connect command, properties and three dispatcher timers as plain
        /// fields with no logic of its own.
        /// </summary>
        internal sealed class ServerNodeState
        {
            internal NodeDelegateCommand ConnectCommand;
            internal string Edition;
            internal RemanentProperty<string> UsernameProperty;
            internal RemanentProperty<int> PortProperty;
            internal RemanentProperty<bool> UseSSLProperty;
            internal RemanentProperty<int> QualityProperty;
            internal RemanentProperty<ConnectedState> ConnectedStateProperty;
            internal DispatcherTimer MultiplexTimer;
            internal DispatcherTimer MonitorTimer;
            internal EventsNode EventsNode;
            internal DispatcherTimer PollTimer;
            internal ServerNodeState()
            {
            }
        }
    }
}
