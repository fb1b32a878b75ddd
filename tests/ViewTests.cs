using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using go1984Server;
using go1984Silverlight.Dialogs;
using go1984Silverlight.ViewModels;
using go1984Silverlight.ViewModels.Tree;
using go1984Silverlight.ViewModels.Tree.Views;
using go1984Silverlight.ViewModels.Tree.Views.View;
using go1984Silverlight.ViewModels.Tree.Views.View.ViewControls;
using weldavia.SL.Controls;
using weldavia.SL.Core;
using Xunit;
using ViewControl = go1984Silverlight.ViewModels.Tree.Views.View.ViewControls.ViewControl;

namespace go1984Silverlight.Tests
{
    /// <summary>The view jobs (issue 8), through the program's classes against the server stand-in.</summary>
    public sealed class ViewTests : IDisposable
    {
        private readonly ServerTests host = new ServerTests();

        private readonly List<string> folders = new List<string>();

        public void Dispose()
        {
            host.Dispose();
            foreach (var folder in folders)
                System.IO.Directory.Delete(folder, true);
        }

        private static Go1984Node Root => Model.Instance.Root;

        /// <summary>The add-view dialog of the parent's add command, named, titled and confirmed as the user does.</summary>
        private static ViewNode AddView(ViewsNode parent, string name)
        {
            int before = parent.Children.Count;
            Ui.Run(() => parent.AddCommand.Execute(null));
            var box = ServerTests.Overlay<AddViewDialog>();
            Ui.Run(() =>
            {
                var dialog = box.Children.OfType<AddViewDialog>().Single();
                ((TextBox)dialog.FindName("PtzTextBox")).Text = name;
                ((TextBox)dialog.FindName("CameraTextBox")).Text = name; // the window's title
                ((Button)box.FindName("Ok")).RaiseClick();
            });
            Assert.True(ServerTests.Wait(() => parent.Children.Count == before + 1, 5));
            return parent.Children.Last();
        }

        private static void Answer<T>(string field, string text, string button = "Ok") where T : FrameworkElement
        {
            var box = ServerTests.Overlay<T>();
            Assert.NotNull(box);
            Ui.Run(() =>
            {
                ((TextBox)box.Children.OfType<T>().Single().FindName(field)).Text = text;
                ((Button)box.FindName(button)).RaiseClick();
            });
        }

        private static IEnumerable<(AdornableControl Cell, T Control)> Controls<T>(ViewNode view) where T : class
        {
            return view.AdornableContainer.AdornableControls.Where(a => a.Content is T).Select(a => (a, (T)a.Content));
        }

        [Fact]
        public void CreatingAViewFillsEachCellOfTheChosenLayoutWithACameraAndFoldersAndDeleteFollowTheTree()
        {
            var stand = host.NewStandIn();
            host.Start(stand);
            var views = Root.ViewsNode;
            // On the first start the gateway's server got a view with one camera per cell of the layout for four cameras.
            Assert.Equal(new[] { "New View" }, views.Children.Select(v => v.Text));
            Assert.Equal(new[] { (0d, 0d, "1"), (384d, 0d, "2"), (0d, 288d, "3"), (384d, 288d, "4") },
                Controls<CameraViewControl>(views.Children[0]).Select(c => (c.Cell.Left, c.Cell.Top, c.Control.CameraID)));

            // The dialog preselects the layout with a cell per camera; the user picks another layout and resolution.
            Ui.Run(() => views.AddCommand.Execute(null));
            var box = ServerTests.Overlay<AddViewDialog>();
            var dialog = box.Children.OfType<AddViewDialog>().Single();
            Assert.Equal(4, ((KeyValuePair<Grid, List<GridRect>>)((ListBox)dialog.FindName("CameraListBox")).SelectedItem).Value.Count);
            Assert.Equal("4:3 768x576", ((ComboBox)dialog.FindName("ResolutionComboBox")).SelectedItem);
            Ui.Run(() =>
            {
                ((TextBox)dialog.FindName("PtzTextBox")).Text = "Yard";
                ((TextBox)dialog.FindName("CameraTextBox")).Text = "Yard and gate";
                ((TextBox)dialog.FindName("ColumnCountTextBox")).Text = "50";
                ((TextBox)dialog.FindName("DescriptionTextBox")).Text = "60";
                var resolutions = (ComboBox)dialog.FindName("ResolutionComboBox");
                resolutions.SelectedItem = resolutions.ItemsSource.Cast<string>().Single(r => r == "16:9 1280x720");
                // One big cell and five small ones: more cells than cameras.
                var layouts = (ListBox)dialog.FindName("CameraListBox");
                layouts.SelectedItem = layouts.ItemsSource.Cast<KeyValuePair<Grid, List<GridRect>>>().First(l => l.Value.Count == 6 && l.Value[0].w == 2);
                ((Button)box.FindName("Ok")).RaiseClick();
            });
            Assert.True(ServerTests.Wait(() => views.Children.Count == 2, 5));
            var yard = views.Children[1];
            Assert.Equal(("Yard", "Yard and gate", 1280d, 720d, 50d, 60d), (yard.Text, yard.Title, yard.Width, yard.Height, yard.Left, yard.Top));
            // Cells: the layout's 3x3 grid scaled to 1280x720; the four cameras in turn, then from the first again.
            Func<int, int, int, int, string, (double, double, double, double, string)> cell = (x, y, w, h, camera) => ((double)x / 3 * 1280, (double)y / 3 * 720, (double)w / 3 * 1280, (double)h / 3 * 720, camera);
            Assert.Equal(new[]
            {
                cell(0, 0, 2, 2, "1"), cell(2, 0, 1, 1, "2"), cell(2, 1, 1, 1, "3"), cell(0, 2, 1, 1, "4"), cell(1, 2, 1, 1, "1"), cell(2, 2, 1, 1, "2"),
            }, Controls<CameraViewControl>(yard).Select(c => (c.Cell.Left, c.Cell.Top, c.Cell.Width, c.Cell.Height, c.Control.CameraID)));

            // A folder, and a view in it.
            Ui.Run(() => views.AddFolderCommand.Execute(null));
            var folder = Assert.Single(views.Folders);
            Assert.Equal("New Folder", folder.Text);
            var gate = AddView(folder, "Gate");
            Assert.Same(folder, gate.MasterParent);

            // Delete, from the menu of the view's tree item; the gateway keeps what is left.
            var delete = yard.MenuItems.Single(m => (string)m.Header == "Delete Selected Item").Command;
            Ui.Run(() => ServerTests.Menu(ServerTests.Name(ServerTests.TreeItem(Root.TreeView, yard)), delete).RaiseClick());
            Assert.Equal(new[] { "New View" }, views.Children.Select(v => v.Text));
            Assert.True(ServerTests.Wait(() => stand.Settings != null && stand.Settings.Contains("text=\"Gate\"") && !stand.Settings.Contains("text=\"Yard\""), 5));
        }

