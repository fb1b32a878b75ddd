using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using Path = System.Windows.Shapes.Path;
using go1984Server;
using go1984Silverlight.UserControls;
using go1984Silverlight.ViewModels;
using go1984Silverlight.ViewModels.NodeBase;
using go1984Silverlight.ViewModels.Tree;
using go1984Silverlight.ViewModels.Tree.Servers.Server.Cameras.Camera;
using go1984Silverlight.ViewModels.Tree.Servers.Server.Cameras.Camera.Month;
using go1984Silverlight.ViewModels.Tree.Servers.Server.Cameras.Camera.Month.Day;
using go1984Silverlight.ViewModels.Tree.Servers.Server.Cameras.Camera.Month.Day.Scene;
using go1984Silverlight.ViewModels.Tree.Views;
using go1984Silverlight.ViewModels.Tree.Views.View;
using weldavia.SL.Controls;
using weldavia.SL.Core;
using Xunit;

namespace go1984Silverlight.Tests
{
    /// <summary>The recorded archive and replay jobs (issue 7), through the program's classes against the server stand-in.</summary>
    public sealed class ArchiveTests : IDisposable
    {
        private readonly ServerTests host = new ServerTests();

        public void Dispose()
        {
            Ui.Run(() => Model.Instance.Root.PlayManager.Playing = false);
            host.Dispose();
        }

        private static Go1984Node Root => Model.Instance.Root;

        /// <summary>The detail view the main page shows for the node.</summary>
        private static T Shown<T>(NodeBase node) where T : NodeControlBase
        {
            return ((Grid)App.MainPage.FindName("GridContents")).Children.OfType<T>().FirstOrDefault(d => d.Visibility == Visibility.Visible && d.DataContext == node);
        }

        /// <summary>Selects the node in the tree, as the user does, and returns the detail the main page then shows.</summary>
        internal static T Select<T>(NodeBase node) where T : NodeControlBase
        {
            Ui.Run(() => node.ExpandAndSelect());
            Assert.True(ServerTests.Wait(() => Shown<T>(node) != null, 5), "detail of " + node.Text);
            return Shown<T>(node);
        }

        /// <summary>The picture of a thumbnail.</summary>
        private static Image Picture(ThumbControl thumb) => ((Grid)thumb.Content).Children.OfType<Image>().Single();

        /// <summary>The shown frame's time and position, from the scene's text ("dd.MM.yyyy HH:mm:ss:fff; n / N images").</summary>
        private static (DateTime Time, int Position) Frame(Scene scene)
        {
            string text = scene.LongPositionTimestamp;
            if (string.IsNullOrEmpty(text))
                return (DateTime.MinValue, -1);
            var parts = text.Split(';');
            return (DateTime.ParseExact(parts[0], "dd.MM.yyyy HH:mm:ss:fff", CultureInfo.InvariantCulture), int.Parse(parts[1].Trim().Split(' ')[0]) - 1);
        }

        private static SceneNode Playing(Scene scene)
        {
            Assert.True(ServerTests.Wait(() => Root.SelectedNode is SceneNode node && node.Scene == scene && Shown<SceneDetail>(node) != null, 5), "scene " + scene.Time + " selected");
            return (SceneNode)Root.SelectedNode;
        }

        private static void Play(Scene scene, ScenePlayMode mode, SceneEndBehaviour end)
        {
            Ui.Run(() =>
            {
                Root.ScenePlayMode = mode;
                Root.SceneEndBehaviour = end;
                scene.Camera.SelectScene(scene);
            });
            Playing(scene);
            Assert.True(ServerTests.Wait(() => Frame(scene).Position == 0, 5), "first frame of " + scene.Time);
            Ui.Run(() => Root.PlayCommand.Execute(null));
        }

