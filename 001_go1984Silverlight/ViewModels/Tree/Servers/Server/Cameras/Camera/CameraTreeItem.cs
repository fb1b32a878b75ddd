/*
 * Loads this camera tree node's XAML layout and binds the element named "Icon" to Thumbnail;
 * static helpers return the current Silverlight application, a Global's IsMac flag and a date
 * comparison.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Controls;

namespace go1984Silverlight.ViewModels.Tree.Servers.Server.Cameras.Camera
{
    public sealed class CameraTreeItem : CameraNodeControl
    {
        internal Image Thumbnail;

        public CameraTreeItem()
        {
            InitializeComponent();
        }
        /// <summary>
        /// Setting IsActive before loading means later calls skip LoadComponent, so the layout is
        /// parsed only once per instance.
        /// </summary>
        public void InitializeComponent()
        {
            if (!IsActive)
            {
                IsActive = true;
                global::System.Windows.Application.LoadComponent(this, new global::System.Uri("/go1984Silverlight;component/ViewModels/Tree/Servers/Server/Cameras/Camera/CameraTree" +
                        "Item.xaml", global::System.UriKind.Relative));
                this.Thumbnail = ((global::System.Windows.Controls.Image)(this.FindName("Icon")));
            }
        }
        [System.Security.SecuritySafeCriticalAttribute]
        internal static Application GetCurrentApplication(int seed1, char seed2)
        {
            return Application.Current;
        }
        [System.Security.SecuritySafeCriticalAttribute]
        internal static bool IsMacPlatform<T0>(T0 global, int seed1, int seed2) where T0 : weldavia.SL.Core.Global
        {
            return global.IsMac;
        }
        [System.Security.SecuritySafeCriticalAttribute]
        internal static bool IsEarlierOrEqual(DateTime first, DateTime second, int seed1, int seed2)
        {
            // Equal dates count as earlier, so identical values give true.
            return first <= second;
        }
        /// <summary>
        /// Holds an awaiter together with an untyped state object.
        /// </summary>
        [StructLayout(LayoutKind.Auto)]
        internal struct AwaitState
        {
            internal TaskAwaiter Awaiter;
            internal object StateObject;
        }
    }
}