        [Fact]
        public void ANameAlreadyTakenIsMadeUniqueForANewViewAndRefusedOnRename()
        {
            var stand = host.NewStandIn();
            host.Start(stand);
            var views = Root.ViewsNode;
            // The dialog proposes "New View" made unique; the user keeps it.
            Ui.Run(() => views.AddCommand.Execute(null));
            Answer<AddViewDialog>("CameraTextBox", "second");
            Assert.True(ServerTests.Wait(() => views.Children.Count == 2, 5));
            var second = views.Children[1];
            Assert.Equal("New View_1", second.Text);

            // Renaming it to the other view's name is refused with a message and asked again.
            int shown = MessageBox.Shown.Count;
            Ui.Run(() => second.RenameCommand.Execute(null));
            Answer<InputBoxDialog>("InputTextBox", "New View");
            Assert.True(ServerTests.Wait(() => ServerTests.Overlay<InputBoxDialog>() != null, 5));
            Assert.Equal("New View exists already.", MessageBox.Shown.Skip(shown).Single());
            Answer<InputBoxDialog>("InputTextBox", "Front");
            Assert.True(ServerTests.Wait(() => second.Text == "Front", 5));
            Assert.Null(ServerTests.Overlay<InputBoxDialog>());
            Assert.Equal(new[] { "New View", "Front" }, views.Children.Select(v => v.Text));
        }