        [Fact]
        public void TheSceneListMakesMonthsAndDaysTheDetailsShowTheDaysWithRecordingsASelectedDayListsItsScenesInTheTreeAndPlaysThemFromItsDetailAndATimestampSelectsItsDay()
        {
            var stand = host.NewStandIn();
            var server = host.Start(stand);
            var camera = ServerTests.Camera(server, "Entrance");
            var recorded = stand.FindCamera("Entrance").Scenes.OrderByDescending(s => s.Start).ToList();
            Assert.True(ServerTests.Wait(() => camera.Scenes.Count == recorded.Count, 5));

            // The months and days of the scene list, the newest first, each day with its scenes.
            Assert.Equal(recorded.Select(s => new DateTime(s.Start.Year, s.Start.Month, 1)).Distinct(), camera.Children.Select(m => m.MonthDate));
            Assert.Equal(recorded.Select(s => s.Start.Date).Distinct(), camera.Children.SelectMany(m => m.Children).Select(d => d.DayDate));
            foreach (var day in camera.Children.SelectMany(m => m.Children))
                Assert.Equal(recorded.Where(s => s.Start.Date == day.DayDate).Select(s => s.Start), day.Scenes.Select(s => s.StartTime));

            // The month's detail: one row per day of the month; the days with recordings show their scenes.
            var month = camera.Children[0];
            var rows = ((Grid)((MonthControl)Select<MonthDetail>(month).FindName("Month")).FindName("grdDaysWrapper")).Children.OfType<DayControl>().ToArray();
            int days = DateTime.DaysInMonth(month.MonthDate.Year, month.MonthDate.Month);
            Assert.Equal(Enumerable.Range(0, 31).Select(i => i < days), rows.Select(r => ((Grid)r.FindName("LayoutGrid")).Visibility == Visibility.Visible));
            Func<DayControl, bool> hasScenes = r => ((Path)r.FindName("BarPath")).Data != null || ((Path)r.FindName("OverlayPath")).Data != null;
            Assert.Equal(month.Children.Select(d => d.DayDate.Day).OrderBy(d => d), rows.Select((r, i) => (r, i)).Where(x => hasScenes(x.r)).Select(x => x.i + 1));

            // The selected day has its scenes under it in the tree; its detail shows them, a thumbnail each.
            var shownDay = camera.Children.SelectMany(m => m.Children).First(d => d.Scenes.Count > 2);
            var dayDetail = Select<DayDetail>(shownDay);
            Assert.Equal(recorded.Count(s => s.Start.Date == shownDay.DayDate), shownDay.Children.Count);
            var container = (ItemsControl)dayDetail.FindName("ViewContainer");
            Assert.Equal(shownDay.Scenes, container.ItemsSource.Cast<Scene>());
            var thumbs = ServerTests.Items<ThumbControl>(container);
            Assert.Equal(shownDay.Scenes, thumbs.Select(t => t.DataContext));
            Assert.True(ServerTests.Wait(() => thumbs.All(t => Picture(t).Source == ((Scene)t.DataContext).Bitmap && Picture(t).Source != null), 5), "each thumbnail shows its scene");

            // A click on a thumbnail plays its scene (the stand-in's frames of it); a double click selects the scene in the tree and plays it.
            Ui.Run(() => thumbs[1].RaiseMouseLeftButtonDown(new MouseButtonEventArgs(new Point(5, 5))));
            var clicked = Playing(shownDay.Scenes[1]).Scene;
            Assert.True(ServerTests.Wait(() => Frame(clicked).Time == recorded.Single(s => s.Start == clicked.StartTime).FrameTime(0), 5));
            ServerTests.DoubleClick(thumbs[2], new Point(5, 5));
            var doubleClicked = Playing(shownDay.Scenes[2]);
            Assert.Same(doubleClicked, Root.TreeView.SelectedItem);
            Assert.True(Root.PlayManager.Playing);
            Assert.True(ServerTests.Wait(() => Frame(doubleClicked.Scene).Position >= 2, 5), "playing");

            // A timestamp (seconds since 1970) selects its day; a day without recordings is made for it, in its month.
            var selectTime = typeof(CameraNode).GetMethod("SelectTimeAsync", BindingFlags.Instance | BindingFlags.NonPublic);
            Func<DateTime, double> seconds = t => (t - new DateTime(1970, 1, 1)).TotalSeconds;
            var last = camera.Children.Last().Children.Last();
            Ui.Run(() => selectTime.Invoke(camera, new object[] { seconds(last.Scenes.Last().StartTime.AddMinutes(1)) }));
            Assert.True(ServerTests.Wait(() => Root.SelectedNode == last && Shown<DayDetail>(last) != null, 5));
            var earlier = month.MonthDate.AddMonths(-3).AddDays(4).AddHours(10);
            Ui.Run(() => selectTime.Invoke(camera, new object[] { seconds(earlier) }));
            Assert.True(ServerTests.Wait(() => Root.SelectedNode is DayNode d && d.DayDate == earlier.Date, 5));
            var made = (DayNode)Root.SelectedNode;
            Assert.Same(camera, made.CameraNode);
            Assert.Contains(made.MasterParent, camera.Children);
            Assert.Equal(earlier.ToString("MMM yy"), made.MasterParent.Text);
            Assert.Empty(made.Scenes);
        }

