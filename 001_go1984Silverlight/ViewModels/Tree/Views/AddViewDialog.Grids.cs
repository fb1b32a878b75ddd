/*
 * Builds camera grid layouts for the add-view dialog and holds the dialog's layout and resolution
 * state. BuildGridRects picks four stored layouts by rectangle count through FindGridRowsFor. It
 * scales them to a shared width and height using products of the quadrant sizes reduced by Gcd,
 * then tiles them into four quadrants. The selected grid, the resolution table and the chosen
 * resolution live in the shared state object, which InitializeComponent also uses as a run-once
 * flag before loading markup and binding named controls. Three static helpers act only when a key
 * XOR salt check matches.
 */
namespace go1984Silverlight.ViewModels.Tree.Views
{
    using global::System.Threading.Tasks;
    using global::System.IO;
    using global::System.Security;
    using global::System;
    using global::System.Windows;
    using global::System.Windows.Controls;
    using global::System.Collections.Generic;
    using global::System.Linq;
    using global::System.Threading;
    using global::weldavia.SL.Controls;
    using global::go1984Silverlight.ViewModels.NodeBase;
    using global::go1984Silverlight.ViewModels.Tree.Servers;
    using global::go1984Silverlight.ViewModels.Tree.Servers.Server;
    using global::go1984Silverlight.ViewModels.Tree.Servers.Server.Cameras;
    using global::go1984Silverlight.ViewModels.Tree.Views.View.ViewControls;
    using GridLayoutState = global::go1984Silverlight.ViewModels.Tree.Servers.Server.Cameras.Camera.CameraNode.PtzCommandSentEventArgs.GridLayoutState;

    public sealed partial class AddViewDialog : FocusUserControl
    {
        /// <summary>
        /// Shared backing store for ViewGrid, Resolutions, SelectedResolution and the IsReady flag
        /// read by InitializeComponent.
        /// </summary>
        private GridLayoutState state;

        /// <summary>
        /// Returns the first stored layout with exactly count rectangles. First throws
        /// InvalidOperationException when no layout has that count.
        /// </summary>
        private List<GridRect> FindGridRowsFor(int count)
        {
            return GetGridRows().Where<List<GridRect>>(rows => rows.Count == count).First<List<GridRect>>();
        }

        /// <summary>
        /// Subtraction-based Euclid: Gcd(12, 8) goes to Gcd(4, 8), then Gcd(4, 4), and returns 4.
        /// Both arguments must be positive, because the recursion only stops when they become
        /// equal.
        /// </summary>
        private static int Gcd(int e, int h)
        {
            if (e == h)
            {
                return e;
            }
            if (e > h)
            {
                return AddViewDialog.Gcd(e - h, h);
            }
            else
            {
                return AddViewDialog.Gcd(e, h - e);
            }
        }