        [Fact]
        public void EditingAViewAddsEachTaggedControlTypeAndTheDetailSelectsAlignsMovesAndDeletesThem()
        {
            var stand = host.NewStandIn();
            host.Start(stand);
            var view = Root.ViewsNode.Children.Single();
            Assert.Equal(new[] { "Button", "Camera", "Image", "Ptz Control", "Ptz Presets", "Rectangle", "TextBlock" }, ViewNode.ViewControls.Keys.OrderBy(k => k));
            Assert.True(view.AddControlCommand.CanExecute(null)); // a new view is in edit mode
            var types = new Dictionary<string, Type>
            {
                { "Camera", typeof(CameraViewControl) }, { "Ptz Control", typeof(PtzViewControl) }, { "Ptz Presets", typeof(PresetViewControl) },
                { "Button", typeof(ButtonViewControl) }, { "Image", typeof(ImageViewControl) }, { "TextBlock", typeof(TextBlockViewControl) }, { "Rectangle", typeof(RectangleViewControl) },
            };
            foreach (var name in types.Keys)
                Ui.Run(() =>
                {
                    view.SelectedViewControl = name;
                    view.AddControlCommand.Execute(null);
                });
            // Each new control 160x80, each placed 10 further right and down than the one before; the last added is selected.
            var added = view.AdornableContainer.AdornableControls.Skip(4).ToArray();
            Assert.Equal(types.Values, added.Select(a => a.Content.GetType()));
            Assert.Equal(Enumerable.Range(1, 7).Select(i => (10d * i, 10d * i, 160d, 80d)), added.Select(a => (a.Left, a.Top, a.Width, a.Height)));
            Assert.Equal(new[] { added[6] }, view.AdornableContainer.AdornedControls);
            // The camera, PTZ and preset controls start with the first working camera.
            Assert.Equal(("1", "1", "1"), (((CameraViewControl)added[0].Content).CameraID, ((PtzViewControl)added[1].Content).CameraID, ((PresetViewControl)added[2].Content).CameraID));

            // In the view's detail: Escape unselects, Ctrl+drag selects the controls inside the area (the first four added).
            ViewDetail detail = null;
            ZoomGrid area = null;
            Ui.Run(() =>
            {
                detail = new ViewDetail { DataContext = view };
                area = (ZoomGrid)detail.FindName("ZoomArea");
                area.Width = view.Width;
                area.Height = view.Height;
                detail.RaiseKey(new System.Windows.Input.KeyEventArgs(System.Windows.Input.Key.Escape), true);
            });
            Assert.Empty(view.AdornableContainer.AdornedControls);
            System.Windows.Input.Keyboard.Modifiers = System.Windows.Input.ModifierKeys.Control;
            try
            {
                Ui.Run(() =>
                {
                    area.RaiseMouseLeftButtonDown(new System.Windows.Input.MouseButtonEventArgs(new Point(5, 5)));
                    area.RaiseMouseMove(new System.Windows.Input.MouseEventArgs(new Point(205, 125)));
                    area.RaiseMouseLeftButtonUp(new System.Windows.Input.MouseButtonEventArgs(new Point(205, 125)));
                });
            }
            finally
            {
                System.Windows.Input.Keyboard.Modifiers = System.Windows.Input.ModifierKeys.None;
            }
            Assert.Equal(added.Take(4), view.AdornableContainer.AdornedControls);

            // Align left and to the widest through the edit area's context menu, then move one by its centre handle.
            Ui.Run(() =>
            {
                ServerTests.Menu(area, view.AdornableContainer.ArrangeLeftCommand).RaiseClick();
                added[1].Width = 200;
                ServerTests.Menu(area, view.AdornableContainer.ArrangeWidthMaxCommand).RaiseClick();
            });
            Assert.Equal(new[] { (10d, 200d), (10d, 200d), (10d, 200d), (10d, 200d), (50d, 160d) }, added.Take(5).Select(a => (a.Left, a.Width)));
            Ui.Run(() =>
            {
                Assert.True(added[3].ApplyTemplate());
                ((System.Windows.Shapes.Rectangle)added[3].FindName("AdornerCenter")).RaiseMouseLeftButtonDown(new System.Windows.Input.MouseButtonEventArgs(new Point(0, 0)));
                added[3].RaiseMouseMove(new System.Windows.Input.MouseEventArgs(new Point(40, 60)));
                added[3].RaiseMouseLeftButtonUp(new System.Windows.Input.MouseButtonEventArgs(new Point(40, 60)));
            });
            Assert.Equal((50d, 100d), (added[3].Left, added[3].Top));

            // The Delete key deletes the selection; the gateway keeps the view as it is now.
            Ui.Run(() => detail.RaiseKey(new System.Windows.Input.KeyEventArgs(System.Windows.Input.Key.Delete), true));
            Assert.Equal(added.Skip(4), view.AdornableContainer.AdornableControls.Skip(4));
            Assert.True(ServerTests.Wait(() => stand.Settings != null && stand.Settings.Contains("TextBlockViewControl") && !stand.Settings.Contains("PtzViewControl"), 5));
        }

