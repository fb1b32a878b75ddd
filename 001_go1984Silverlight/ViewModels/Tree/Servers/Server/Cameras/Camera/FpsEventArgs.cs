namespace go1984Silverlight.ViewModels.Tree.Servers.Server.Cameras.Camera
{
    partial class CameraNode
    {
        partial class FpsEventArgs
        {
            private readonly bool containsImage;

            /// <param name="containsImage">Whether the frame of the live stream carried an image (else only its header).</param>
            public FpsEventArgs(bool containsImage)
            {
                this.containsImage = containsImage;
            }

            /// <summary>
            /// Whether the frame carried an image: the FPS display marks it green, else yellow.
            /// </summary>
            public bool ContainsImage
            {
                get { return containsImage; }
            }
        }
    }
}