        /// <summary>
        /// Tiles four layouts into a 2x2 arrangement in integer grid units. The rectangles come
        /// back in order: top-left, top-right, bottom-left, bottom-right.
        /// </summary>
        private List<GridRect> BuildGridRects(int topLeftCount, int topRightCount, int bottomLeftCount, int bottomRightCount)
        {
            List<GridRect> topLeft = this.FindGridRowsFor(topLeftCount);
            List<GridRect> topRight = this.FindGridRowsFor(topRightCount);
            List<GridRect> bottomLeft = this.FindGridRowsFor(bottomLeftCount);
            List<GridRect> bottomRight = this.FindGridRowsFor(bottomRightCount);
            List<GridRect> result = new List<GridRect>();

            // A quadrant's width and height are the furthest right and bottom edges of its
            // rectangles. Max throws on an empty layout.
            int topLeftWidth = topLeft.Select<GridRect, int>(RightEdgeA).Max();
            int topLeftHeight = topLeft.Select<GridRect, int>(BottomEdgeA).Max();
            int topRightWidth = topRight.Select<GridRect, int>(RightEdgeB).Max();
            int topRightHeight = topRight.Select<GridRect, int>(BottomEdgeB).Max();
            int bottomLeftWidth = bottomLeft.Select<GridRect, int>(RightEdgeC).Max();
            int bottomLeftHeight = bottomLeft.Select<GridRect, int>(BottomEdgeC).Max();
            int bottomRightWidth = bottomRight.Select<GridRect, int>(RightEdgeD).Max();
            int bottomRightHeight = bottomRight.Select<GridRect, int>(BottomEdgeD).Max();

            // Each quadrant is scaled by the product of the other three widths, so every scaled
            // width equals the product of all four. With widths 2, 3, 1 and 1 the scales are 3, 2,
            // 6 and 6, so each quadrant becomes 6 units wide.
            int topLeftScaleX = topRightWidth * bottomLeftWidth * bottomRightWidth;
            int topRightScaleX = topLeftWidth * bottomLeftWidth * bottomRightWidth;
            int bottomLeftScaleX = topRightWidth * topLeftWidth * bottomRightWidth;
            int bottomRightScaleX = topRightWidth * bottomLeftWidth * topLeftWidth;
            // Dividing by the GCD of the four scales keeps the widths equal while making the
            // numbers smaller. A GCD of 1, as in the 2, 3, 1, 1 example, leaves them unchanged.
            int divisorX = AddViewDialog.Gcd(AddViewDialog.Gcd(topLeftScaleX, topRightScaleX), AddViewDialog.Gcd(bottomLeftScaleX, bottomRightScaleX));
            topLeftScaleX /= divisorX;
            topRightScaleX /= divisorX;
            bottomLeftScaleX /= divisorX;
            bottomRightScaleX /= divisorX;

            // Same equalisation for heights, so the top and bottom halves line up row-wise.
            int topLeftScaleY = topRightHeight * bottomLeftHeight * bottomRightHeight;
            int topRightScaleY = topLeftHeight * bottomLeftHeight * bottomRightHeight;
            int bottomLeftScaleY = topRightHeight * topLeftHeight * bottomRightHeight;
            int bottomRightScaleY = topRightHeight * bottomLeftHeight * topLeftHeight;
            int divisorY = AddViewDialog.Gcd(AddViewDialog.Gcd(topLeftScaleY, topRightScaleY), AddViewDialog.Gcd(bottomLeftScaleY, bottomRightScaleY));
            topLeftScaleY /= divisorY;
            topRightScaleY /= divisorY;
            bottomLeftScaleY /= divisorY;
            bottomRightScaleY /= divisorY;

            foreach (GridRect s in topLeft)
            {
                result.Add(new GridRect
                {
                    x = s.x * topLeftScaleX,
                    y = s.y * topLeftScaleY,
                    w = s.w * topLeftScaleX,
                    h = s.h * topLeftScaleY
                });
            }
            // Top-right cells shift right by the scaled top-left width, the common width.
            foreach (GridRect s in topRight)
            {
                result.Add(new GridRect
                {
                    x = s.x * topRightScaleX + topLeftWidth * topLeftScaleX,
                    y = s.y * topRightScaleY,
                    w = s.w * topRightScaleX,
                    h = s.h * topRightScaleY
                });
            }
            // Bottom-left cells shift down by the scaled top-left height.
            foreach (GridRect s in bottomLeft)
            {
                result.Add(new GridRect
                {
                    x = s.x * bottomLeftScaleX,
                    y = s.y * bottomLeftScaleY + topLeftHeight * topLeftScaleY,
                    w = s.w * bottomLeftScaleX,
                    h = s.h * bottomLeftScaleY
                });
            }
            // Bottom-right cells shift right by the scaled top-right width and down by the scaled
            // top-right height. Both equal the common values, so this quadrant lines up with the
            // others.
            foreach (GridRect s in bottomRight)
            {
                result.Add(new GridRect
                {
                    x = s.x * bottomRightScaleX + topRightWidth * topRightScaleX,
                    y = s.y * bottomRightScaleY + topRightHeight * topRightScaleY,
                    w = s.w * bottomRightScaleX,
                    h = s.h * bottomRightScaleY
                });
            }
            return result;
        }

        /// <summary>
        /// Maps each layout Grid to its rectangles and is backed by the rectsByGrid field. Only
        /// this class can replace the whole dictionary.
        /// </summary>
        public Dictionary<Grid, List<GridRect>> ViewGrids
        {
            get
            {
                return rectsByGrid;
            }
            private set
            {
                rectsByGrid = value;
            }
        }

        /// <summary>
        /// The selected grid with its rectangles, held in the shared state.
        /// </summary>
        public KeyValuePair<Grid, List<GridRect>> ViewGrid
        {
            get
            {
                return state.GridEntry;
            }
            set
            {
                state.GridEntry = value;
            }
        }

        /// <summary>
        /// Candidate layouts searched by FindGridRowsFor.
        /// </summary>
        private List<List<GridRect>> GetGridRows()
        {
            return gridRows;
        }

        private void SetGridRows(List<List<GridRect>> e)
        {
            gridRows = e;
        }

        /// <summary>
        /// Resolution sizes keyed by name, stored in the shared state.
        /// </summary>
        public Dictionary<string, Size> Resolutions
        {
            get
            {
                return state.SizeByName;
            }
            private set
            {
                state.SizeByName = value;
            }
        }

        /// <summary>
        /// Name of the chosen resolution, kept in state next to the Resolutions table.
        /// </summary>
        public string SelectedResolution
        {
            get
            {
                return state.SelectedResolution;
            }
            set
            {
                state.SelectedResolution = value;
            }
        }