        [Fact]
        public void ASceneRecordedLaterComesWithTheUpdateOfTheListAndItsDaysDetailShowsItOnce()
        {
            var stand = host.NewStandIn();
            var camera = ServerTests.Camera(host.Start(stand), "Entrance");
            Assert.True(ServerTests.Wait(() => camera.Scenes.Count == stand.FindCamera("Entrance").Scenes.Count, 5));
            var later = new StandInScene(DateTime.Now.AddSeconds(-5), 3, 500);
            lock (stand.Sync)
                stand.FindCamera("Entrance").Scenes.Add(later);
            Assert.True(ServerTests.Wait(() => camera.Scenes.Any(s => s.StartTime == later.Start), 15));
            var day = camera.Children.SelectMany(m => m.Children).Single(d => d.DayDate == later.Start.Date);
            Assert.Equal(day.Scenes, ((ItemsControl)Select<DayDetail>(day).FindName("ViewContainer")).ItemsSource.Cast<Scene>());
        }

        /// <summary>Selects the scene's month and moves the mouse over the scene's time in its day's row.</summary>
        private static (MonthDetail Detail, DayControl Row) Hover(CameraNode camera, Scene scene)
        {
            var month = camera.Children.Single(m => m.Children.Any(d => d.Scenes.Contains(scene)));
            var monthDetail = Select<MonthDetail>(month);
            var row = ((Grid)((MonthControl)monthDetail.FindName("Month")).FindName("grdDaysWrapper")).Children.OfType<DayControl>().ElementAt(scene.StartTime.Day - 1);
            var bar = (Grid)row.FindName("LayoutGrid");
            Ui.Run(() =>
            {
                bar.Width = 2400; // 100 per hour
                bar.RaiseMouseMove(new MouseEventArgs(new Point(scene.StartTime.TimeOfDay.TotalHours * 100 + 1, 5)));
            });
            Assert.Same(scene, month.HoveredScene);
            return (monthDetail, row);
        }

        [Fact]
        public void TheMonthsThumbShowsTheHoveredSceneAndTheMouseOverItMovesThroughItsFrames()
        {
            var stand = host.NewStandIn();
            var camera = ServerTests.Camera(host.Start(stand), "Entrance");
            Assert.True(ServerTests.Wait(() => camera.Scenes.Count == stand.FindCamera("Entrance").Scenes.Count, 5));
            var scene = camera.Scenes[1];
            var thumb = (ThumbControl)Hover(camera, scene).Detail.FindName("Thumb");
            Assert.Same(scene, thumb.DataContext);
            Assert.True(ServerTests.Wait(() => Frame(scene).Position == scene.Count / 2 && Picture(thumb).Source == scene.Bitmap, 5), "the middle frame");
            Ui.Run(() =>
            {
                Picture(thumb).Width = 100;
                Picture(thumb).RaiseMouseMove(new MouseEventArgs(new Point(10, 5)));
            });
            Assert.True(ServerTests.Wait(() => Frame(scene).Position == (int)Math.Round(scene.Count / 10.0) && Picture(thumb).Source == scene.Bitmap, 5), "the frame under the mouse");

            // Once the server has deleted the scene, the frames the mouse moves over fail; another scene's frames still load.
            lock (stand.Sync)
                stand.FindCamera("Entrance").Scenes.RemoveAll(s => s.Start == scene.StartTime);
            for (int x = 12; x < 100; x += 4)
            {
                Ui.Run(() => Picture(thumb).RaiseMouseMove(new MouseEventArgs(new Point(x, 5))));
                Ui.Pump(100);
            }
            var other = camera.Scenes[2];
            Hover(camera, other);
            Assert.True(ServerTests.Wait(() => Frame(other).Position == other.Count / 2, 5), "the other scene's middle frame");
        }