        [Fact]
        public void TheViewsPanelChoosesTheKindOfControlAndItsPropertyGridEditsTheSelectedControls()
        {
            var stand = host.NewStandIn();
            host.Start(stand);
            var view = Root.ViewsNode.Children.Single();
            var detail = ArchiveTests.Select<ViewDetail>(view);

            // The panel's list offers the tagged kinds; the picked one is what Add Control adds.
            var kinds = (ComboBox)detail.FindName("ViewControlComboBox");
            Assert.Equal(ViewNode.ViewControls.Keys, kinds.ItemsSource.Cast<string>());
            Ui.Run(() =>
            {
                kinds.SelectedItem = "TextBlock";
                view.AddControlCommand.Execute(null);
            });
            var text = Assert.IsType<TextBlockViewControl>(view.AdornableContainer.AdornableControls.Last().Content);

            // The new control is selected: the grid edits its text, font size and colour; a font size that is no number is refused.
            var panel = (FadeInTemplatedControl)detail.FindName("FadeInControl");
            Assert.Equal((200d, true), (panel.Width, panel.Pinned)); // the root's
            var grid = (PropertyGrid)detail.FindName("PropertyGrid");
            Ui.Run(() =>
            {
                Editor<TextBox>(grid, "TextRemanentProperty").Text = "Gate 1";
                Editor<TextBox>(grid, "FontSizeRemanentProperty").Text = "20";
                Editor<ComboBox>(grid, "ForegroundRemanentProperty").SelectedItem = "Red";
            });
            var shown = (TextBlock)text.FindName("TextBlock");
            Assert.Equal(("Gate 1", 20d, Colors.Red), (shown.Text, shown.FontSize, ((SolidColorBrush)shown.Foreground).Color));
            Ui.Run(() => Editor<TextBox>(grid, "FontSizeRemanentProperty").Text = "big");
            Assert.Equal((20d, 20d), (text.FontSize, shown.FontSize));

            // A rectangle gets a blue fill.
            Ui.Run(() =>
            {
                kinds.SelectedItem = "Rectangle";
                view.AddControlCommand.Execute(null);
                Editor<ComboBox>(grid, "Fill").SelectedItem = "Blue";
            });
            var rectangle = Assert.IsType<RectangleViewControl>(view.AdornableContainer.AdornableControls.Last().Content);
            Assert.Equal(Colors.Blue, ((SolidColorBrush)((System.Windows.Shapes.Rectangle)rectangle.FindName("Shape")).Fill).Color);

            // Two new text controls, both selected: the grid edits both.
            Ui.Run(() =>
            {
                kinds.SelectedItem = "TextBlock";
                view.AddControlCommand.Execute(null);
                view.AddControlCommand.Execute(null);
                view.AdornableContainer.AdornableControls.Reverse().ElementAt(1).IsAdorned = true;
            });
            var both = view.AdornableContainer.SelectedObjects.Cast<TextBlockViewControl>().ToArray();
            Assert.Equal(2, both.Length);
            Ui.Run(() => Editor<TextBox>(grid, "TextRemanentProperty").Text = "Gate 2");
            Assert.Equal(new[] { "Gate 2", "Gate 2" }, both.Select(t => t.Text));
        }

        [Fact]
        public void WithNothingSelectedThePanelEditsTheViewsTitleAndBackgroundWhoseOpacityAndVisibilityThePreviewsFollow()
        {
            var stand = host.NewStandIn();
            host.Start(stand);
            var view = Root.ViewsNode.Children.Single();
            var detail = ArchiveTests.Select<ViewDetail>(view);
            var grid = (PropertyGrid)detail.FindName("PropertyGrid");
            var previews = new[] { (Image)detail.FindName("PreviewImage"), (Image)((ViewWindow)view.Window.Content).FindName("PreviewImage") };
            Assert.Empty(view.AdornableContainer.SelectedObjects);
            try
            {
                PickedFile(stand, "Night.jpg");
                Ui.Run(() =>
                {
                    Editor<TextBox>(grid, "ViewNodeTitleRemanentProperty").Text = "Lobby";
                    Editor<PropertyEditorButton>(grid, "ViewNodeBackgroundImageNameRemanentProperty").RaiseClick(); // its upload dialog
                    Editor<TextBox>(grid, "BackgroundOpacity").Text = "0.5";
                });
            }
            finally
            {
                Environment.SetEnvironmentVariable("SL_OPEN_FILE", null);
            }
            Assert.Equal(("Lobby", "Night.jpg"), (view.Title, view.BackgroundImageName));
            Assert.True(ServerTests.Wait(() => stand.Images.ContainsKey("Resources/DayViewImages/Night.jpg"), 5));
            Assert.All(previews, preview => Assert.Equal(((ImageSource)view.BackgroundImage, 0.5, Visibility.Visible), (preview.Source, preview.Opacity, preview.Visibility)));

            // Turned off, the background hides.
            Ui.Run(() => Editor<CheckBox>(grid, "BackgroundVisible").IsChecked = false);
            Assert.All(previews, preview => Assert.Equal(Visibility.Collapsed, preview.Visibility));
        }

        /// <summary>The editor in the property grid's row of the named property.</summary>
        private static T Editor<T>(PropertyGrid grid, string name) where T : FrameworkElement
        {
            var rows = ((Grid)grid.FindName("LayoutGrid")).Children.OfType<FrameworkElement>().ToArray();
            int row = Grid.GetRow(rows.OfType<PropertyLabel>().Single(l => l.Text == name));
            var value = rows.Single(e => Grid.GetRow(e) == row && Grid.GetColumn(e) == 2);
            var cell = value as PropertyValue ?? ((Grid)value).Children.OfType<PropertyValue>().Single(); // several objects: with an edit button
            return ((Grid)cell.Content).Children.OfType<T>().Single();
        }

        internal static T AddControl<T>(ViewNode view, string name) where T : ViewControl
        {
            Ui.Run(() =>
            {
                view.SelectedViewControl = name;
                view.AddControlCommand.Execute(null);
            });
            return (T)view.AdornableContainer.AdornableControls.Last().Content;
        }

