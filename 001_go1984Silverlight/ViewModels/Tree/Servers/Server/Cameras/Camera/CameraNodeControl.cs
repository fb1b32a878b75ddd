/*
 * A NodeControl typed to CameraNode that holds only three internal state fields, with no behaviour
 * of its own.
 */
using System;
using go1984Silverlight.ViewModels.NodeBase;

namespace go1984Silverlight.ViewModels.Tree.Servers.Server.Cameras.Camera
{
    public class CameraNodeControl : NodeControl<CameraNode>
    {
        internal bool IsLoaded;
        /// <summary>
        /// Holds DateTime.MinValue until code assigns it.
        /// </summary>
        internal DateTime LastUpdated;
        internal bool IsActive;

        public CameraNodeControl()
        {
        }
    }
}