        [Fact]
        public void ASceneHoveredInItsMonthLoadsItsInfoADoubleClickPlaysItItsDetailFollowsAndItPausesAndGoesToTheNextAndPreviousScene()
        {
            var stand = host.NewStandIn();
            var server = host.Start(stand);
            var camera = ServerTests.Camera(server, "Entrance");
            Assert.True(ServerTests.Wait(() => camera.Scenes.Count == stand.FindCamera("Entrance").Scenes.Count, 5));
            var scene = camera.Scenes.First(s => s.StartTime.Date == camera.Scenes[0].StartTime.Date.AddDays(-1) && s.StartTime.Hour == 7);
            var recorded = stand.FindCamera("Entrance").Scenes.Single(s => s.Start == scene.StartTime);

            // The mouse over the scene's time in its day's row: the scene's info and its middle frame are loaded.
            var (monthDetail, row) = Hover(camera, scene);
            Assert.True(ServerTests.Wait(() => Frame(scene).Position == recorded.ImageCount / 2, 5));
            Assert.Equal(recorded.ImageCount, scene.Count);
            Assert.Equal(TimeSpan.FromSeconds(Math.Ceiling((recorded.End - recorded.Start).TotalSeconds)), scene.Duration);
            Assert.Equal(recorded.FrameTime(recorded.ImageCount / 2), Frame(scene).Time);
            Assert.Contains(stand.Requests, r => Uri.UnescapeDataString(r.Url).EndsWith("SceneCmd=80&CamID=Entrance&SceneDate=" + scene.StartTime.ToString("dd.MM.yyyy") + "&SceneTime=" + scene.StartTime.ToString("HH:mm:ss")));
            Assert.NotNull(((Path)row.FindName("BarPath")).Data); // with its duration now

            // A double click plays it: its detail is shown and its progress follows the frames.
            var grid = (ZoomGrid)monthDetail.FindName("Grid");
            ServerTests.DoubleClick(grid, new Point(10, 10));
            var node = Playing(scene);
            Assert.True(Root.PlayManager.Playing);
            Assert.True(ServerTests.Wait(() => Frame(scene).Position == 0, 5), "from the first frame");
            Assert.True(ServerTests.Wait(() => Frame(scene).Position >= 2, 5), "playing");
            var zoomGrid = ((Grid)Shown<SceneDetail>(node).Content).Children.OfType<ZoomGrid>().Single();
            Assert.Same(scene.Bitmap, zoomGrid.Children.OfType<Image>().Single().Source); // the frame being played
            var selected = (Path)((SceneProgressControl)Shown<SceneDetail>(node).FindName("SceneProgress")).FindName("TransformedPath");
            Assert.Equal((double)Frame(scene).Position / scene.Count, ((PathGeometry)selected.Data).Figures[0].StartPoint.X, 6);
            // The received frames in green, those downloading in blue, those queued in grey, the missing in red (the paths of SceneProgressControl.xaml).
            var progress = (SceneProgressControl)Shown<SceneDetail>(node).FindName("SceneProgress");
            Assert.NotNull(((Path)progress.FindName("DescriptionTextBox")).Data);
            Assert.Equal(new[] { "#FF80A480", "#FF8080A4", "#FFC4C4C4", "#FFA48080" }, new[] { "DescriptionTextBox", "CameraListBox", "RecordCheckBox", "ResolutionComboBox" }.Select(name => ((SolidColorBrush)((Path)progress.FindName(name)).Fill).Color.ToString()));

            // Pause holds the frame.
            Ui.Run(() => Root.PauseCommand.Execute(null));
            Assert.False(Root.PauseCommand.CanExecute(null));
            Assert.True(Root.PlayCommand.CanExecute(null));
            var held = Frame(scene);
            Ui.Pump(800);
            Assert.Equal(held, Frame(scene));
            Assert.Contains(stand.Requests, r => Uri.UnescapeDataString(r.Url).EndsWith("/scene.aspx?s=image&cam=Entrance&quality=" + server.Quality + "&date=" + scene.StartTime.ToString("dd.MM.yyyy") + "&time=" + scene.StartTime.ToString("HH:mm:ss") + "&picnumber=" + held.Position));

            // Next and previous scene (the scenes are listed newest first), each from its first frame.
            int index = camera.Scenes.IndexOf(scene);
            Ui.Run(() => node.NextSceneCommand.Execute(null));
            var next = Playing(camera.Scenes[index - 1]);
            Assert.True(ServerTests.Wait(() => Frame(next.Scene).Position == 0, 5));
            Ui.Run(() => next.PreviousSceneCommand.Execute(null));
            Playing(scene);
            Ui.Run(() => ((SceneNode)Root.SelectedNode).PreviousSceneCommand.Execute(null));
            Playing(camera.Scenes[index + 1]);

            // The oldest day of a month (the last of its days) offers the next scene of its own too.
            var last = camera.Children.Select(m => m.Children.Last()).First(d => d.Scenes.Count > 1);
            Ui.Run(() => camera.SelectScene(last.Scenes.Last()));
            Assert.True(Playing(last.Scenes.Last()).NextSceneCommand.CanExecute(null));
        }