        /// <summary>A JPEG of the stand-in's kind in a file, as the user's open-file dialog picks it.</summary>
        private (string Path, byte[] Bytes) PickedFile(Go1984Server stand, string name)
        {
            var bytes = FrameMaker.Make(stand.Cameras[0], DateTime.Now, 64, 48);
            string folder = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "views-" + Guid.NewGuid().ToString("N"));
            folders.Add(folder);
            string path = System.IO.Path.Combine(folder, name);
            System.IO.Directory.CreateDirectory(folder);
            System.IO.File.WriteAllBytes(path, bytes);
            Environment.SetEnvironmentVariable("SL_OPEN_FILE", path);
            return (path, bytes);
        }

        [Fact]
        public void ButtonRunsTheNamedCommandAndImagesAndTheBackgroundGoUpToTheServerAndTheBackgroundComesBackAfterARestart()
        {
            var stand = host.NewStandIn();
            var server = host.Start(stand);
            var view = Root.ViewsNode.Children.Single();

            // Button: its command property's dialog shows the model's tree by name and lists the public commands; the user picks
            // the server's Disconnect.
            var button = AddControl<ButtonViewControl>(view, "Button");
            Ui.Run(() => { button.DelegateCommandPathRemanentProperty.PropertyDialog(); });
            var box = ServerTests.Overlay<DelegateCommandSelectorControl>();
            var serverItem = ServerTests.TreeItem((TreeView)box.Children.OfType<DelegateCommandSelectorControl>().Single().FindName("CameraTreeViewControl"), server);
            Assert.IsType<UserControls.DelegateCommandSelectorTreeItemControl>(VisualTreeHelper.GetChild(serverItem, 0));
            Assert.Equal(server.ChildrenAndFolders.Select(n => n.Text), ServerTests.TreeItems(serverItem).Select(i => ServerTests.Name(i).Text));
            Ui.Run(() =>
            {
                var commands = (ListBox)box.Children.OfType<DelegateCommandSelectorControl>().Single().FindName("CameraSelectedListBox");
                commands.SelectedItem = commands.ItemsSource.Cast<string>().Single(c => c == "go1984/Servers/127.0.0.1/Disconnect");
                ((Button)box.FindName("Ok")).RaiseClick();
            });
            Assert.Equal(("go1984/Servers/127.0.0.1/Disconnect", "Disconnect"), (button.DelegateCommandPath, ((Button)button.FindName("CommandButton")).Content));
            Assert.Single(stand.Sessions);
            Ui.Run(() => ((Button)button.FindName("CommandButton")).RaiseClick());
            Assert.True(ServerTests.Wait(() => stand.Sessions.Count == 0 && !server.IsConnected, 5));

            // Image: its name's editor uploads the picked file to the server and shows it.
            try
            {
                var logo = PickedFile(stand, "Logo.JPG");
                var image = AddControl<ImageViewControl>(view, "Image");
                Ui.Run(() => image.ImageNameRemanentProperty.CallPropertyEditor(null));
                Assert.True(ServerTests.Wait(() => stand.Images.ContainsKey("Images/logo.jpg") && image.ImageNameRemanentProperty.Value == "logo.jpg", 5));
                Assert.Equal(logo.Bytes, stand.Images["Images/logo.jpg"]);
                Assert.Equal(64, ((System.Windows.Media.Imaging.BitmapSource)((Image)image.FindName("image")).Source).PixelWidth);
                // A second image control offers the uploaded name in its list and shows the same picture.
                var second = AddControl<ImageViewControl>(view, "Image");
                Ui.Run(() =>
                {
                    var names = (ComboBox)second.ImageNameRemanentProperty.GetCustomInplacePropertyEditor();
                    names.SelectedItem = names.ItemsSource.Cast<string>().Single(n => n == "logo.jpg");
                });
                Assert.Equal("logo.jpg", second.ImageNameRemanentProperty.Value);
                Assert.Same(image.Image, second.Image);

                // The view's background: uploaded under the server's resources, shown and named.
                var back = PickedFile(stand, "Night.jpg");
                Ui.Run(() => view.BackgroundImageNameRemanentProperty.CallPropertyEditor(null));
                Assert.True(ServerTests.Wait(() => stand.Images.ContainsKey("Resources/DayViewImages/Night.jpg"), 5));
                Assert.Equal(back.Bytes, stand.Images["Resources/DayViewImages/Night.jpg"]);
                Assert.Equal(("Night.jpg", 64), (view.BackgroundImageName, view.BackgroundImage.PixelWidth));
                // The view's detail, with the view's stretch, and its own window show it.
                Ui.Run(() => view.BackgroundStretch = Stretch.Fill);
                var preview = (Image)ArchiveTests.Select<ViewDetail>(view).FindName("PreviewImage");
                Assert.Equal(((ImageSource)view.BackgroundImage, Stretch.Fill), (preview.Source, preview.Stretch));
                Assert.Same(view.BackgroundImage, ((Image)((ViewWindow)view.Window.Content).FindName("PreviewImage")).Source);
            }
            finally
            {
                Environment.SetEnvironmentVariable("SL_OPEN_FILE", null);
            }

            // After a restart the loaded view downloads its saved background and shows it again.
            bool exited = false;
            Application.Current.Exit += (sender, e) => exited = true;
            Ui.Run(() => Root.ExitCommand.Execute(null));
            Assert.True(ServerTests.Wait(() => exited, 5));
            host.Start(stand, false);
            var loaded = Root.ViewsNode.Children.Single();
            Assert.True(ServerTests.Wait(() => loaded.BackgroundImage != null, 5));
            Assert.Contains(stand.Requests, r => r.Url.Contains("/servers/list/Resources/DayViewImages/Night.jpg.srslt"));
            Assert.Equal(64, loaded.BackgroundImage.PixelWidth);
            Assert.Same(loaded.BackgroundImage, ((Image)ArchiveTests.Select<ViewDetail>(loaded).FindName("PreviewImage")).Source);
        }

