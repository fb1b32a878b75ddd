namespace go1984Silverlight.ViewModels.Tree.Servers.Server.Cameras.Camera
{
    partial class CameraNode
    {
        /// <summary>
        /// The root of the tree.
        /// </summary>
        public Go1984Node Root
        {
            get { return Model.Root; }
        }

        /// <summary>
        /// Whether the full bitmap has the pixels of its dimensions (after the native decoding).
        /// </summary>
        private bool AreDimensionsCorrect
        {
            get
            {
                var bitmap = FullBitmap;
                return bitmap != null && bitmap.PixelWidth > 0 && bitmap.PixelHeight > 0
                    && bitmap.Pixels.Length == bitmap.PixelWidth * bitmap.PixelHeight;
            }
        }

        /// <summary>
        /// Shows the recorded months of the camera anew.
        /// </summary>
        internal void RefreshMonths()
        {
            foreach (var month in Children)
                month.DoRefresh();
        }
    }
}