        [Fact]
        public void PlayModesScaleThePlayTimeAndEveryImageShowsEachFrameInTurn()
        {
            var stand = host.NewStandIn();
            var recorded = new StandInScene(stand.StartTime.Date.AddDays(-3).AddHours(12), 400, 100);
            stand.FindCamera("Entrance").Scenes.Add(recorded);
            var server = host.Start(stand);
            var camera = ServerTests.Camera(server, "Entrance");
            Scene scene = null;
            Assert.True(ServerTests.Wait(() => (scene = camera.Scenes.FirstOrDefault(s => s.StartTime == recorded.Start)) != null, 5));
            var positions = new List<int>();
            scene.PropertyChanged += (s, e) => { if (e.PropertyName == "Position") positions.Add(Frame(scene).Position); };
            Play(scene, ScenePlayMode.Fast4, SceneEndBehaviour.Stop);

            // Scene time over wall time, in each mode.
            var rates = new Dictionary<ScenePlayMode, double>();
            foreach (var mode in new[] { ScenePlayMode.Fast4, ScenePlayMode.Fast2, ScenePlayMode.Realtime, ScenePlayMode.Slow2, ScenePlayMode.Slow4 })
            {
                Ui.Run(() => Root.ScenePlayMode = mode);
                Ui.Pump(150);
                var start = Frame(scene).Time;
                var clock = Stopwatch.StartNew();
                Ui.Pump(700);
                rates[mode] = (Frame(scene).Time - start).TotalMilliseconds / clock.ElapsedMilliseconds;
            }
            var expected = new Dictionary<ScenePlayMode, double> { { ScenePlayMode.Fast4, 4 }, { ScenePlayMode.Fast2, 2 }, { ScenePlayMode.Realtime, 1 }, { ScenePlayMode.Slow2, 0.5 }, { ScenePlayMode.Slow4, 0.25 } };
            foreach (var pair in expected)
                Assert.InRange(rates[pair.Key], pair.Value * 0.6 - 0.15, pair.Value * 1.4 + 0.15);
            Assert.True(rates[ScenePlayMode.Fast4] > rates[ScenePlayMode.Fast2] && rates[ScenePlayMode.Fast2] > rates[ScenePlayMode.Realtime]
                && rates[ScenePlayMode.Realtime] > rates[ScenePlayMode.Slow2] && rates[ScenePlayMode.Slow2] > rates[ScenePlayMode.Slow4], string.Join(", ", rates));

            // Every image: each frame in turn, none skipped.
            Ui.Run(() => Root.ScenePlayMode = ScenePlayMode.Every);
            Ui.Pump(100);
            positions.Clear();
            Ui.Pump(800);
            Assert.True(positions.Count >= 5, "frames shown: " + positions.Count);
            Assert.All(positions.Zip(positions.Skip(1), (a, b) => b - a), step => Assert.Equal(1, step));
        }

