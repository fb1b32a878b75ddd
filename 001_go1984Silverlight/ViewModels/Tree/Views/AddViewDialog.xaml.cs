/*
 * Builds the starting state of a dialog for adding a view: a table of named output resolutions
 * with a default choice, and a set of tile layouts, each turned into a small preview Grid. A
 * layout is a list of GridRect values in grid units. The hand-written layouts are sorted by
 * CountRows, extended with BuildGridRects results, and sorted again by CountItems. Each layout is
 * then drawn as an 80x60 preview, and ViewGrids pairs every preview with the layout it draws.
 * ViewGrid takes the first pair HasAllCameras accepts, and the named input controls are queued in
 * FocusElements.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Shapes;
using go1984Silverlight.Dialogs;
using weldavia.SL.Controls;
using go1984Silverlight.ViewModels.Tree.Servers.Server;
using go1984Silverlight.ViewModels.Tree.Servers.Server.Cameras.Camera;
using go1984Silverlight.ViewModels.Tree.Servers.Server.Cameras.Camera.Month;
using System.Windows;
using go1984Silverlight.ViewModels.Tree.Views.View.ViewControls;

namespace go1984Silverlight.ViewModels.Tree.Views
{
	public sealed partial class AddViewDialog : FocusUserControl
	{
		#region Constructors (1)

		/// <summary>
		/// Initializes a new instance of the AddViewDialog class.
		/// </summary>
		public AddViewDialog()
		{
			// The state object is assigned before InitializeComponent, so it is non-null for the
			// rest of the constructor, including while the XAML is loaded.
			state = new CameraNode.PtzCommandSentEventArgs.GridLayoutState();

			// Creates the named XAML elements such as PtzTextBox and CameraListBox. It must run
			// before the FocusElements calls at the end, which would otherwise add null
			// references.
			InitializeComponent();

			// Each key is display text and each value is the width and height in pixels. The
			// collection initializer calls Add for every entry, so two equal keys would throw
			// ArgumentException while the dialog is being constructed.
			this.Resolutions = new Dictionary<string, Size>
			{
				{ "16:9 320x180", new Size(320, 180) }, 
				{ "4:3 320x240", new Size(320, 240) }, 
				{ "4:3 640x480", new Size(640, 480) },
				{ "3:2 720x480", new Size(720, 480) },  
				{ "16:9 854x480", new Size(854, 480) }, 
				{ "16:9 800x480", new Size(800, 480) }, 
				{ "4:3 768x576", new Size(768, 576) }, 
				{ "4:3 800x600", new Size(800, 600) }, 
				{ "4:3 1024x768", new Size(1024, 768) }, 
				{ "16:10 1152x768", new Size(1152, 768) }, 

				{ "16:9 1280x720", new Size(1280, 720) }, 
				{ "16:10 1280x800", new Size(1280, 800) }, 
				{ "5:3 1280x768", new Size(1280, 768) }, 
				{ "16:9 1366x768", new Size(1366, 768) }, 
				{ "5:4 1280x1024", new Size(1280, 1024) }, 
				{ "4:3 1440x960", new Size(1440, 960) }, 
				{ "16:10 1400x1050", new Size(1400, 1050) }, 
				{ "16:10 1680x1050", new Size(1680, 1050) }, 
				{ "4:3 1600x1200", new Size(1600, 1200) }, 
				{ "16:9 1920x1080", new Size(1920, 1080) }, 
				{ "16:10 1920x1200", new Size(1920, 1200) }, 

				{ "4:3 2048x1536", new Size(2048, 1536) }, 
				{ "16:10 2560x1600", new Size(2560, 1600) }, 
				{ "5:4 2560x2048", new Size(2560, 2048) }, 
				{ "5:4 2048x1152", new Size(2048, 1152) }, 
				{ "4:3 3200x2400", new Size(3200, 2400) }, 
				{ "16:10 3840x2400", new Size(3840, 2400) }, 
				{ "4:3 4096x3072", new Size(4096, 3072) }, 
				{ "16:10 5120x3200", new Size(5120, 3200) }, 
				{ "5:4 5120x4096", new Size(5120, 4096) }, 

				{ "4:3 6400x4096", new Size(6400, 4096) }, 
				{ "3:2 6400x4800", new Size(6400, 4800) }, 
				{ "4:3 7680x4800", new Size(7680, 4800) }
			};

			// This string must match one of the keys above character for character, or any lookup
			// of Resolutions by SelectedResolution will fail.
			this.SelectedResolution = "4:3 768x576";

			// Each inner list is one layout. As the cell setup further down shows, x and y are the
			// starting column and row, and w and h are the column and row spans.
			var grids = new List<List<GridRect>>();
			// One rectangle covering the whole preview, a single tile.
			grids.Add(new List<GridRect>
			{
				new GridRect{x = 0, y=  0, w= 1, h= 1 }
			});
			// Two equal tiles side by side in one row.
			grids.Add(new List<GridRect>
			{
				new GridRect{x = 0, y=  0, w= 1, h= 1 },
				new GridRect{x = 1, y=  0, w= 1, h= 1 },
			});
			// Three 6x6 tiles. The third starts at x = 3, half its width, so it covers columns 3
			// to 8 and sits centred under the seam at column 6. This leaves 3-unit gaps to its
			// left and right in the lower half.
			grids.Add(new List<GridRect>
			{
				new GridRect{x = 0, y=  0, w= 6, h= 6 },
				new GridRect{x = 6, y=  0, w= 6, h= 6 },
				new GridRect{x = 3, y=  6, w= 6, h= 6 }
			});
			// Four equal tiles in a 2x2 arrangement.
			grids.Add(new List<GridRect>
			{
				new GridRect{x = 0, y=  0, w= 1, h= 1 },
				new GridRect{x = 1, y=  0, w= 1, h= 1 },
				new GridRect{x = 0, y=  1, w= 1, h= 1 },
				new GridRect{x = 1, y=  1, w= 1, h= 1 },
			});
			// Two 3x3 tiles are stacked on the left. Three 3x2 tiles fill the right, so the 6-unit
			// height divides into both 2x3 and 3x2, giving five tiles.
			grids.Add(new List<GridRect>
			{
				new GridRect{x = 0, y=  0, w= 3, h= 3 },
				new GridRect{x = 3, y=  0, w= 3, h= 2 },
				new GridRect{x = 3, y=  2, w= 3, h= 2 },
				new GridRect{x = 0, y=  3, w= 3, h= 3 },
				new GridRect{x = 3, y=  4, w= 3, h= 2 },
			});
			// One 2x2 tile in the top-left corner, with five single tiles along the right column
			// and the bottom row.
			grids.Add(new List<GridRect>
			{
				new GridRect{x = 0, y=  0, w= 2, h= 2 },
				new GridRect{x = 2, y=  0, w= 1, h= 1 },
				new GridRect{x = 2, y=  1, w= 1, h= 1 },
				new GridRect{x = 0, y=  2, w= 1, h= 1 },
				new GridRect{x = 1, y=  2, w= 1, h= 1 },
				new GridRect{x = 2, y=  2, w= 1, h= 1 },
			});
			// Nine equal tiles, three by three.
			grids.Add(new List<GridRect>
			{
				new GridRect{x = 0, y=  0, w= 1, h= 1 },
				new GridRect{x = 1, y=  0, w= 1, h= 1 },
				new GridRect{x = 2, y=  0, w= 1, h= 1 },
				new GridRect{x = 0, y=  1, w= 1, h= 1 },
				new GridRect{x = 1, y=  1, w= 1, h= 1 },
				new GridRect{x = 2, y=  1, w= 1, h= 1 },
				new GridRect{x = 0, y=  2, w= 1, h= 1 },
				new GridRect{x = 1, y=  2, w= 1, h= 1 },
				new GridRect{x = 2, y=  2, w= 1, h= 1 },
			});
			// One 3x3 tile, with seven singles wrapping its right side and bottom edge, for eight
			// tiles in total.
			grids.Add(new List<GridRect>
			{
				new GridRect{x = 0, y=  0, w= 3, h= 3 },
				new GridRect{x = 3, y=  0, w= 1, h= 1 },
				new GridRect{x = 3, y=  1, w= 1, h= 1 },
				new GridRect{x = 3, y=  2, w= 1, h= 1 },
				new GridRect{x = 0, y=  3, w= 1, h= 1 },
				new GridRect{x = 1, y=  3, w= 1, h= 1 },
				new GridRect{x = 2, y=  3, w= 1, h= 1 },
				new GridRect{x = 3, y=  3, w= 1, h= 1 },
			});
			// Sixteen equal tiles, four by four.
			grids.Add(new List<GridRect>
			{
				new GridRect{x = 0, y=  0, w= 1, h= 1 },
				new GridRect{x = 1, y=  0, w= 1, h= 1 },
				new GridRect{x = 2, y=  0, w= 1, h= 1 },
				new GridRect{x = 3, y=  0, w= 1, h= 1 },
				new GridRect{x = 0, y=  1, w= 1, h= 1 },
				new GridRect{x = 1, y=  1, w= 1, h= 1 },
				new GridRect{x = 2, y=  1, w= 1, h= 1 },
				new GridRect{x = 3, y=  1, w= 1, h= 1 },
				new GridRect{x = 0, y=  2, w= 1, h= 1 },
				new GridRect{x = 1, y=  2, w= 1, h= 1 },
				new GridRect{x = 2, y=  2, w= 1, h= 1 },
				new GridRect{x = 3, y=  2, w= 1, h= 1 },
				new GridRect{x = 0, y=  3, w= 1, h= 1 },
				new GridRect{x = 1, y=  3, w= 1, h= 1 },
				new GridRect{x = 2, y=  3, w= 1, h= 1 },
				new GridRect{x = 3, y=  3, w= 1, h= 1 },
			});
			// Twelve equal tiles in four columns and three rows.
			grids.Add(new List<GridRect>
			{
				new GridRect{x = 0, y=  0, w= 1, h= 1 },
				new GridRect{x = 1, y=  0, w= 1, h= 1 },
				new GridRect{x = 2, y=  0, w= 1, h= 1 },
				new GridRect{x = 3, y=  0, w= 1, h= 1 },
				new GridRect{x = 0, y=  1, w= 1, h= 1 },
				new GridRect{x = 1, y=  1, w= 1, h= 1 },
				new GridRect{x = 2, y=  1, w= 1, h= 1 },
				new GridRect{x = 3, y=  1, w= 1, h= 1 },
				new GridRect{x = 0, y=  2, w= 1, h= 1 },
				new GridRect{x = 1, y=  2, w= 1, h= 1 },
				new GridRect{x = 2, y=  2, w= 1, h= 1 },
				new GridRect{x = 3, y=  2, w= 1, h= 1 },
			});
			// Two 2x2 tiles on top, with eight singles in two rows of four below them.
			grids.Add(new List<GridRect>
			{
				new GridRect{x = 0, y=  0, w= 2, h= 2 },
				new GridRect{x = 2, y=  0, w= 2, h= 2 },
				new GridRect{x = 0, y=  2, w= 1, h= 1 },
				new GridRect{x = 1, y=  2, w= 1, h= 1 },
				new GridRect{x = 2, y=  2, w= 1, h= 1 },
				new GridRect{x = 3, y=  2, w= 1, h= 1 },
				new GridRect{x = 0, y=  3, w= 1, h= 1 },
				new GridRect{x = 1, y=  3, w= 1, h= 1 },
				new GridRect{x = 2, y=  3, w= 1, h= 1 },
				new GridRect{x = 3, y=  3, w= 1, h= 1 },
			});
			// Three 2x2 tiles fill three quadrants, and four singles fill the bottom-right
			// quadrant, for seven tiles.
			grids.Add(new List<GridRect>
			{
				new GridRect{x = 0, y=  0, w= 2, h= 2 },
				new GridRect{x = 2, y=  0, w= 2, h= 2 },
				new GridRect{x = 0, y=  2, w= 2, h= 2 },
				new GridRect{x = 2, y=  2, w= 1, h= 1 },
				new GridRect{x = 3, y=  2, w= 1, h= 1 },
				new GridRect{x = 2, y=  3, w= 1, h= 1 },
				new GridRect{x = 3, y=  3, w= 1, h= 1 },
			});
			// One 2x2 tile at (1,1) is ringed by twelve singles, for thirteen tiles.
			grids.Add(new List<GridRect>
			{
				new GridRect{x = 0, y=  0, w= 1, h= 1 },
				new GridRect{x = 1, y=  0, w= 1, h= 1 },
				new GridRect{x = 2, y=  0, w= 1, h= 1 },
				new GridRect{x = 3, y=  0, w= 1, h= 1 },
				new GridRect{x = 0, y=  1, w= 1, h= 1 },
				new GridRect{x = 1, y=  1, w= 2, h= 2 },
				new GridRect{x = 3, y=  1, w= 1, h= 1 },
				new GridRect{x = 0, y=  2, w= 1, h= 1 },
				new GridRect{x = 3, y=  2, w= 1, h= 1 },
				new GridRect{x = 0, y=  3, w= 1, h= 1 },
				new GridRect{x = 1, y=  3, w= 1, h= 1 },
				new GridRect{x = 2, y=  3, w= 1, h= 1 },
				new GridRect{x = 3, y=  3, w= 1, h= 1 },
			});
			// Twenty-five equal tiles, five by five.
			grids.Add(new List<GridRect>
			{
				new GridRect{x = 0, y=  0, w= 1, h= 1 },
				new GridRect{x = 1, y=  0, w= 1, h= 1 },
				new GridRect{x = 2, y=  0, w= 1, h= 1 },
				new GridRect{x = 3, y=  0, w= 1, h= 1 },
				new GridRect{x = 4, y=  0, w= 1, h= 1 },
				new GridRect{x = 0, y=  1, w= 1, h= 1 },
				new GridRect{x = 1, y=  1, w= 1, h= 1 },
				new GridRect{x = 2, y=  1, w= 1, h= 1 },
				new GridRect{x = 3, y=  1, w= 1, h= 1 },
				new GridRect{x = 4, y=  1, w= 1, h= 1 },
				new GridRect{x = 0, y=  2, w= 1, h= 1 },
				new GridRect{x = 1, y=  2, w= 1, h= 1 },
				new GridRect{x = 2, y=  2, w= 1, h= 1 },
				new GridRect{x = 3, y=  2, w= 1, h= 1 },
				new GridRect{x = 4, y=  2, w= 1, h= 1 },
				new GridRect{x = 0, y=  3, w= 1, h= 1 },
				new GridRect{x = 1, y=  3, w= 1, h= 1 },
				new GridRect{x = 2, y=  3, w= 1, h= 1 },
				new GridRect{x = 3, y=  3, w= 1, h= 1 },
				new GridRect{x = 4, y=  3, w= 1, h= 1 },
				new GridRect{x = 0, y=  4, w= 1, h= 1 },
				new GridRect{x = 1, y=  4, w= 1, h= 1 },
				new GridRect{x = 2, y=  4, w= 1, h= 1 },
				new GridRect{x = 3, y=  4, w= 1, h= 1 },
				new GridRect{x = 4, y=  4, w= 1, h= 1 },
			});
			// One 2x2 tile in the top-left, with twenty-one singles filling the rest of a
			// five-by-five area.
			grids.Add(new List<GridRect>
			{
				new GridRect{x = 0, y=  0, w= 2, h= 2 },
				new GridRect{x = 2, y=  0, w= 1, h= 1 },
				new GridRect{x = 3, y=  0, w= 1, h= 1 },
				new GridRect{x = 4, y=  0, w= 1, h= 1 },
				new GridRect{x = 2, y=  1, w= 1, h= 1 },
				new GridRect{x = 3, y=  1, w= 1, h= 1 },
				new GridRect{x = 4, y=  1, w= 1, h= 1 },
				new GridRect{x = 0, y=  2, w= 1, h= 1 },
				new GridRect{x = 1, y=  2, w= 1, h= 1 },
				new GridRect{x = 2, y=  2, w= 1, h= 1 },
				new GridRect{x = 3, y=  2, w= 1, h= 1 },
				new GridRect{x = 4, y=  2, w= 1, h= 1 },
				new GridRect{x = 0, y=  3, w= 1, h= 1 },
				new GridRect{x = 1, y=  3, w= 1, h= 1 },
				new GridRect{x = 2, y=  3, w= 1, h= 1 },
				new GridRect{x = 3, y=  3, w= 1, h= 1 },
				new GridRect{x = 4, y=  3, w= 1, h= 1 },
				new GridRect{x = 0, y=  4, w= 1, h= 1 },
				new GridRect{x = 1, y=  4, w= 1, h= 1 },
				new GridRect{x = 2, y=  4, w= 1, h= 1 },
				new GridRect{x = 3, y=  4, w= 1, h= 1 },
				new GridRect{x = 4, y=  4, w= 1, h= 1 },
			});
			// Two 2x2 tiles at columns 0 and 3 with two singles stacked in column 2 between them.
			// Three rows of five singles follow, for nineteen tiles.
			grids.Add(new List<GridRect>
			{
				new GridRect{x = 0, y=  0, w= 2, h= 2 },
				new GridRect{x = 2, y=  0, w= 1, h= 1 },
				new GridRect{x = 3, y=  0, w= 2, h= 2 },
				new GridRect{x = 2, y=  1, w= 1, h= 1 },
				new GridRect{x = 0, y=  2, w= 1, h= 1 },
				new GridRect{x = 1, y=  2, w= 1, h= 1 },
				new GridRect{x = 2, y=  2, w= 1, h= 1 },
				new GridRect{x = 3, y=  2, w= 1, h= 1 },
				new GridRect{x = 4, y=  2, w= 1, h= 1 },
				new GridRect{x = 0, y=  3, w= 1, h= 1 },
				new GridRect{x = 1, y=  3, w= 1, h= 1 },
				new GridRect{x = 2, y=  3, w= 1, h= 1 },
				new GridRect{x = 3, y=  3, w= 1, h= 1 },
				new GridRect{x = 4, y=  3, w= 1, h= 1 },
				new GridRect{x = 0, y=  4, w= 1, h= 1 },
				new GridRect{x = 1, y=  4, w= 1, h= 1 },
				new GridRect{x = 2, y=  4, w= 1, h= 1 },
				new GridRect{x = 3, y=  4, w= 1, h= 1 },
				new GridRect{x = 4, y=  4, w= 1, h= 1 },
			});
			// Like the layout above, but a 2x2 tile at (0,3) replaces four singles in the
			// lower-left, leaving sixteen tiles.
			grids.Add(new List<GridRect>
			{
				new GridRect{x = 0, y=  0, w= 2, h= 2 },
				new GridRect{x = 2, y=  0, w= 1, h= 1 },
				new GridRect{x = 3, y=  0, w= 2, h= 2 },
				new GridRect{x = 2, y=  1, w= 1, h= 1 },
				new GridRect{x = 0, y=  2, w= 1, h= 1 },
				new GridRect{x = 1, y=  2, w= 1, h= 1 },
				new GridRect{x = 2, y=  2, w= 1, h= 1 },
				new GridRect{x = 3, y=  2, w= 1, h= 1 },
				new GridRect{x = 4, y=  2, w= 1, h= 1 },
				new GridRect{x = 0, y=  3, w= 2, h= 2 },
				new GridRect{x = 2, y=  3, w= 1, h= 1 },
				new GridRect{x = 3, y=  3, w= 1, h= 1 },
				new GridRect{x = 4, y=  3, w= 1, h= 1 },
				new GridRect{x = 2, y=  4, w= 1, h= 1 },
				new GridRect{x = 3, y=  4, w= 1, h= 1 },
				new GridRect{x = 4, y=  4, w= 1, h= 1 },
			});
			// A 2x2 tile sits in each corner of a five-by-five area, with singles along the middle
			// row and column, for thirteen tiles.
			grids.Add(new List<GridRect>
			{
				new GridRect{x = 0, y=  0, w= 2, h= 2 },
				new GridRect{x = 2, y=  0, w= 1, h= 1 },
				new GridRect{x = 3, y=  0, w= 2, h= 2 },
				new GridRect{x = 2, y=  1, w= 1, h= 1 },
				new GridRect{x = 0, y=  2, w= 1, h= 1 },
				new GridRect{x = 1, y=  2, w= 1, h= 1 },
				new GridRect{x = 2, y=  2, w= 1, h= 1 },
				new GridRect{x = 3, y=  2, w= 1, h= 1 },
				new GridRect{x = 4, y=  2, w= 1, h= 1 },
				new GridRect{x = 0, y=  3, w= 2, h= 2 },
				new GridRect{x = 2, y=  3, w= 1, h= 1 },
				new GridRect{x = 3, y=  3, w= 2, h= 2 },
				new GridRect{x = 2, y=  4, w= 1, h= 1 },
			});
			// Fifteen equal tiles in five columns and three rows.
			grids.Add(new List<GridRect>
			{
				new GridRect{x = 0, y=  0, w= 1, h= 1 },
				new GridRect{x = 1, y=  0, w= 1, h= 1 },
				new GridRect{x = 2, y=  0, w= 1, h= 1 },
				new GridRect{x = 3, y=  0, w= 1, h= 1 },
				new GridRect{x = 4, y=  0, w= 1, h= 1 },
				new GridRect{x = 0, y=  1, w= 1, h= 1 },
				new GridRect{x = 1, y=  1, w= 1, h= 1 },
				new GridRect{x = 2, y=  1, w= 1, h= 1 },
				new GridRect{x = 3, y=  1, w= 1, h= 1 },
				new GridRect{x = 4, y=  1, w= 1, h= 1 },
				new GridRect{x = 0, y=  2, w= 1, h= 1 },
				new GridRect{x = 1, y=  2, w= 1, h= 1 },
				new GridRect{x = 2, y=  2, w= 1, h= 1 },
				new GridRect{x = 3, y=  2, w= 1, h= 1 },
				new GridRect{x = 4, y=  2, w= 1, h= 1 },
			});
			// Four 2x2 tiles fill the top-left 4x4, with singles down the right column and along
			// the bottom row, for thirteen tiles.
			grids.Add(new List<GridRect>
			{
				new GridRect{x = 0, y=  0, w= 2, h= 2 },
				new GridRect{x = 2, y=  0, w= 2, h= 2 },
				new GridRect{x = 4, y=  0, w= 1, h= 1 },
				new GridRect{x = 4, y=  1, w= 1, h= 1 },
				new GridRect{x = 0, y=  2, w= 2, h= 2 },
				new GridRect{x = 2, y=  2, w= 2, h= 2 },
				new GridRect{x = 4, y=  2, w= 1, h= 1 },
				new GridRect{x = 4, y=  3, w= 1, h= 1 },
				new GridRect{x = 0, y=  4, w= 1, h= 1 },
				new GridRect{x = 1, y=  4, w= 1, h= 1 },
				new GridRect{x = 2, y=  4, w= 1, h= 1 },
				new GridRect{x = 3, y=  4, w= 1, h= 1 },
				new GridRect{x = 4, y=  4, w= 1, h= 1 },
			});
			// One 3x3 tile, with sixteen singles filling the rest of a five-by-five area.
			grids.Add(new List<GridRect>
			{
				new GridRect{x = 0, y=  0, w= 3, h= 3 },
				new GridRect{x = 3, y=  0, w= 1, h= 1 },
				new GridRect{x = 4, y=  0, w= 1, h= 1 },
				new GridRect{x = 3, y=  1, w= 1, h= 1 },
				new GridRect{x = 4, y=  1, w= 1, h= 1 },
				new GridRect{x = 3, y=  2, w= 1, h= 1 },
				new GridRect{x = 4, y=  2, w= 1, h= 1 },
				new GridRect{x = 0, y=  3, w= 1, h= 1 },
				new GridRect{x = 1, y=  3, w= 1, h= 1 },
				new GridRect{x = 2, y=  3, w= 1, h= 1 },
				new GridRect{x = 3, y=  3, w= 1, h= 1 },
				new GridRect{x = 4, y=  3, w= 1, h= 1 },
				new GridRect{x = 0, y=  4, w= 1, h= 1 },
				new GridRect{x = 1, y=  4, w= 1, h= 1 },
				new GridRect{x = 2, y=  4, w= 1, h= 1 },
				new GridRect{x = 3, y=  4, w= 1, h= 1 },
				new GridRect{x = 4, y=  4, w= 1, h= 1 },
			});
			// One 3x3 tile and one 2x2 tile at (0,3), with twelve singles around them.
			grids.Add(new List<GridRect>
			{
				new GridRect{x = 0, y=  0, w= 3, h= 3 },
				new GridRect{x = 3, y=  0, w= 1, h= 1 },
				new GridRect{x = 4, y=  0, w= 1, h= 1 },
				new GridRect{x = 3, y=  1, w= 1, h= 1 },
				new GridRect{x = 4, y=  1, w= 1, h= 1 },
				new GridRect{x = 3, y=  2, w= 1, h= 1 },
				new GridRect{x = 4, y=  2, w= 1, h= 1 },
				new GridRect{x = 0, y=  3, w= 2, h= 2 },
				new GridRect{x = 2, y=  3, w= 1, h= 1 },
				new GridRect{x = 3, y=  3, w= 1, h= 1 },
				new GridRect{x = 4, y=  3, w= 1, h= 1 },
				new GridRect{x = 2, y=  4, w= 1, h= 1 },
				new GridRect{x = 3, y=  4, w= 1, h= 1 },
				new GridRect{x = 4, y=  4, w= 1, h= 1 },
			});
			// One 3x3 tile plus 2x2 tiles to its right and below it, and six singles in the
			// remaining space, for eleven tiles.
			grids.Add(new List<GridRect>
			{
				new GridRect{x = 0, y=  0, w= 3, h= 3 },
				new GridRect{x = 3, y=  0, w= 2, h= 2 },
				new GridRect{x = 3, y=  2, w= 1, h= 1 },
				new GridRect{x = 4, y=  2, w= 1, h= 1 },
				new GridRect{x = 0, y=  3, w= 2, h= 2 },
				new GridRect{x = 2, y=  3, w= 1, h= 1 },
				new GridRect{x = 3, y=  3, w= 1, h= 1 },
				new GridRect{x = 4, y=  3, w= 1, h= 1 },
				new GridRect{x = 2, y=  4, w= 1, h= 1 },
				new GridRect{x = 3, y=  4, w= 1, h= 1 },
				new GridRect{x = 4, y=  4, w= 1, h= 1 },
			});
			// One 4x4 tile, with nine singles along the right column and the bottom row.
			grids.Add(new List<GridRect>
			{
				new GridRect{x = 0, y=  0, w= 4, h= 4 },
				new GridRect{x = 4, y=  0, w= 1, h= 1 },
				new GridRect{x = 4, y=  1, w= 1, h= 1 },
				new GridRect{x = 4, y=  2, w= 1, h= 1 },
				new GridRect{x = 4, y=  3, w= 1, h= 1 },
				new GridRect{x = 0, y=  4, w= 1, h= 1 },
				new GridRect{x = 1, y=  4, w= 1, h= 1 },
				new GridRect{x = 2, y=  4, w= 1, h= 1 },
				new GridRect{x = 3, y=  4, w= 1, h= 1 },
				new GridRect{x = 4, y=  4, w= 1, h= 1 },
			});
			// Thirty-six equal tiles, six by six.
			grids.Add(new List<GridRect>
			{
				new GridRect{x = 0, y=  0, w= 1, h= 1 },
				new GridRect{x = 1, y=  0, w= 1, h= 1 },
				new GridRect{x = 2, y=  0, w= 1, h= 1 },
				new GridRect{x = 3, y=  0, w= 1, h= 1 },
				new GridRect{x = 4, y=  0, w= 1, h= 1 },
				new GridRect{x = 5, y=  0, w= 1, h= 1 },
				new GridRect{x = 0, y=  1, w= 1, h= 1 },
				new GridRect{x = 1, y=  1, w= 1, h= 1 },
				new GridRect{x = 2, y=  1, w= 1, h= 1 },
				new GridRect{x = 3, y=  1, w= 1, h= 1 },
				new GridRect{x = 4, y=  1, w= 1, h= 1 },
				new GridRect{x = 5, y=  1, w= 1, h= 1 },
				new GridRect{x = 0, y=  2, w= 1, h= 1 },
				new GridRect{x = 1, y=  2, w= 1, h= 1 },
				new GridRect{x = 2, y=  2, w= 1, h= 1 },
				new GridRect{x = 3, y=  2, w= 1, h= 1 },
				new GridRect{x = 4, y=  2, w= 1, h= 1 },
				new GridRect{x = 5, y=  2, w= 1, h= 1 },
				new GridRect{x = 0, y=  3, w= 1, h= 1 },
				new GridRect{x = 1, y=  3, w= 1, h= 1 },
				new GridRect{x = 2, y=  3, w= 1, h= 1 },
				new GridRect{x = 3, y=  3, w= 1, h= 1 },
				new GridRect{x = 4, y=  3, w= 1, h= 1 },
				new GridRect{x = 5, y=  3, w= 1, h= 1 },
				new GridRect{x = 0, y=  4, w= 1, h= 1 },
				new GridRect{x = 1, y=  4, w= 1, h= 1 },
				new GridRect{x = 2, y=  4, w= 1, h= 1 },
				new GridRect{x = 3, y=  4, w= 1, h= 1 },
				new GridRect{x = 4, y=  4, w= 1, h= 1 },
				new GridRect{x = 5, y=  4, w= 1, h= 1 },
				new GridRect{x = 0, y=  5, w= 1, h= 1 },
				new GridRect{x = 1, y=  5, w= 1, h= 1 },
				new GridRect{x = 2, y=  5, w= 1, h= 1 },
				new GridRect{x = 3, y=  5, w= 1, h= 1 },
				new GridRect{x = 4, y=  5, w= 1, h= 1 },
				new GridRect{x = 5, y=  5, w= 1, h= 1 },
			});
			// Four 2x2 tiles form a central square, ringed by twenty singles around the edge.
			grids.Add(new List<GridRect>
			{
				new GridRect{x = 0, y=  0, w= 1, h= 1 },
				new GridRect{x = 1, y=  0, w= 1, h= 1 },
				new GridRect{x = 2, y=  0, w= 1, h= 1 },
				new GridRect{x = 3, y=  0, w= 1, h= 1 },
				new GridRect{x = 4, y=  0, w= 1, h= 1 },
				new GridRect{x = 5, y=  0, w= 1, h= 1 },
				new GridRect{x = 0, y=  1, w= 1, h= 1 },
				new GridRect{x = 1, y=  1, w= 2, h= 2 },
				new GridRect{x = 3, y=  1, w= 2, h= 2 },
				new GridRect{x = 5, y=  1, w= 1, h= 1 },
				new GridRect{x = 0, y=  2, w= 1, h= 1 },
				new GridRect{x = 5, y=  2, w= 1, h= 1 },
				new GridRect{x = 0, y=  3, w= 1, h= 1 },
				new GridRect{x = 1, y=  3, w= 2, h= 2 },
				new GridRect{x = 3, y=  3, w= 2, h= 2 },
				new GridRect{x = 5, y=  3, w= 1, h= 1 },
				new GridRect{x = 0, y=  4, w= 1, h= 1 },
				new GridRect{x = 5, y=  4, w= 1, h= 1 },
				new GridRect{x = 0, y=  5, w= 1, h= 1 },
				new GridRect{x = 1, y=  5, w= 1, h= 1 },
				new GridRect{x = 2, y=  5, w= 1, h= 1 },
				new GridRect{x = 3, y=  5, w= 1, h= 1 },
				new GridRect{x = 4, y=  5, w= 1, h= 1 },
				new GridRect{x = 5, y=  5, w= 1, h= 1 },
			});
			// Two 3x3 tiles on the diagonal, with nine singles in each of the other two quadrants.
			grids.Add(new List<GridRect>
			{
				new GridRect{x = 0, y=  0, w= 3, h= 3 },
				new GridRect{x = 3, y=  0, w= 1, h= 1 },
				new GridRect{x = 4, y=  0, w= 1, h= 1 },
				new GridRect{x = 5, y=  0, w= 1, h= 1 },
				new GridRect{x = 3, y=  1, w= 1, h= 1 },
				new GridRect{x = 4, y=  1, w= 1, h= 1 },
				new GridRect{x = 5, y=  1, w= 1, h= 1 },
				new GridRect{x = 3, y=  2, w= 1, h= 1 },
				new GridRect{x = 4, y=  2, w= 1, h= 1 },
				new GridRect{x = 5, y=  2, w= 1, h= 1 },
				new GridRect{x = 0, y=  3, w= 1, h= 1 },
				new GridRect{x = 1, y=  3, w= 1, h= 1 },
				new GridRect{x = 2, y=  3, w= 1, h= 1 },
				new GridRect{x = 3, y=  3, w= 3, h= 3 },
				new GridRect{x = 0, y=  4, w= 1, h= 1 },
				new GridRect{x = 1, y=  4, w= 1, h= 1 },
				new GridRect{x = 2, y=  4, w= 1, h= 1 },
				new GridRect{x = 0, y=  5, w= 1, h= 1 },
				new GridRect{x = 1, y=  5, w= 1, h= 1 },
				new GridRect{x = 2, y=  5, w= 1, h= 1 },
			});
			// Three 3x3 tiles, with nine singles filling the bottom-left quadrant.
			grids.Add(new List<GridRect>
			{
				new GridRect{x = 0, y=  0, w= 3, h= 3 },
				new GridRect{x = 3, y=  0, w= 3, h= 3 },
				new GridRect{x = 0, y=  3, w= 1, h= 1 },
				new GridRect{x = 1, y=  3, w= 1, h= 1 },
				new GridRect{x = 2, y=  3, w= 1, h= 1 },
				new GridRect{x = 3, y=  3, w= 3, h= 3 },
				new GridRect{x = 0, y=  4, w= 1, h= 1 },
				new GridRect{x = 1, y=  4, w= 1, h= 1 },
				new GridRect{x = 2, y=  4, w= 1, h= 1 },
				new GridRect{x = 0, y=  5, w= 1, h= 1 },
				new GridRect{x = 1, y=  5, w= 1, h= 1 },
				new GridRect{x = 2, y=  5, w= 1, h= 1 },
			});
			// One central 4x4 tile, with twenty singles around the outer ring of a six-by-six
			// area.
			grids.Add(new List<GridRect>
			{
				new GridRect{x = 0, y=  0, w= 1, h= 1 },
				new GridRect{x = 1, y=  0, w= 1, h= 1 },
				new GridRect{x = 2, y=  0, w= 1, h= 1 },
				new GridRect{x = 3, y=  0, w= 1, h= 1 },
				new GridRect{x = 4, y=  0, w= 1, h= 1 },
				new GridRect{x = 5, y=  0, w= 1, h= 1 },
				new GridRect{x = 0, y=  1, w= 1, h= 1 },
				new GridRect{x = 1, y=  1, w= 4, h= 4 },
				new GridRect{x = 5, y=  1, w= 1, h= 1 },
				new GridRect{x = 0, y=  2, w= 1, h= 1 },
				new GridRect{x = 5, y=  2, w= 1, h= 1 },
				new GridRect{x = 0, y=  3, w= 1, h= 1 },
				new GridRect{x = 5, y=  3, w= 1, h= 1 },
				new GridRect{x = 0, y=  4, w= 1, h= 1 },
				new GridRect{x = 5, y=  4, w= 1, h= 1 },
				new GridRect{x = 0, y=  5, w= 1, h= 1 },
				new GridRect{x = 1, y=  5, w= 1, h= 1 },
				new GridRect{x = 2, y=  5, w= 1, h= 1 },
				new GridRect{x = 3, y=  5, w= 1, h= 1 },
				new GridRect{x = 4, y=  5, w= 1, h= 1 },
				new GridRect{x = 5, y=  5, w= 1, h= 1 },
			});
			// Three 2x2 tiles stacked down columns 2 and 3, with two columns of singles on each
			// side, for twenty-seven tiles.
			grids.Add(new List<GridRect>
			{
				new GridRect{x = 0, y=  0, w= 1, h= 1 },
				new GridRect{x = 1, y=  0, w= 1, h= 1 },
				new GridRect{x = 2, y=  0, w= 2, h= 2 },
				new GridRect{x = 4, y=  0, w= 1, h= 1 },
				new GridRect{x = 5, y=  0, w= 1, h= 1 },
				new GridRect{x = 0, y=  1, w= 1, h= 1 },
				new GridRect{x = 1, y=  1, w= 1, h= 1 },
				new GridRect{x = 4, y=  1, w= 1, h= 1 },
				new GridRect{x = 5, y=  1, w= 1, h= 1 },
				new GridRect{x = 0, y=  2, w= 1, h= 1 },
				new GridRect{x = 1, y=  2, w= 1, h= 1 },
				new GridRect{x = 2, y=  2, w= 2, h= 2 },
				new GridRect{x = 4, y=  2, w= 1, h= 1 },
				new GridRect{x = 5, y=  2, w= 1, h= 1 },
				new GridRect{x = 0, y=  3, w= 1, h= 1 },
				new GridRect{x = 1, y=  3, w= 1, h= 1 },
				new GridRect{x = 4, y=  3, w= 1, h= 1 },
				new GridRect{x = 5, y=  3, w= 1, h= 1 },
				new GridRect{x = 0, y=  4, w= 1, h= 1 },
				new GridRect{x = 1, y=  4, w= 1, h= 1 },
				new GridRect{x = 2, y=  4, w= 2, h= 2 },
				new GridRect{x = 4, y=  4, w= 1, h= 1 },
				new GridRect{x = 5, y=  4, w= 1, h= 1 },
				new GridRect{x = 0, y=  5, w= 1, h= 1 },
				new GridRect{x = 1, y=  5, w= 1, h= 1 },
				new GridRect{x = 4, y=  5, w= 1, h= 1 },
				new GridRect{x = 5, y=  5, w= 1, h= 1 },
			});
			// Seven 2x2 tiles form a cross through the centre, with singles in the corners, for
			// twenty-one tiles.
			grids.Add(new List<GridRect>
			{
				new GridRect{x = 0, y=  0, w= 1, h= 1 },
				new GridRect{x = 1, y=  0, w= 1, h= 1 },
				new GridRect{x = 2, y=  0, w= 2, h= 2 },
				new GridRect{x = 4, y=  0, w= 1, h= 1 },
				new GridRect{x = 5, y=  0, w= 1, h= 1 },
				new GridRect{x = 0, y=  1, w= 1, h= 1 },
				new GridRect{x = 1, y=  1, w= 1, h= 1 },
				new GridRect{x = 4, y=  1, w= 1, h= 1 },
				new GridRect{x = 5, y=  1, w= 1, h= 1 },
				new GridRect{x = 0, y=  2, w= 2, h= 2 },
				new GridRect{x = 2, y=  2, w= 2, h= 2 },
				new GridRect{x = 4, y=  2, w= 2, h= 2 },
				new GridRect{x = 0, y=  4, w= 1, h= 1 },
				new GridRect{x = 1, y=  4, w= 1, h= 1 },
				new GridRect{x = 2, y=  4, w= 2, h= 2 },
				new GridRect{x = 4, y=  4, w= 1, h= 1 },
				new GridRect{x = 5, y=  4, w= 1, h= 1 },
				new GridRect{x = 0, y=  5, w= 1, h= 1 },
				new GridRect{x = 1, y=  5, w= 1, h= 1 },
				new GridRect{x = 4, y=  5, w= 1, h= 1 },
				new GridRect{x = 5, y=  5, w= 1, h= 1 },
			});
			// Five 2x2 tiles plus a sixth at (0,4), with twelve singles filling the lower-right
			// area.
			grids.Add(new List<GridRect>
			{
				new GridRect{x = 0, y=  0, w= 2, h= 2 },
				new GridRect{x = 2, y=  0, w= 2, h= 2 },
				new GridRect{x = 4, y=  0, w= 2, h= 2 },
				new GridRect{x = 0, y=  2, w= 2, h= 2 },
				new GridRect{x = 2, y=  2, w= 2, h= 2 },
				new GridRect{x = 4, y=  2, w= 1, h= 1 },
				new GridRect{x = 5, y=  2, w= 1, h= 1 },
				new GridRect{x = 4, y=  3, w= 1, h= 1 },
				new GridRect{x = 5, y=  3, w= 1, h= 1 },
				new GridRect{x = 0, y=  4, w= 2, h= 2 },
				new GridRect{x = 2, y=  4, w= 1, h= 1 },
				new GridRect{x = 3, y=  4, w= 1, h= 1 },
				new GridRect{x = 4, y=  4, w= 1, h= 1 },
				new GridRect{x = 5, y=  4, w= 1, h= 1 },
				new GridRect{x = 2, y=  5, w= 1, h= 1 },
				new GridRect{x = 3, y=  5, w= 1, h= 1 },
				new GridRect{x = 4, y=  5, w= 1, h= 1 },
				new GridRect{x = 5, y=  5, w= 1, h= 1 },
			});
			// Stores the hand-written layouts in the order written, so that the following sort has
			// a defined starting order.
			SetGridRows(grids);
			// LINQ OrderBy is a stable sort, so layouts with an equal CountRows key keep the order
			// in which they were written above. ToList materialises the result before it is
			// stored.
			SetGridRows(GetGridRows().OrderBy<List<GridRect>, int>(CountRows).ToList());
			// Each call passes four integers to BuildGridRects and appends the returned layout.
			// These are added after the CountRows sort, so only the CountItems sort below decides
			// where they land among the hand-written layouts.
			GetGridRows().Add(BuildGridRects(4, 5, 7, 7));
			GetGridRows().Add(BuildGridRects(6, 6, 6, 6));
			GetGridRows().Add(BuildGridRects(6, 6, 6, 7));
			GetGridRows().Add(BuildGridRects(6, 6, 7, 7));
			GetGridRows().Add(BuildGridRects(6, 7, 7, 7));
			GetGridRows().Add(BuildGridRects(7, 7, 7, 7));
			GetGridRows().Add(BuildGridRects(7, 7, 7, 8));
			GetGridRows().Add(BuildGridRects(7, 7, 8, 8));
			GetGridRows().Add(BuildGridRects(7, 8, 8, 8));
			GetGridRows().Add(BuildGridRects(8, 8, 8, 8));
			GetGridRows().Add(BuildGridRects(8, 8, 8, 9));
			GetGridRows().Add(BuildGridRects(8, 8, 9, 9));
			GetGridRows().Add(BuildGridRects(8, 9, 9, 9));
			GetGridRows().Add(BuildGridRects(9, 9, 9, 10));
			GetGridRows().Add(BuildGridRects(9, 9, 10, 10));
			GetGridRows().Add(BuildGridRects(9, 10, 10, 10));
			GetGridRows().Add(BuildGridRects(10, 10, 10, 10));
			GetGridRows().Add(BuildGridRects(10, 10, 10, 11));
			GetGridRows().Add(BuildGridRects(10, 10, 11, 11));
			GetGridRows().Add(BuildGridRects(10, 11, 11, 11));
			GetGridRows().Add(BuildGridRects(11, 11, 11, 11));
			GetGridRows().Add(BuildGridRects(16, 9, 9, 6));
			GetGridRows().Add(BuildGridRects(16, 14, 9, 6));
			GetGridRows().Add(BuildGridRects(10, 10, 10, 16));
			GetGridRows().Add(BuildGridRects(10, 10, 11, 16));
			GetGridRows().Add(BuildGridRects(10, 11, 11, 16));
			GetGridRows().Add(BuildGridRects(11, 11, 11, 16));
			GetGridRows().Add(BuildGridRects(10, 10, 14, 16));
			GetGridRows().Add(BuildGridRects(10, 11, 14, 16));
			GetGridRows().Add(BuildGridRects(11, 11, 14, 16));
			GetGridRows().Add(BuildGridRects(13, 13, 13, 13));
			GetGridRows().Add(BuildGridRects(13, 13, 13, 14));
			GetGridRows().Add(BuildGridRects(13, 13, 14, 14));
			GetGridRows().Add(BuildGridRects(13, 14, 14, 14));
			GetGridRows().Add(BuildGridRects(14, 14, 14, 14));
			GetGridRows().Add(BuildGridRects(10, 14, 16, 16));
			GetGridRows().Add(BuildGridRects(11, 14, 16, 16));
			GetGridRows().Add(BuildGridRects(13, 13, 16, 16));
			GetGridRows().Add(BuildGridRects(13, 14, 16, 16));
			GetGridRows().Add(BuildGridRects(14, 14, 16, 16));
			GetGridRows().Add(BuildGridRects(1, 20, 20, 20));
			GetGridRows().Add(BuildGridRects(11, 11, 20, 20));
			GetGridRows().Add(BuildGridRects(7, 16, 20, 20));
			GetGridRows().Add(BuildGridRects(16, 16, 16, 16));
			GetGridRows().Add(BuildGridRects(4, 4, 28, 28));
			GetGridRows().Add(BuildGridRects(6, 9, 25, 25));
			// The second stable sort orders all layouts by CountItems. Layouts with equal keys
			// keep the order GetGridRows yields them in. This final order is the order the
			// previews are built and added to ViewGrids.
			SetGridRows(GetGridRows().OrderBy<List<GridRect>, int>(CountItems).ToList());
			// Keys are newly created Grid controls, and each value is the layout that control
			// draws.
			ViewGrids = new Dictionary<Grid, List<GridRect>>();
			
			// One preview control is built per layout, following the order set by the last sort.
			foreach (var list in GetGridRows())
			{
				// The column and row counts are the largest values RightEdge and BottomEdge give
				// over the layout's rectangles. Max throws InvalidOperationException on an empty
				// sequence, so every layout must contain at least one GridRect.
				var columns = list.Select<GridRect, int>(RightEdge).Max();
				var rows = list.Select<GridRect, int>(BottomEdge).Max();

				// build a new grid control
				var grid = new Grid { Width = 80, Height = 60 };
				// ColumnDefinition and RowDefinition default to equal star sizing, so the 80x60
				// preview is split evenly. For example, four columns gives 20-pixel columns.
				for (var i = 0; i < columns; i++)
					grid.ColumnDefinitions.Add(new ColumnDefinition());
				for (var i = 0; i < rows; i++)
					grid.RowDefinitions.Add(new RowDefinition());

				// Every GridRect becomes its own cell Grid placed on the preview.
				foreach (var rect in list)
				{
					var cell = new Grid();
					// These attached properties place the cell by the rectangle's starting column
					// and row and stretch it across w columns and h rows.
					cell.SetValue(Grid.ColumnSpanProperty, rect.w);
					cell.SetValue(Grid.RowSpanProperty, rect.h);
					cell.SetValue(Grid.ColumnProperty, rect.x);
					cell.SetValue(Grid.RowProperty, rect.y);

					// The rectangle has only a stroke and no fill, so it draws the outline of its
					// cell.
					var rec = new Rectangle();
					// A new brush is created for every rectangle, with its colour taken from
					// MonthNode.ChooseColor using fixed arguments.
					rec.Stroke = new SolidColorBrush(MonthNode.ChooseColor('ȴ', 619));
					rec.StrokeThickness = 0.5;

					// Putting the rectangle inside the cell makes it take the cell's position and
					// span instead of needing its own grid coordinates.
					cell.Children.Add(rec);

					grid.Children.Add(cell);
				}

				// Dictionary.Add would throw on a duplicate key, but every key here is a Grid
				// created in this iteration.
				ViewGrids.Add(grid, list);
			}

			// Picks the first ViewGrids pair, in enumeration order, that HasAllCameras accepts. If
			// none matches, FirstOrDefault returns the default pair, whose Key and Value are both
			// null.
			ViewGrid = ViewGrids.Where(HasAllCameras).FirstOrDefault();

			// Appends the named input controls to FocusElements in this order. They exist only
			// because InitializeComponent ran earlier in the constructor.
			FocusElements.AddLast(PtzTextBox);
			FocusElements.AddLast(CameraTextBox);
			FocusElements.AddLast(ColumnCountTextBox);
			FocusElements.AddLast(DescriptionTextBox);
			FocusElements.AddLast(ResolutionComboBox);
			FocusElements.AddLast(CameraListBox);
		}

		#endregion
	}
}
