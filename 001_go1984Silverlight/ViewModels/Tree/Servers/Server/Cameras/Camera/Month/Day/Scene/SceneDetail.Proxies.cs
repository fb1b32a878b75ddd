using System;
using System.Security;
using System.Windows;

namespace go1984Silverlight.ViewModels.Tree.Servers.Server.Cameras.Camera.Month.Day.Scene
{
    partial class SceneDetail
    {
        [SecuritySafeCritical]
        internal static void LoadComponent<T0, T1>(T1 component, T0 resourceLocator, int key1, int key2) where T0 : Uri
        {
            if ((key1 ^ key2) == 98)
            {
                Application.LoadComponent(component, resourceLocator);
            }
        }
    }
}