        [Fact]
        public void AtTheSceneEndPlayingStopsRepeatsOrGoesToTheNextOrPreviousSceneButNotPastTheNewest()
        {
            var stand = host.NewStandIn();
            var server = host.Start(stand);
            var camera = ServerTests.Camera(server, "Entrance");
            Assert.True(ServerTests.Wait(() => camera.Scenes.Count == stand.FindCamera("Entrance").Scenes.Count, 5));
            var newest = camera.Scenes[0];
            var older = camera.Scenes[1];
            var positions = new List<int>();
            newest.PropertyChanged += (s, e) => { if (e.PropertyName == "Position") positions.Add(Frame(newest).Position); };

            // Repeat: from the last frame back to the first.
            Play(newest, ScenePlayMode.Every, SceneEndBehaviour.Repeat);
            Assert.True(ServerTests.Wait(() => positions.Zip(positions.Skip(1), (a, b) => (a, b)).Contains((newest.Count - 1, 0)), 8), "repeated: " + string.Join(",", positions));

            // Stop, and Next at the newest scene: it stays at its last frame.
            foreach (var end in new[] { SceneEndBehaviour.Stop, SceneEndBehaviour.NextScene })
            {
                Ui.Run(() => Root.SceneEndBehaviour = end);
                Assert.True(ServerTests.Wait(() => newest.IsEndPosition, 8), end + ": at the end");
                Ui.Pump(1200);
                Assert.True(newest.IsEndPosition, end.ToString());
                Assert.Same(newest, Playing(newest).Scene);
            }

            // Previous: the older scene follows; Next from there: back to the newer one.
            Ui.Run(() => Root.SceneEndBehaviour = SceneEndBehaviour.PreviousScene);
            Playing(older);
            Ui.Run(() => Root.SceneEndBehaviour = SceneEndBehaviour.NextScene);
            Assert.True(ServerTests.Wait(() => older.IsEndPosition, 8));
            Playing(newest);
        }

        [Fact]
        public void TheShownFrameIsSavedAsJpegAndTheSceneAsAviThroughTheSaveDialog()
        {
            var stand = host.NewStandIn();
            var server = host.Start(stand);
            var camera = ServerTests.Camera(server, "Entrance");
            Assert.True(ServerTests.Wait(() => camera.Scenes.Count == stand.FindCamera("Entrance").Scenes.Count, 5));
            var scene = camera.Scenes[2];
            var recorded = stand.FindCamera("Entrance").Scenes.Single(s => s.Start == scene.StartTime);
            Ui.Run(() => camera.SelectScene(scene));
            var node = Playing(scene);
            Assert.True(ServerTests.Wait(() => Frame(scene).Position == 0, 5));

            string jpeg = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "go1984-archive-" + Guid.NewGuid().ToString("N") + ".jpg");
            string avi = System.IO.Path.ChangeExtension(jpeg, ".avi");
            try
            {
                // Cancelled (no file picked): nothing is saved.
                Environment.SetEnvironmentVariable("SL_SAVE_FILE", null);
                Ui.Run(() => node.SaveImageCommand.Execute(null));
                Ui.Run(() => node.SaveAviCommand.Execute(null));
                Ui.Pump(300);
                Assert.DoesNotContain(stand.Requests, r => r.Route == "avi");

                // The shown frame: the stand-in's JPEG of it, as received.
                // Both from the scene detail's context menu.
                var picture = ServerTests.Below(Shown<SceneDetail>(node)).OfType<Image>().Single(i => i.Source == scene.Bitmap);
                Environment.SetEnvironmentVariable("SL_SAVE_FILE", jpeg);
                Ui.Run(() => ServerTests.Menu(picture, node.SaveImageCommand).RaiseClick());
                var frame = FrameMaker.Make(stand.FindCamera("Entrance"), recorded.FrameTime(0), stand.Options.FrameWidth, stand.Options.FrameHeight, server.Quality);
                byte[] saved = null;
                Assert.True(ServerTests.Wait(() => (saved = Saved(jpeg)) != null && saved.Length == frame.Length, 5));
                Assert.Equal(frame, saved);

                // The scene: the stand-in's AVI of it.
                Environment.SetEnvironmentVariable("SL_SAVE_FILE", avi);
                Ui.Run(() => ServerTests.Menu(picture, node.SaveAviCommand).RaiseClick());
                Assert.False(node.SaveAviCommand.CanExecute(null)); // while it downloads
                Assert.True(ServerTests.Wait(() => node.SaveAviCommand.CanExecute(null), 10));
                var frames = Enumerable.Range(0, recorded.ImageCount).Select(i => FrameMaker.Make(stand.FindCamera("Entrance"), recorded.FrameTime(i), stand.Options.FrameWidth, stand.Options.FrameHeight)).ToList();
                Assert.Equal(AviWriter.Write(frames, stand.Options.FrameWidth, stand.Options.FrameHeight, recorded.IntervalMilliseconds * 1000), File.ReadAllBytes(avi));
                Assert.Contains(stand.Requests, r => r.Route == "avi" && Uri.UnescapeDataString(r.Url).EndsWith("s=requestavi&cam=Entrance&file=" + scene.SceneFile));
            }
            finally
            {
                Environment.SetEnvironmentVariable("SL_SAVE_FILE", null);
                File.Delete(jpeg);
                File.Delete(avi);
            }
        }