        [Fact]
        public void ViewsAreSavedAtTheGatewayWithEveryControlAndItsPropertiesAndComeBackAfterARestart()
        {
            var stand = host.NewStandIn();
            host.Start(stand);
            var view = Root.ViewsNode.Children.Single();
            try
            {
                PickedFile(stand, "logo.jpg");
                Ui.Run(() =>
                {
                    view.Title = "Front door";
                    view.AllowReplayMode = false;
                    view.BackgroundOpacity = 0.5;
                });
                var camera = AddControl<CameraViewControl>(view, "Camera");
                var ptz = AddControl<PtzViewControl>(view, "Ptz Control");
                var presets = AddControl<PresetViewControl>(view, "Ptz Presets");
                var buttonControl = AddControl<ButtonViewControl>(view, "Button");
                var image = AddControl<ImageViewControl>(view, "Image");
                var text = AddControl<TextBlockViewControl>(view, "TextBlock");
                var rectangle = AddControl<RectangleViewControl>(view, "Rectangle");
                // Each camera control's dialog opens on its first camera; OK takes the camera selected, Cancel keeps it.
                foreach (var cameraID in new[] { camera.CameraIDRemanentProperty, ptz.CameraIDRemanentProperty, presets.CameraIDRemanentProperty })
                {
                    Assert.Equal("Entrance", ServerTests.PickCamera(cameraID, "Yard PTZ").Text);
                    Assert.Equal("Yard PTZ", ServerTests.PickCamera(cameraID, "Garage", "Cancel").Text);
                }
                Assert.Equal(("2", "2", "2"), (camera.CameraID, ptz.CameraID, presets.CameraID));
                Assert.True(ServerTests.Wait(() => camera.Camera.FullBitmap != null && ((Image)camera.FindName("dimmImage")).Source == camera.Camera.FullBitmap, 5));
                Ui.Run(() =>
                {
                    camera.Stretch = System.Windows.Media.Stretch.Fill;
                    camera.DimmMode = false;
                    buttonControl.DelegateCommandPath = "go1984/Servers/127.0.0.1/Disconnect";
                    image.ImageNameRemanentProperty.CallPropertyEditor(null);
                    text.Text = "Gate 1";
                    text.FontSize = 20;
                    text.Foreground = WpfColorsEnum.Red;
                    text.TextAlignment = TextAlignment.Left;
                    rectangle.Fill = WpfColorsEnum.Blue;
                    rectangle.StrokeThickness = 3;
                    rectangle.Opacity = 0.25;
                });
                Assert.True(ServerTests.Wait(() => image.ImageNameRemanentProperty.Value == "logo.jpg", 5));
            }
            finally
            {
                Environment.SetEnvironmentVariable("SL_OPEN_FILE", null);
            }
            var button = (ButtonViewControl)view.AdornableContainer.AdornableControls.ElementAt(7).Content;
            var cells = view.AdornableContainer.AdornableControls.Select(a => (a.Content.GetType(), a.Left, a.Top, a.Width, a.Height)).ToArray();
            // The button disconnects the server; edited properties are posted when the program exits.
            Ui.Run(() => ((Button)button.FindName("CommandButton")).RaiseClick());
            Assert.True(ServerTests.Wait(() => stand.Sessions.Count == 0, 5));
            bool exited = false;
            Application.Current.Exit += (sender, e) => exited = true;
            Ui.Run(() => Root.ExitCommand.Execute(null));
            Assert.True(ServerTests.Wait(() => exited, 5));
            Assert.Contains("Gate 1", stand.Settings);

            // A restart of the program loads the view from the gateway: its controls where they were, each with its properties;
            // once the user connects the server, the camera controls have their cameras.
            var server = host.Start(stand, false);
            Ui.Run(() => server.ConnectCommand.Execute(null));
            Assert.True(ServerTests.Wait(() => server.IsConnected && server.Cameras.Children.Count == 4, 5));
            var loaded = Root.ViewsNode.Children.Single();
            Assert.NotSame(view, loaded);
            Assert.Equal(("New View", "Front door", false, 0.5), (loaded.Text, loaded.Title, loaded.AllowReplayMode, loaded.BackgroundOpacity));
            Assert.Equal(cells, loaded.AdornableContainer.AdornableControls.Select(a => (a.Content.GetType(), a.Left, a.Top, a.Width, a.Height)));
            var controls = loaded.AdornableContainer.AdornableControls.Skip(4).Select(a => a.Content).ToArray();
            var c = (CameraViewControl)controls[0];
            Assert.Equal(("2", System.Windows.Media.Stretch.Fill, false), (c.CameraID, c.Stretch, c.DimmMode));
            Assert.Same(ServerTests.Camera(server, "Yard PTZ"), c.Camera);
            Assert.Same(c.Camera, ((PtzViewControl)controls[1]).Camera);
            Assert.Same(c.Camera, ((PresetViewControl)controls[2]).Camera);
            var b = (ButtonViewControl)controls[3];
            Assert.Equal(("Disconnect", "go1984/Servers/127.0.0.1/Disconnect"), (b.Text, b.DelegateCommandPath));
            Assert.Same(server.DisconnectCommand, b.DelegateCommand);
            var i = (ImageViewControl)controls[4];
            Assert.Equal("logo.jpg", i.ImageNameRemanentProperty.Value);
            Assert.True(ServerTests.Wait(() => i.Image != null, 5)); // downloaded from the gateway
            Assert.Equal(64, i.Image.PixelWidth);
            var t = (TextBlockViewControl)controls[5];
            Assert.Equal(("Gate 1", 20d, WpfColorsEnum.Red, TextAlignment.Left), (t.Text, t.FontSize, t.Foreground, t.TextAlignment));
            var r = (RectangleViewControl)controls[6];
            Assert.Equal((WpfColorsEnum.Blue, 3d, 0.25), (r.Fill, r.StrokeThickness, r.Opacity));
        }