        /// <summary>
        /// Runs only once per instance because IsReady is set before loading. The method loads the
        /// markup from a relative URI, then fetches each named element with FindName. A cast throws
        /// InvalidCastException if the element's type differs, and an element that is not found
        /// leaves the field null.
        /// </summary>
        public void InitializeComponent()
        {
            if (state.IsReady)
            {
                return;
            }
            this.state.IsReady = true;
            Application.LoadComponent(this, new Uri(ServerNode.DecodeString(4, 622503550, 3), UriKind.Relative));
            this.LayoutGrid = (Grid)this.FindName(ServersNode.DecodeString(2002153184, typeof(global::go1984Silverlight.ViewModels.Tree.Views.View.ViewNode.PointHolder), 2));
            this.PtzTextBox = (TextBox)this.FindName(ServersNode.DecodeString(2002153185, typeof(PtzViewControl), 7));
            this.CameraTextBox = (TextBox)this.FindName(CameraSelectorUserControl.DecodeString(3, 5L, 2147295919));
            this.ColumnCountTextBox = (TextBox)this.FindName(NodeDelegateCommand.DecodeString(4, null, null, 1542339983));
            this.DescriptionTextBox = (TextBox)this.FindName(ReplayManager.StartOrEndChangedEventArgs.DecodeString(null, 'Å', 1385595058, 6));
            this.ResolutionComboBox = (ComboBox)this.FindName(ReplayManager.StartOrEndChangedEventArgs.DecodeString(null, '\u000B', 1385595011, 3));
            this.CameraListBox = (ListBox)this.FindName(ServerNodeControl.DecodeString(0, 12, 6, 1706828823));
            this.RecordCheckBox = (CheckBox)this.FindName(global::Pairs.LocalizedStrings.ResolveString(0, 1437369992, null));
            this.AllCheckBox = (CheckBox)this.FindName(CamerasNodeControl.DecryptString(3709071, null, 7));
            this.AllowOverlapCheckBox = (CheckBox)this.FindName(NotOOBPage.DecodeString(1578375129, 8L, 0));
            this.SecondCheckBox = (CheckBox)this.FindName(CameraSelectorUserControl.DecodeString(2, 5L, 2147295248));
            this.LockAspectCheckBox = (CheckBox)this.FindName(PlayManager.DecodeString(6, 464567379, 6L));
        }

        /// <summary>
        /// Count selectors, likely used as LINQ projections over layouts.
        /// </summary>
        private static int CountRows(List<GridRect> e)
        {
            return e.Count;
        }

        private static int CountItems(List<GridRect> e)
        {
            return e.Count;
        }

        /// <summary>
        /// Far edges of a rectangle in grid units: the right edge is x plus w, the bottom edge is y
        /// plus h.
        /// </summary>
        private static int RightEdge(GridRect e)
        {
            return e.x + e.w;
        }

        private static int BottomEdge(GridRect e)
        {
            return e.y + e.h;
        }

        /// <summary>
        /// True when the layout has as many rectangles as ViewsDetail.GetMinimum returns for the
        /// root camera count and its fixed arguments.
        /// </summary>
        private static bool HasAllCameras(KeyValuePair<Grid, List<GridRect>> e)
        {
            return e.Value.Count == ViewsDetail.GetMinimum(App.Model.Root.Cameras.Count, 16, 679, 'ʋ');
        }

        /// <summary>
        /// The lettered edge selectors repeat RightEdge and BottomEdge. BuildGridRects uses one
        /// pair per quadrant.
        /// </summary>
        private static int RightEdgeA(GridRect e)
        {
            return e.x + e.w;
        }

        private static int BottomEdgeA(GridRect e)
        {
            return e.y + e.h;
        }

        private static int RightEdgeB(GridRect e)
        {
            return e.x + e.w;
        }

        private static int BottomEdgeB(GridRect e)
        {
            return e.y + e.h;
        }

        private static int RightEdgeC(GridRect e)
        {
            return e.x + e.w;
        }

        private static int BottomEdgeC(GridRect e)
        {
            return e.y + e.h;
        }

        private static int RightEdgeD(GridRect e)
        {
            return e.x + e.w;
        }

        private static int BottomEdgeD(GridRect e)
        {
            return e.y + e.h;
        }

        /// <summary>
        /// Calls Start on the logo only when key XOR salt equals 70; otherwise it does nothing.
        /// </summary>
        [SecuritySafeCritical]
        internal static void StartLogo<T0>(T0 logo, char key, int salt) where T0 : LogoControl
        {
            if (((key ^ salt) - 70) == 0)
            {
                logo.Start();
            }
        }

        /// <summary>
        /// Returns the square root only when key XOR salt equals 29; otherwise it returns the input
        /// unchanged.
        /// </summary>
        [SecuritySafeCritical]
        internal static double ComputeRoot(double value, char key, int salt)
        {
            if (((key ^ salt) - 29) == 0)
            {
                return Math.Sqrt(value);
            }
            return value;
        }

        /// <summary>
        /// Starts an async copy from source to destination only when key XOR salt equals 80.
        /// Otherwise it returns null rather than a Task, so callers must check for null before
        /// awaiting.
        /// </summary>
        [SecuritySafeCritical]
        internal static Task CopyStreamAsync<T0, T1>(T1 source, T0 destination, char key, char salt) where T0 : Stream where T1 : Stream
        {
            if (((key ^ salt) - 80) == 0)
            {
                return AsyncCompatLibExtensions.CopyToAsync(source, destination);
            }
            return null;
        }
    }
}