        /// <summary>The file's bytes once the program has closed it.</summary>
        private static byte[] Saved(string path)
        {
            try
            {
                return File.Exists(path) ? File.ReadAllBytes(path) : null;
            }
            catch (IOException)
            {
                return null;
            }
        }

        /// <summary>Opens a new view of the cameras in its window (out of browser), as the Add command and its dialog do.</summary>
        private static ViewNode OpenView()
        {
            Ui.Run(() => Root.ViewsNode.AddCommand.Execute(null));
            var dialog = Global.Instance.OverlayGrid.Children.OfType<Grid>().Last(g => g.Children.OfType<AddViewDialog>().Any());
            Ui.Run(() => ((Button)dialog.FindName("Ok")).RaiseClick());
            var view = Root.ViewsNode.Children.Last();
            Assert.NotNull(view.Window);
            return view;
        }

        [Fact]
        public void LiveFramesAreKeptForReplayInAViewWindowWhoseTimelineFollowsSeeksAndPlaysAtItsSpeed()
        {
            var stand = host.NewStandIn();
            var server = host.Start(stand);
            var entrance = ServerTests.Camera(server, "Entrance");
            var view = OpenView();
            var window = (ViewWindow)view.Window.Content;
            var timeline = (ReplayControl)window.FindName("Replay");
            var control = view.CameraViewControls.Single(c => c.Camera == entrance);
            var manager = Root.ReplayManager;

            // The live frames are kept; the view and its timeline follow the manager's start and end (StartOrEndChanged).
            Assert.True(ServerTests.Wait(() => manager.EndTime - manager.StartTime >= TimeSpan.FromSeconds(2), 10));
            Assert.True(ServerTests.Wait(() => view.StartTime == manager.StartTime && view.EndTime == manager.EndTime && timeline.EndTime == manager.EndTime, 3));
            Assert.Equal(manager.StartTime, timeline.StartTime);
            Assert.True(manager.MemoryUsage > 0);
            Assert.NotEmpty(((PathGeometry)timeline.PathData).Figures);

            // Replay mode (a click on the window's replay bar) shows the kept frames.
            var bar = (FadeInTemplatedControl)window.FindName("CameraSelector");
            Ui.Run(() => bar.RaiseMouseLeftButtonDown(new MouseButtonEventArgs(new Point(1, 1))));
            Assert.True(view.ReplayMode);
            Assert.True(control.ReplayMode);
            Assert.True(ServerTests.Wait(() => view.LiveReplayText == "Replay" && Math.Abs(control.ReplayDistanceInSeconds) < 2, 3), view.LiveReplayText + " " + control.ReplayDistanceInSeconds);

            // Speed steps: twice or half as fast, from 1/128 to 128.
            Assert.Equal(4, view.ReplaySpeedRatio);
            for (int step = 0; step < 5; step++)
                Ui.Run(() => view.ReplayFasterCommand.Execute(null));
            Assert.Equal((128.0, false), (view.ReplaySpeedRatio, view.ReplayFasterCommand.CanExecute(null)));
            for (int step = 0; step < 14; step++)
                Ui.Run(() => view.ReplaySlowerCommand.Execute(null));
            Assert.Equal((1.0 / 128, false), (view.ReplaySpeedRatio, view.ReplaySlowerCommand.CanExecute(null)));
            for (int step = 0; step < 7; step++)
                Ui.Run(() => view.ReplayFasterCommand.Execute(null));
            Assert.Equal(1.0, view.ReplaySpeedRatio);

            // A click on the timeline seeks; the replay then runs at the speed (1 here) and the timeline follows.
            var track = (Grid)timeline.FindName("timelineGrid");
            Action<double> seek = x => Ui.Run(() =>
            {
                ((Grid)timeline.FindName("trackGrid")).Width = 300;
                track.RaiseMouseMove(new MouseEventArgs(new Point(x, 5)));
                track.RaiseMouseLeftButtonDown(new MouseButtonEventArgs(new Point(x, 5)));
                track.RaiseMouseLeftButtonUp(new MouseButtonEventArgs(new Point(x, 5)));
            });
            seek(0);
            var seekedAt = view.ReplayTime;
            Assert.Equal(view.StartTime, seekedAt);
            var clock = Stopwatch.StartNew();
            Ui.Pump(700);
            var played = view.ReplayTime - seekedAt;
            Assert.InRange(played.TotalMilliseconds, clock.ElapsedMilliseconds * 0.6, clock.ElapsedMilliseconds * 1.2 + 100);
            Assert.Equal(view.ReplayTime, timeline.CurrentTime);

            // Past the end (at 4 times the speed, faster than the live end moves on) the replay starts again from the start.
            Ui.Run(() => view.ReplayFasterCommand.Execute(null));
            Ui.Run(() => view.ReplayFasterCommand.Execute(null));
            seek(300);
            Assert.True(ServerTests.Wait(() => view.ReplayTime < view.EndTime - TimeSpan.FromSeconds(1), 2), view.ReplayTime.ToString("HH:mm:ss.fff") + " of " + view.StartTime.ToString("HH:mm:ss.fff") + " - " + view.EndTime.ToString("HH:mm:ss.fff"));
            Assert.InRange((view.ReplayTime - view.StartTime).TotalSeconds, 0, 1);

            // Leaving replay mode: live again.
            Ui.Run(() => bar.RaiseMouseLeftButtonDown(new MouseButtonEventArgs(new Point(1, 1))));
            Assert.False(view.ReplayMode);
            Assert.False(control.ReplayMode);
        }