        [Fact]
        public void AControlTypeTheProgramDoesNotKnowIsReportedAndItsCellStaysEmpty()
        {
            var stand = host.NewStandIn();
            host.Start(stand);
            Assert.True(ServerTests.Wait(() => stand.Settings != null && stand.Settings.Contains("CameraViewControl"), 5));
            // The gateway's settings name a control type this program lacks (as a newer program may save it).
            stand.Settings = stand.Settings.Replace("ContentType=\"CameraViewControl\" LocX=\"384\" LocY=\"0\"", "ContentType=\"ClockViewControl\" LocX=\"384\" LocY=\"0\"");
            int shown = MessageBox.Shown.Count;
            host.Start(stand, false);
            var view = Root.ViewsNode.Children.Single();
            Assert.Equal("AdornableControl.LoadFrom: The given key 'ClockViewControl' was not present in the dictionary.", MessageBox.Shown.Skip(shown).Single());
            // The other controls load; the cell of the unknown one keeps its place, without content.
            Assert.Equal(new[] { (0d, 0d, "1"), (384d, 0d, null), (0d, 288d, "3"), (384d, 288d, "4") },
                view.AdornableContainer.AdornableControls.Select(a => (a.Left, a.Top, (a.Content as CameraViewControl)?.CameraID)));
        }

