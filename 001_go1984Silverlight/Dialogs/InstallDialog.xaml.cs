using System;
using System.IO;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using System.Windows.Threading;
using System.Xml.Linq;
using weldavia.SL.Controls;

namespace go1984Silverlight.Dialogs
{
    using go1984Silverlight.ViewModels.Tree;
    using go1984Silverlight.ViewModels.Tree.Servers.Server;
    using go1984Silverlight.ViewModels.Tree.Servers.Server.Cameras.Camera.Month.Day.Scene;
    using go1984Silverlight.ViewModels.Tree.Views.View;

    public sealed partial class InstallDialog : UserControl
    {
        internal Grid ContentGrid;

        private bool _isInit;

        public InstallDialog()
        {
            this.InitializeComponent();
        }

        /// <summary>
        /// Compares identity only, so two distinct but equal objects give false and two nulls give
        /// true; value-type arguments are boxed separately, so they compare as false.
        /// </summary>
        [System.Security.SecuritySafeCriticalAttribute]
        internal static bool AreSameReference<T0, T1>(T0 first, T1 second, char key, int seed)
        {
            return object.ReferenceEquals(first, second);
        }

        /// <summary>
        /// Uses DateTime equality, which compares ticks only, so the same instant stored with
        /// different Kind values still counts as equal.
        /// </summary>
        [System.Security.SecuritySafeCriticalAttribute]
        internal static bool AreEqualTimes(DateTime first, DateTime second, char key, int seed)
        {
            return first == second;
        }

        /// <summary>
        /// Faults the builder's task with the given exception; the builder is passed by ref because
        /// it is a struct, and faulting a copy would leave the real task untouched.
        /// </summary>
        [System.Security.SecuritySafeCriticalAttribute]
        internal static void FailBuilder<T0>(ref AsyncTaskMethodBuilder builder, T0 exception, int seed, short key)
            where T0 : Exception
        {
            builder.SetException(exception);
        }

        /// <summary>
        /// Returns fractional total minutes: a span of 90 seconds gives 1.5, whereas the Minutes
        /// component would give 1.
        /// </summary>
        [System.Security.SecuritySafeCriticalAttribute]
        internal static double GetTotalMinutes(ref TimeSpan span, char key, char seed)
        {
            return span.TotalMinutes;
        }

        /// <summary>
        /// Reads the box's current password as plain text.
        /// </summary>
        [System.Security.SecuritySafeCriticalAttribute]
        internal static string GetPassword<T0>(T0 box, short key, char seed)
            where T0 : PasswordBox
        {
            return box.Password;
        }

        /// <summary>
        /// Parses the string as XAML markup and returns the root object it builds.
        /// </summary>
        [System.Security.SecuritySafeCriticalAttribute]
        internal static object LoadXaml<T0>(T0 xaml, int seed, short key)
            where T0 : class
        {
            return XamlReader.Load((string) (object) xaml);
        }

        [StructLayout(LayoutKind.Auto)]
        internal struct AwaiterHolder
        {
            internal TaskAwaiter<string> Awaiter;
        }
    }

    /// <summary>
    /// Dialog that shows an icon beside a message text, with both parts looked up by name after its
    /// markup loads.
    /// </summary>
    public sealed class MessageDialog : UserControl
    {
        internal Image IconImage;
        internal TextBlock MessageText;

        /// <summary>
        /// Records whether the markup has already been loaded.
        /// </summary>
        private NotOOBPage.ComponentState loadState = new NotOOBPage.ComponentState();

        public MessageDialog()
        {
            this.InitializeComponent();
        }

        /// <summary>
        /// Loads the markup once, setting the ready flag before loading so a repeated or reentrant
        /// call returns early, then binds the icon and text fields by element name.
        /// </summary>
        public void InitializeComponent()
        {
            if (this.loadState.isReady)
                return;

            this.loadState.isReady = true;
            SceneDetail.LoadComponent<Uri, object>(this,
                new Uri(NotOOBPage.DecodeString(1578375024, 13L, 2), UriKind.Relative), 174, 204);
            this.IconImage =
                (Image)
                    ViewWindow.FindNamedElement<FrameworkElement, string>(this,
                        ServerNodeControl.DecodeString(1, 5, 29, 1706828822),
                        'κ', 942);
            this.MessageText =
                (TextBlock)
                this.FindName(ReplayManager.StartOrEndChangedEventArgs.DecodeString(null, 'ö', 1385595060, 0));
        }

        /// <summary>
        /// Runs the layout measure pass, which updates the element's DesiredSize for the given
        /// available size.
        /// </summary>
        [System.Security.SecuritySafeCriticalAttribute]
        internal static void MeasureElement<T0>(T0 element, Size availableSize, short key, char seed)
            where T0 : UIElement
        {
            element.Measure(availableSize);
        }

        /// <summary>
        /// Reads four bytes as a little-endian signed integer and advances the stream by four.
        /// </summary>
        [System.Security.SecuritySafeCriticalAttribute]
        internal static int ReadIntValue<T0>(T0 reader, char key, int seed)
            where T0 : BinaryReader
        {
            return reader.ReadInt32();
        }

        [System.Security.SecuritySafeCriticalAttribute]
        internal static void SetSuppressCollapse<T0>(T0 control, bool value, short key, int seed)
            where T0 : FadeInTemplatedControl
        {
            control.SuppressCollapse = value;
        }

        [System.Security.SecuritySafeCriticalAttribute]
        internal static void SaveContainerTo<T0, T1>(T0 container, T1 element, char key, char seed)
            where T0 : AdornableContainer
            where T1 : XElement
        {
            container.SaveTo(element);
        }

        /// <summary>
        /// Wraps the timer in a class instance, so all code sharing one holder sees the same Timer
        /// field.
        /// </summary>
        internal sealed class TimerHolder
        {
            internal DispatcherTimer Timer;
        }
    }
}
