/*
 * Code-behind for a tree detail view. It prepares the fade-in animation states and handles
 * browsing for a .sel file. When the root model's HPC flag is on, the file's bytes are handed to
 * the HPC library to read a JPEG header. The fade-in runs in two stages: rotations and the logo
 * are reset at the start, and the storyboards and the logo are started at completion.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using weldavia.SL.HPC71;

namespace go1984Silverlight.ViewModels.Tree
{
    public sealed partial class Go1984TreeDetail
    {
        public Go1984TreeDetail()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Selecting a tree node has no effect on this view, because the override is empty.
        /// </summary>
        public override void TreeSelected(go1984Silverlight.ViewModels.NodeBase.NodeBase node)
        {
        }

        #region Animations
        protected override void FadeInBegin()
        {
            base.FadeInBegin();
            // Front and back faces start at opposite quarter turns, so each is edge-on before the
            // storyboards begin at completion.
            FrontProjection.RotationY = -90;
            BackProjection.RotationY = 90;
            Logo.Reset();
        }
        protected override void FadeInCompleted()
        {
            base.FadeInCompleted();
            // Storyboards start only after the base fade-in has finished, and the logo is started
            // last.
            HideStoryboard.Begin();
            ShowStoryboard.Begin();
            Logo.Start();
        }
        #endregion

        #region SelHPC file
        private async void BrowseSelHPC(object sender, RoutedEventArgs e)
        {
            OpenFileDialog OFD = new OpenFileDialog { Filter = "HPC7.1 SEL File(s) (*.sel)|*.sel", Multiselect = false };
            if (OFD.ShowDialog() == true)
            {
                MemoryStream ms;
                using (var openFileStream = (OFD.File.OpenRead()))
                {
                    byte[] buffer = new byte[openFileStream.Length];
                    openFileStream.Read(buffer, 0, (int)openFileStream.Length);
                    ms = new MemoryStream(buffer);
                }
                if (App.Model.Root.HPCActive)
                {
                    byte[] ImageBuffer = new byte[ms.Length];
                    ms.Read(ImageBuffer, 0, ImageBuffer.Length);
                    ms.Seek(0, SeekOrigin.Begin);
                    // Pinning keeps the garbage collector from moving the array while HPC reads
                    // from its raw address. The finally block frees the handle even if the header
                    // read throws.
                    GCHandle pJpgData = GCHandle.Alloc(ImageBuffer, GCHandleType.Pinned);
                    try
                    {
                        int Pixels = 0, JpegWidth = 0, JpegHeight = 0, SubsampleFormat = 0;
                        JCOLOR Colorspace = default(JCOLOR);
                        JSS SubSamp = JSS.JS_444;
                        HPC.JpegReadHeader(pJpgData.AddrOfPinnedObject(), ImageBuffer.Length, out JpegWidth, out JpegHeight, out Pixels,
                                                           out Colorspace, out SubSamp, out SubsampleFormat);
                        SubSamp = JSS.JS_444;
                        await TaskEx.Delay(1);
                        GC.Collect();
                    }
                    finally
                    {
                        pJpgData.Free();
                    }
                }
            }
        }
        #endregion

    }
}