        [Fact]
        public void CopyPutsTheViewsXmlOnTheClipboardAndOutOfBrowserAViewOpensInItsOwnWindow()
        {
            var stand = host.NewStandIn();
            host.Start(stand);
            var view = Root.ViewsNode.Children.Single();

            // Copy: the view's own element, marked with the program's version, on the clipboard.
            Ui.Run(() => view.CopyCommand.Execute(null));
            var copied = System.Xml.Linq.XElement.Parse(Clipboard.GetText());
            Assert.Equal(("ViewControl", Global.Instance.Version, "ViewNode"), (copied.Name.LocalName, (string)copied.Attribute("Type"), (string)copied.Attribute("NodeName")));
            var element = copied.Element("ViewNode");
            Assert.Equal(("New View", 4), ((string)element.Attribute("text"), element.Descendants("Item").Count(i => (string)i.Attribute("ContentType") == "CameraViewControl")));
            // A copied view is no set of controls: the paste of the view's edit area (its detail's context menu) refuses it.
            var second = AddView(Root.ViewsNode, "Second");
            int shown = MessageBox.Shown.Count;
            var area = (ZoomGrid)ArchiveTests.Select<ViewDetail>(second).FindName("ZoomArea");
            Ui.Run(() => ServerTests.Menu(area, second.AdornableContainer.PasteCommand).RaiseClick());
            Assert.Equal("Kopiervorlage kann nicht in diesem Fenster eingefügt werden.", MessageBox.Shown.Skip(shown).Single());
            // Controls copied from the first view's edit area paste into the other view, selected.
            Assert.Same(area, ArchiveTests.Select<ViewDetail>(view).FindName("ZoomArea"));
            Ui.Run(() =>
            {
                view.AdornableContainer.SelectAllCommand.Execute(null);
                ServerTests.Menu(area, view.AdornableContainer.CopyCommand).RaiseClick();
            });
            ArchiveTests.Select<ViewDetail>(second);
            Ui.Run(() => ServerTests.Menu(area, second.AdornableContainer.PasteCommand).RaiseClick());
            Assert.Equal(8, second.AdornableContainer.AdornableControls.Count());
            Assert.Equal(new[] { "1", "2", "3", "4" }, second.AdornableContainer.AdornedControls.Select(a => ((CameraViewControl)a.Content).CameraID));

            // Out of browser a new view opens in its own window, with the view's size, place and title; the
            // window shows copies of the controls it had then, not in edit mode.
            var window = second.Window;
            Assert.NotNull(window);
            Assert.True(window.IsVisible);
            Assert.Equal(("Second", 768d, 576d, 0d, 0d, false, WindowStyle.None), (window.Title, window.Width, window.Height, window.Left, window.Top, window.TopMost, window.WindowStyle));
            var content = Assert.IsType<ViewWindow>(window.Content);
            Assert.Same(second, content.DataContext);
            Assert.False(second.WindowAdornableContainer.EditMode);
            Assert.Equal(second.AdornableContainer.AdornableControls.Take(4).Select(a => (a.Left, a.Top, ((CameraViewControl)a.Content).CameraID)),
                second.WindowAdornableContainer.AdornableControls.Select(a => (a.Left, a.Top, ((CameraViewControl)a.Content).CameraID)));
            Assert.All(second.CameraViewControls, c => Assert.Same(second, c.ViewNode));
            Assert.False(second.ShowWindowCommand.CanExecute(null));

            // Closing it from the window's context menu; a double click on the view's tree item opens it again.
            Ui.Run(() => ServerTests.Menu((FrameworkElement)content.FindName("ZoomContainer"), second.CloseWindowCommand).RaiseClick());
            Assert.Null(second.Window);
            Assert.False(window.IsVisible);
            Assert.True(second.ShowWindowCommand.CanExecute(null));
            ServerTests.DoubleClick(ServerTests.Name(ServerTests.TreeItem(Root.TreeView, second)), new Point(1, 1));
            Assert.True(second.Window.IsVisible);
        }

        [Fact]
        public void ACameraControlShowsItsCamerasLiveFramesAndInReplayModeTheReplayManagersFrames()
        {
            var stand = host.NewStandIn();
            host.Start(stand);
            var view = Root.ViewsNode.Children.Single();
            var controls = view.CameraViewControls.ToArray();
            Assert.Equal(new[] { "Entrance", "Yard PTZ", "Garage", "Storage" }, controls.Select(c => c.Camera.Text));
            Func<CameraViewControl, string, System.Windows.Media.ImageSource> shown = (control, name) => ((Image)control.FindName(name)).Source;

            // Live: each control's image is its camera's latest frame.
            var entrance = controls[0];
            Assert.True(ServerTests.Wait(() => entrance.Camera.FullBitmap != null, 5));
            var frame = entrance.Camera.FullBitmap;
            Assert.True(ServerTests.Wait(() => entrance.Camera.FullBitmap != frame, 5));
            Assert.Same(entrance.Camera.FullBitmap, shown(entrance, "dimmImage"));

            // Replay: the view's window switches its controls to replay; each shows the kept frame nearest the replay time.
            Assert.True(ServerTests.Wait(() => view.EndTime - view.StartTime > TimeSpan.FromSeconds(2), 10));
            Ui.Run(() => ((FrameworkElement)((ViewWindow)view.Window.Content).FindName("CameraSelector")).RaiseMouseLeftButtonDown(new System.Windows.Input.MouseButtonEventArgs(new Point(1, 1))));
            Assert.True(view.ReplayMode);
            Assert.All(controls, c => Assert.True(c.ReplayMode));
            Assert.True(ServerTests.Wait(() => view.ReplayTime >= view.StartTime && controls[1].ReplayBitmap != null, 5));
            Assert.All(controls.Take(2), c => Assert.InRange(c.ReplayDistanceInSeconds, -10, 10)); // "nearby", as the view's replay zoom counts it
            Assert.Same(controls[1].ReplayBitmap, shown(controls[1], "replayImage"));
            Assert.Null(controls[3].ReplayBitmap); // Storage is inactive: nothing kept
            // The replayed frame is the camera's picture: the stand-in's colour of the camera, shaded by 7/8.
            var yard = controls[1];
            Func<int> pixel = () => yard.ReplayBitmap.Pixels[60 * yard.ReplayBitmap.PixelWidth + 300];
            Assert.True(ServerTests.Wait(() => pixel() != 0, 5));
            var rgb = stand.FindCamera("Yard PTZ").Color;
            Assert.All(new[] { (pixel() >> 16) & 255, (pixel() >> 8) & 255, pixel() & 255 }.Zip(rgb, (got, colour) => (got, colour)),
                p => Assert.InRange(p.got, p.colour * 7 / 8 - 12, p.colour * 7 / 8 + 12));
            Ui.Run(() => view.ReplayMode = false);
            Assert.All(controls, c => Assert.False(c.ReplayMode));
        }
    }
}
