using System;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using go1984Silverlight.ViewModels.Tree.Servers.Server.Cameras.Camera;

namespace go1984Silverlight.ViewModels.Tree
{
    public sealed class ReplayEntry
    {
        CameraNode cameraNode;

        /// <summary>
        /// Gets or sets the associated camera node.
        /// </summary>
        /// <value>The camera node.</value>
        public CameraNode CameraNode
        {
            get { return cameraNode; }
            set { cameraNode = value; }
        }

        System.DateTime timeStamp;

        /// <summary>
        /// Gets or sets the time stamp.
        /// </summary>
        /// <value>The time stamp.</value>
        public System.DateTime TimeStamp
        {
            get { return timeStamp; }
            set { timeStamp = value; }
        }

        Stream stream;

        /// <summary>
        /// Gets or sets the stream.
        /// </summary>
        /// <value>The stream.</value>
        public Stream Stream
        {
            get { return stream; }
            set { stream = value; }
        }

        [System.Security.SecuritySafeCritical]
        internal static bool ParseFlag(string value, int key1, char key2)
        {
            return (key1 ^ key2) == 115 ? string.IsNullOrEmpty(value) : false;
        }
    }
}
