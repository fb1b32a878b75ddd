/*
 * Provides the server detail control, which loads its XAML layout once when constructed, plus
 * static helpers that each forward to a single framework or library call on their first arguments
 * and return that call's result.
 */
using System;
using System.IO.IsolatedStorage;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows;
using System.Windows.Browser;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using System.Windows.Threading;
using System.Xml.Linq;
using go1984Silverlight.ViewModels.NodeBase;
using weldavia.Core;
using weldavia.SL.Core;
using System.Threading.Tasks;
using weldavia.SL.Controls;
using go1984Silverlight.ViewModels.Tree.Servers.Server.Events.Event;

namespace go1984Silverlight.ViewModels.Tree.Servers.Server {
    public sealed class ServerDetail : ServerNodeControl {
        /// <summary>
        /// Set by the first InitializeComponent call, so later calls return early instead of
        /// loading the XAML again.
        /// </summary>
        private bool _contentLoaded;

        public ServerDetail() {
            InitializeComponent();
        }

        public void InitializeComponent() {
            if (_contentLoaded) {
                return;
            }
            _contentLoaded = true;
            System.Windows.Application.LoadComponent(this, new System.Uri("/go1984Silverlight;component/ViewModels/Tree/Servers/Server/ServerDetail.xaml", System.UriKind.Relative));
        }

        internal static void InvokeAction<T0>(Action action, int key1, char key2) {
            action.Invoke();
        }

        /// <summary>
        /// The value is cast to string through object, so a non-string argument throws
        /// InvalidCastException; the string then converts implicitly to XName.
        /// </summary>
        internal static XName ToXName<T0>(T0 value, short key1, int key2) where T0 : class {
            return (string)(object)value;
        }

        internal static object GetLogSource<T0>(T0 entry, char key1, int key2) where T0 : LogEntry {
            return entry.Source;
        }

        /// <summary>
        /// Uses as, so a CollapsedTimer that is not a DispatcherTimer yields null rather than
        /// throwing.
        /// </summary>
        internal static DispatcherTimer GetCollapsedTimer<T0>(T0 control, int key1, char key2) where T0 : FadeInTemplatedControl {
            return control.CollapsedTimer as DispatcherTimer;
        }

        internal static void ExecuteCommand<T0, T1>(T1 command, T0 parameter, char key1, short key2) where T1 : DelegateCommand {
            command.Execute(parameter);
        }

        internal static long GetUsedSize<T0>(IsolatedStorageFile store, char key1, int key2) {
            return store.UsedSize;
        }

        /// <summary>
        /// The token given to StartNew can cancel the task before it begins running.
        /// </summary>
        internal static Task StartTask<T0, T1>(T1 factory, Action action, CancellationToken token, short key1, int key2) where T1 : TaskFactory {
            return factory.StartNew(action, token);
        }

        internal static void SetFontSize<T0>(T0 control, double size, int key1, char key2) where T0 : Control {
            control.FontSize = size;
        }

        internal static string ConvertToString(int value, char key1, char key2) {
            return Convert.ToString(value);
        }

        /// <summary>
        /// The handle is passed by ref so that Free acts on the caller's GCHandle rather than on a
        /// copy.
        /// </summary>
        internal static void FreeHandle(ref GCHandle handle, int key1, char key2) {
            handle.Free();
        }

        internal static void UpdateElementLayout<T0>(T0 element, short key1, int key2) where T0 : UIElement {
            element.UpdateLayout();
        }
    }
}