        /// <summary>A frame stream of a given length that holds nothing.</summary>
        private sealed class LargeFrame : Stream
        {
            private readonly long length;
            public LargeFrame(long length) { this.length = length; }
            public bool Closed { get; private set; }
            public override bool CanRead => true;
            public override bool CanSeek => true;
            public override bool CanWrite => false;
            public override long Length => length;
            public override long Position { get; set; }
            public override void Flush() { }
            public override int Read(byte[] buffer, int offset, int count) => 0;
            public override long Seek(long offset, SeekOrigin origin) => Position = offset;
            public override void SetLength(long value) { }
            public override void Write(byte[] buffer, int offset, int count) { }
            protected override void Dispose(bool disposing) { Closed = true; base.Dispose(disposing); }
        }

        [Fact]
        public void TheReplayMemoryDropsTheOldestFramesPastItsLimit()
        {
            var stand = host.NewStandIn();
            var server = host.Start(stand);
            var garage = ServerTests.Camera(server, "Garage"); // sends no live frames
            var manager = Root.ReplayManager;
            var start = DateTime.Now.AddHours(-1);
            var frames = new[] { new LargeFrame(40 << 20), new LargeFrame(40 << 20), new LargeFrame(40 << 20) };

            Ui.Run(async () =>
            {
                await manager.AddReplayEntryAsync(garage, start, frames[0]);
                await manager.AddReplayEntryAsync(garage, start.AddSeconds(1), frames[1]);
            });
            Assert.Equal(start, manager.StartTime);
            Assert.True(manager.MemoryUsage >= 80 << 20);
            Ui.Run(() => manager.AddReplayEntryAsync(garage, start.AddSeconds(2), frames[2]));
            // Past 100 MB the oldest frame goes (and is closed); the next one is the start.
            Assert.Equal(new[] { true, false, false }, frames.Select(f => f.Closed));
            Assert.InRange(manager.MemoryUsage, 80L << 20, 100L << 20);
            Assert.Equal(start.AddSeconds(1), manager.StartTime);
        }

        [Fact]
        public void FramesKeptAtOnceAreAllCountedAndTheReplayStartAndEndAreToldOnlyWhenTheyChange()
        {
            var stand = host.NewStandIn();
            stand.Cameras.ForEach(c => c.Active = false); // no live frames
            var garage = ServerTests.Camera(host.Start(stand), "Garage");
            var manager = Root.ReplayManager;
            int told = 0;
            manager.StartOrEndChanged += (s, e) => told++;
            var start = DateTime.Now.AddHours(-1);

            Ui.Run(() => System.Threading.Tasks.Task.WhenAll(Enumerable.Range(0, 200).Select(i => manager.AddCachedImageStreamAsync(garage, start.AddMilliseconds(i), new MemoryStream(new byte[100])))));
            Assert.Equal(200 * 100, manager.MemoryUsage);
            Assert.Equal((start, start.AddMilliseconds(199)), (manager.StartTime, manager.EndTime));
            Assert.True(ServerTests.Wait(() => told == 1, 3));
            Ui.Pump(2500);
            Assert.Equal(1, told);
        }
    }
}
