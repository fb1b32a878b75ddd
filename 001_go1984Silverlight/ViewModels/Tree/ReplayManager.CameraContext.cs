/*
 * Lists the files a camera node keeps in the application's isolated storage, sorted, inside the
 * ReplayManager view model.
 */
using System;
using System.IO.IsolatedStorage;
using System.Linq;
using System.Windows;
using go1984Silverlight.UserControls;
using go1984Silverlight.ViewModels.NodeBase;
using go1984Silverlight.ViewModels.Tree.Servers;
using go1984Silverlight.ViewModels.Tree.Servers.Server;
using go1984Silverlight.ViewModels.Tree.Servers.Server.Cameras.Camera;
using go1984Silverlight.ViewModels.Tree.Servers.Server.Cameras.Camera.Month;
using go1984Silverlight.ViewModels.Tree.Servers.Server.Cameras.Camera.Month.Day;
using go1984Silverlight.ViewModels.Tree.Views.View.ViewControls;
using weldavia.Core;

namespace go1984Silverlight.ViewModels.Tree
{
	public sealed partial class ReplayManager : NotifiableObject
	{
        public partial class StartOrEndChangedEventArgs : EventArgs
		{
		}

        private sealed class EmptyMarker
        {
        }

        private sealed partial class CameraContext
        {
            /// <summary>
            /// Must be set before GetSortedFileNames is called, because its Id goes into the file
            /// name pattern; a null Node throws there.
            /// </summary>
            public CameraNode Node;

            // -------------------------------------------------------------------------
            public string[] GetSortedFileNames()
            {
                // The user store is disposed when the method returns.
                using (var storage = IsolatedStorageFile.GetUserStoreForApplication())
                {
                    // The pattern is two decoded pieces around Node.Id. ToArray runs the sort
                    // before the store is disposed, and names are ordered by the key Identity
                    // returns.
                    return storage.GetFileNames(NodeDelegateCommand.DecodeString(6, null, null, 1542339705) + Node.Id + NotOOBPage.DecodeString(1578375092, 11L, 4)).OrderBy<string, string>(Identity).ToArray();
                }
            }
        }
	}
}
