// Stand-in for Silverlight 5's System.Windows.Controls (with .Primitives and the SDK/toolkit
// controls the project names): the controls' values, children and events are kept; a control's
// default template (its Style in its assembly's Themes/generic.xaml) is built when it is loaded
// or ApplyTemplate is called, so that GetTemplateChild finds the named parts; an ItemsControl
// builds an element per item of its ItemsSource from its ItemTemplate (a TreeView a TreeViewItem, nested
// through a HierarchicalDataTemplate; a menu takes its MenuItems as they are). Nothing is laid out or drawn.
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Markup;
using System.Windows.Media;

namespace System.Windows.Controls
{
    public class Control : FrameworkElement
    {
        public static readonly DependencyProperty IsEnabledProperty = DependencyProperty.Register("IsEnabled", typeof(bool), typeof(Control), new PropertyMetadata(true, OnIsEnabledChanged));

        private Dictionary<string, object> templateNames;

        public ControlTemplate Template { get; set; }
        protected object DefaultStyleKey { get; set; }
        internal FrameworkElement TemplateRoot { get; private set; }
        public bool IsEnabled { get { return (bool)GetValue(IsEnabledProperty); } set { SetValue(IsEnabledProperty, value); } }
        public bool IsTabStop { get; set; } = true;
        public int TabIndex { get; set; }
        public Brush Background { get; set; }
        public Brush Foreground { get; set; }
        public Brush BorderBrush { get; set; }
        public Thickness BorderThickness { get; set; }
        public Thickness Padding { get; set; }
        public double FontSize { get; set; } = 11;
        public FontFamily FontFamily { get; set; }
        public FontWeight FontWeight { get; set; }
        public HorizontalAlignment HorizontalContentAlignment { get; set; }
        public VerticalAlignment VerticalContentAlignment { get; set; }

        public event DependencyPropertyChangedEventHandler IsEnabledChanged;

        private static void OnIsEnabledChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
            => ((Control)d).IsEnabledChanged?.Invoke(d, e);

        public bool Focus()
        {
            FocusManager.SetFocusedElement(this);
            return true;
        }

        public bool ApplyTemplate()
        {
            if (TemplateRoot != null)
                return false;
            ControlTemplate template = Template ?? FindDefaultTemplate();
            if (template == null)
                return false;
            templateNames = new Dictionary<string, object>();
            var bindings = new List<Tuple<object, Reflection.PropertyInfo, string>>();
            TemplateRoot = template.Build(templateNames, bindings) as FrameworkElement;
            if (TemplateRoot == null)
                return false;
            foreach (var binding in bindings)
            {
                var source = GetType().GetProperty(binding.Item3);
                Action update = () => binding.Item2.SetValue(binding.Item1, source.GetValue(this));
                update();
                ValueChanged += dp => { if (dp.Name == binding.Item3) update(); };
            }
            TemplateRoot.NameScope = templateNames;
            Attach(TemplateRoot, this);
            OnApplyTemplate();
            return true;
        }

        private ControlTemplate FindDefaultTemplate()
        {
            var key = DefaultStyleKey as Type ?? GetType();
            if (key == null)
                return null;
            ResourceDictionary generic = XamlLoader.GenericTheme(key.Assembly);
            var style = generic == null ? null : generic.Values.OfType<Style>().FirstOrDefault(s => s.TargetType == key);
            for (; style != null; style = style.BasedOn)
            {
                var setter = style.Setters.OfType<Setter>().FirstOrDefault(s => s.PropertyName == "Template");
                if (setter != null)
                    return setter.Value as ControlTemplate;
            }
            return null;
        }

        public virtual void OnApplyTemplate() { }

        protected virtual void OnMouseLeftButtonUp(MouseButtonEventArgs e) { }

        protected virtual void OnLostMouseCapture(MouseEventArgs e) { }

        internal void RouteMouseLeftButtonUp(MouseButtonEventArgs e) => OnMouseLeftButtonUp(e);

        internal void RouteLostMouseCapture(MouseEventArgs e) => OnLostMouseCapture(e);

        protected DependencyObject GetTemplateChild(string childName)
        {
            object found = null;
            if (templateNames != null)
                templateNames.TryGetValue(childName, out found);
            return found as DependencyObject;
        }

        internal override IEnumerable<DependencyObject> LogicalChildren
            => TemplateRoot == null ? base.LogicalChildren : new DependencyObject[] { TemplateRoot };

        internal override void OnLoading() => ApplyTemplate();
    }

    public class ContentControl : Control
    {
        public static readonly DependencyProperty ContentProperty = DependencyProperty.Register("Content", typeof(object), typeof(ContentControl), new PropertyMetadata(OnContentChanged));

        public object Content { get { return GetValue(ContentProperty); } set { SetValue(ContentProperty, value); } }
        public DataTemplate ContentTemplate { get; set; }

        private static void OnContentChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (e.OldValue is UIElement)
                Detach((UIElement)e.OldValue);
            if (e.NewValue is UIElement)
                Attach((UIElement)e.NewValue, d);
            ((ContentControl)d).OnContentChanged(e.OldValue, e.NewValue);
        }

        protected virtual void OnContentChanged(object oldContent, object newContent) { }

        internal override IEnumerable<DependencyObject> LogicalChildren
            => base.LogicalChildren.Concat(Content is UIElement ? new[] { (DependencyObject)Content } : new DependencyObject[0]);
    }

    public class UserControl : Control
    {
        public static readonly DependencyProperty ContentProperty = DependencyProperty.Register("Content", typeof(UIElement), typeof(UserControl), new PropertyMetadata(OnContentChanged));

        public UIElement Content { get { return (UIElement)GetValue(ContentProperty); } set { SetValue(ContentProperty, value); } }

        private static void OnContentChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (e.OldValue != null)
                Detach((UIElement)e.OldValue);
            if (e.NewValue != null)
                Attach((UIElement)e.NewValue, d);
        }

        internal override IEnumerable<DependencyObject> LogicalChildren
            => Content == null ? Enumerable.Empty<DependencyObject>() : new DependencyObject[] { Content };
    }

    /// <summary>Children of a panel: adding one sets its Parent (and loads it into a loaded tree).</summary>
    public sealed class UIElementCollection : Collection<UIElement>
    {
        private readonly DependencyObject owner;

        internal UIElementCollection(DependencyObject owner)
        {
            this.owner = owner;
        }

        protected override void InsertItem(int index, UIElement item)
        {
            base.InsertItem(index, item);
            FrameworkElement.Attach(item, owner);
        }

        protected override void SetItem(int index, UIElement item)
        {
            FrameworkElement.Detach(this[index]);
            base.SetItem(index, item);
            FrameworkElement.Attach(item, owner);
        }

        protected override void RemoveItem(int index)
        {
            UIElement item = this[index];
            base.RemoveItem(index);
            FrameworkElement.Detach(item);
        }

        protected override void ClearItems()
        {
            var items = this.ToList();
            base.ClearItems();
            foreach (var item in items)
                FrameworkElement.Detach(item);
        }
    }

    public class Panel : FrameworkElement
    {
        private UIElementCollection children;

        public UIElementCollection Children => children ?? (children = new UIElementCollection(this));
        public Brush Background { get; set; }

        internal override IEnumerable<DependencyObject> LogicalChildren => Children;
    }

    public class Grid : Panel
    {
        public static readonly DependencyProperty RowProperty = DependencyProperty.RegisterAttached("Row", typeof(int), typeof(Grid), null);
        public static readonly DependencyProperty ColumnProperty = DependencyProperty.RegisterAttached("Column", typeof(int), typeof(Grid), null);
        public static readonly DependencyProperty RowSpanProperty = DependencyProperty.RegisterAttached("RowSpan", typeof(int), typeof(Grid), new PropertyMetadata(1));
        public static readonly DependencyProperty ColumnSpanProperty = DependencyProperty.RegisterAttached("ColumnSpan", typeof(int), typeof(Grid), new PropertyMetadata(1));

        private readonly Collection<RowDefinition> rows = new Collection<RowDefinition>();
        private readonly Collection<ColumnDefinition> columns = new Collection<ColumnDefinition>();

        public Collection<RowDefinition> RowDefinitions => rows;
        public Collection<ColumnDefinition> ColumnDefinitions => columns;
        public bool ShowGridLines { get; set; }

        public static int GetRow(FrameworkElement element) => (int)element.GetValue(RowProperty);
        public static void SetRow(FrameworkElement element, int value) => element.SetValue(RowProperty, value);
        public static int GetColumn(FrameworkElement element) => (int)element.GetValue(ColumnProperty);
        public static void SetColumn(FrameworkElement element, int value) => element.SetValue(ColumnProperty, value);
        public static int GetRowSpan(FrameworkElement element) => (int)element.GetValue(RowSpanProperty);
        public static void SetRowSpan(FrameworkElement element, int value) => element.SetValue(RowSpanProperty, value);
        public static int GetColumnSpan(FrameworkElement element) => (int)element.GetValue(ColumnSpanProperty);
        public static void SetColumnSpan(FrameworkElement element, int value) => element.SetValue(ColumnSpanProperty, value);
    }

    public sealed class RowDefinition : DependencyObject
    {
        public GridLength Height { get; set; } = new GridLength(1, GridUnitType.Star);
    }

    public sealed class ColumnDefinition : DependencyObject
    {
        public GridLength Width { get; set; } = new GridLength(1, GridUnitType.Star);
    }

    public class Canvas : Panel
    {
        public static readonly DependencyProperty LeftProperty = DependencyProperty.RegisterAttached("Left", typeof(double), typeof(Canvas), null);
        public static readonly DependencyProperty TopProperty = DependencyProperty.RegisterAttached("Top", typeof(double), typeof(Canvas), null);
        public static readonly DependencyProperty ZIndexProperty = DependencyProperty.RegisterAttached("ZIndex", typeof(int), typeof(Canvas), null);

        public static double GetLeft(UIElement element) => (double)element.GetValue(LeftProperty);
        public static void SetLeft(UIElement element, double length) => element.SetValue(LeftProperty, length);
        public static double GetTop(UIElement element) => (double)element.GetValue(TopProperty);
        public static void SetTop(UIElement element, double length) => element.SetValue(TopProperty, length);
        public static int GetZIndex(UIElement element) => (int)element.GetValue(ZIndexProperty);
        public static void SetZIndex(UIElement element, int value) => element.SetValue(ZIndexProperty, value);
    }

    public enum Orientation { Vertical, Horizontal }

    public class StackPanel : Panel
    {
        public Orientation Orientation { get; set; }
    }

    public class Border : FrameworkElement
    {
        private UIElement child;

        public UIElement Child
        {
            get { return child; }
            set
            {
                if (child != null)
                    Detach(child);
                child = value;
                if (child != null)
                    Attach(child, this);
            }
        }

        public Brush Background { get; set; }
        public Brush BorderBrush { get; set; }
        public Thickness BorderThickness { get; set; }
        public CornerRadius CornerRadius { get; set; }
        public Thickness Padding { get; set; }

        internal override IEnumerable<DependencyObject> LogicalChildren => child == null ? Enumerable.Empty<DependencyObject>() : new DependencyObject[] { child };
    }

    public sealed class TextBlock : FrameworkElement
    {
        public static readonly DependencyProperty TextProperty = DependencyProperty.Register("Text", typeof(string), typeof(TextBlock), new PropertyMetadata(string.Empty));
        public static readonly DependencyProperty ForegroundProperty = DependencyProperty.Register("Foreground", typeof(Brush), typeof(TextBlock), null);
        public static readonly DependencyProperty FontSizeProperty = DependencyProperty.Register("FontSize", typeof(double), typeof(TextBlock), new PropertyMetadata(11d));
        public static readonly DependencyProperty TextAlignmentProperty = DependencyProperty.Register("TextAlignment", typeof(TextAlignment), typeof(TextBlock), null);

        public string Text { get { return (string)GetValue(TextProperty); } set { SetValue(TextProperty, value); } }
        public Brush Foreground { get { return (Brush)GetValue(ForegroundProperty); } set { SetValue(ForegroundProperty, value); } }
        public double FontSize { get { return (double)GetValue(FontSizeProperty); } set { SetValue(FontSizeProperty, value); } }
        public FontWeight FontWeight { get; set; }
        public TextWrapping TextWrapping { get; set; }
        public TextAlignment TextAlignment { get { return (TextAlignment)GetValue(TextAlignmentProperty); } set { SetValue(TextAlignmentProperty, value); } }
    }

    public class TextBox : Control
    {
        public static readonly DependencyProperty TextProperty = DependencyProperty.Register("Text", typeof(string), typeof(TextBox), new PropertyMetadata(string.Empty, OnTextChanged));

        public string Text { get { return (string)GetValue(TextProperty); } set { SetValue(TextProperty, value); } }
        public bool IsReadOnly { get; set; }
        public bool AcceptsReturn { get; set; }
        public TextWrapping TextWrapping { get; set; }
        public int SelectionStart { get; set; }
        public int SelectionLength { get; set; }

        public event TextChangedEventHandler TextChanged;

        private static void OnTextChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
            => ((TextBox)d).TextChanged?.Invoke(d, new TextChangedEventArgs { OriginalSource = d });

        public void SelectAll()
        {
            SelectionStart = 0;
            SelectionLength = Text.Length;
        }
    }

    public class PasswordBox : Control
    {
        public static readonly DependencyProperty PasswordProperty = DependencyProperty.Register("Password", typeof(string), typeof(PasswordBox), new PropertyMetadata(string.Empty));

        public string Password { get { return (string)GetValue(PasswordProperty); } set { SetValue(PasswordProperty, value); } }

        public void SelectAll() { }
    }

    public delegate void TextChangedEventHandler(object sender, TextChangedEventArgs e);

    public sealed class TextChangedEventArgs : RoutedEventArgs
    {
    }

    public sealed class Image : FrameworkElement
    {
        public static readonly DependencyProperty SourceProperty = DependencyProperty.Register("Source", typeof(ImageSource), typeof(Image), null);
        public static readonly DependencyProperty StretchProperty = DependencyProperty.Register("Stretch", typeof(Stretch), typeof(Image), new PropertyMetadata(Stretch.Uniform));

        public ImageSource Source { get { return (ImageSource)GetValue(SourceProperty); } set { SetValue(SourceProperty, value); } }
        public Stretch Stretch { get { return (Stretch)GetValue(StretchProperty); } set { SetValue(StretchProperty, value); } }
    }

    public class Button : ButtonBase
    {
    }

    public class CheckBox : ToggleButton
    {
    }

    public class ItemsControl : Control
    {
        public static readonly DependencyProperty ItemsSourceProperty = DependencyProperty.Register("ItemsSource", typeof(IEnumerable), typeof(ItemsControl), new PropertyMetadata(OnItemsSourceChanged));

        private readonly ItemCollection items = new ItemCollection();
        private readonly List<DependencyObject> generated = new List<DependencyObject>();
        private readonly List<object> generatedItems = new List<object>();

        public ItemCollection Items => items;
        public IEnumerable ItemsSource { get { return (IEnumerable)GetValue(ItemsSourceProperty); } set { SetValue(ItemsSourceProperty, value); } }
        public DataTemplate ItemTemplate { get; set; }
        public string DisplayMemberPath { get; set; }

        /// <summary>The items shown: ItemsSource when set, else Items.</summary>
        internal IList View => ItemsSource == null ? (IList)items : ItemsSource.Cast<object>().ToList();

        internal override IEnumerable<DependencyObject> LogicalChildren => base.LogicalChildren.Concat(items.OfType<UIElement>()).Concat(generated);

        private static void OnItemsSourceChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var control = (ItemsControl)d;
            if (e.OldValue is INotifyCollectionChanged) ((INotifyCollectionChanged)e.OldValue).CollectionChanged -= control.OnItemsChanged;
            if (e.NewValue is INotifyCollectionChanged) ((INotifyCollectionChanged)e.NewValue).CollectionChanged += control.OnItemsChanged;
            control.OnItemsChanged(d, null);
        }

        /// <summary>One element per item of ItemsSource: the item itself when it is its own container, else its container;
        /// an item that was shown before keeps its element.</summary>
        private void OnItemsChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            var elements = new List<DependencyObject>(generated);
            var shown = new List<object>(generatedItems);
            generated.Clear();
            generatedItems.Clear();
            if (ItemsSource != null)
                foreach (object item in ItemsSource)
                {
                    int kept = shown.FindIndex(i => Equals(i, item));
                    var element = kept >= 0 ? elements[kept] : IsItemItsOwnContainerOverride(item) ? (FrameworkElement)item : GetContainerForItem(item);
                    if (element == null)
                        continue;
                    if (kept >= 0)
                    {
                        elements.RemoveAt(kept);
                        shown.RemoveAt(kept);
                    }
                    else
                        Attach(element, this);
                    generated.Add(element);
                    generatedItems.Add(item);
                }
            elements.ForEach(Detach);
        }

        /// <summary>Stand-in: only a menu's items are their own containers.</summary>
        protected virtual bool IsItemItsOwnContainerOverride(object item) => false;

        /// <summary>Stand-in: the element built from ItemTemplate, the item its DataContext (none without a template).</summary>
        internal virtual FrameworkElement GetContainerForItem(object item)
        {
            if (ItemTemplate == null)
                return null;
            var element = (FrameworkElement)ItemTemplate.LoadContent();
            element.DataContext = item;
            return element;
        }
    }

    public sealed class ItemCollection : ObservableCollection<object>
    {
    }

    public class ComboBox : Selector
    {
        public bool IsDropDownOpen { get; set; }
    }

    public class ListBox : Selector
    {
    }

    public class ScrollViewer : ContentControl
    {
        public ScrollBarVisibility HorizontalScrollBarVisibility { get; set; }
        public ScrollBarVisibility VerticalScrollBarVisibility { get; set; }
    }

    public enum ScrollBarVisibility { Disabled, Auto, Hidden, Visible }

    public class Slider : RangeBase
    {
        public Orientation Orientation { get; set; } = Orientation.Horizontal;
    }

    /// <summary>SDK's TabControl.</summary>
    public class TabControl : Selector
    {
    }

    /// <summary>SDK's TreeView: SelectedItem is a data item; selecting raises SelectedItemChanged.</summary>
    public class TreeView : ItemsControl
    {
        private object selectedItem;

        public object SelectedItem => selectedItem;

        public event RoutedPropertyChangedEventHandler<object> SelectedItemChanged;

        internal bool Select(object item)
        {
            if (Equals(selectedItem, item))
                return true;
            object old = selectedItem;
            selectedItem = item;
            SelectedItemChanged?.Invoke(this, new RoutedPropertyChangedEventArgs<object>(old, item) { OriginalSource = this });
            return true;
        }

        internal override FrameworkElement GetContainerForItem(object item) => new TreeViewItem(item, ItemTemplate);
    }

    /// <summary>
    /// SDK's TreeViewItem: the container of an item, which is its DataContext. It shows the item through the
    /// tree's template (applied after the DataContext is set); a HierarchicalDataTemplate's ItemsSource binding
    /// gives its children, built the same way. Nothing is collapsed. A click selects its item in its tree.
    /// </summary>
    public class TreeViewItem : ItemsControl
    {
        private readonly FrameworkElement header;

        internal TreeViewItem(object item, DataTemplate template)
        {
            DataContext = Header = item;
            var hierarchical = template as HierarchicalDataTemplate;
            if (hierarchical != null)
            {
                ItemTemplate = hierarchical.ItemTemplate ?? hierarchical;
                if (hierarchical.ItemsSource != null)
                    SetBinding(ItemsSourceProperty, hierarchical.ItemsSource);
            }
            if (template != null)
                Attach(header = (FrameworkElement)template.LoadContent(), this);
            MouseLeftButtonDown += (sender, e) =>
            {
                DependencyObject tree = Parent;
                while (tree is FrameworkElement && !(tree is TreeView))
                    tree = ((FrameworkElement)tree).Parent;
                e.Handled = tree is TreeView && ((TreeView)tree).Select(Header);
            };
        }

        public object Header { get; set; }

        internal override IEnumerable<DependencyObject> LogicalChildren
            => header == null ? base.LogicalChildren : new DependencyObject[] { header }.Concat(base.LogicalChildren);

        internal override FrameworkElement GetContainerForItem(object item) => new TreeViewItem(item, ItemTemplate);
    }

    /// <summary>Toolkit's TreeViewExtensions: nothing is laid out, so every item counts as expanded.</summary>
    public static class TreeViewExtensions
    {
        public static void ExpandAll(this TreeView view) { }

        public static bool SelectItem(this TreeView view, object item) => item != null && view.Select(item);
    }

    /// <summary>SDK's navigation Frame: Navigate records the address and raises Navigated through the dispatcher.</summary>
    public class Frame : ContentControl
    {
        public Uri Source { get; private set; }

        public event Navigation.NavigatedEventHandler Navigated;

        public bool Navigate(Uri source)
        {
            Source = source;
            Dispatcher.BeginInvoke(() => Navigated?.Invoke(this, new Navigation.NavigationEventArgs(Content, source)));
            return true;
        }
    }

    /// <summary>SDK's navigation Page.</summary>
    public class Page : UserControl
    {
        public string Title { get; set; }

        protected virtual void OnNavigatedTo(Navigation.NavigationEventArgs e) { }
    }

    /// <summary>
    /// Stand-in: no dialog is shown. The "user" picks the file that SL_SAVE_FILE names (cancels
    /// when it is unset).
    /// </summary>
    public sealed class SaveFileDialog
    {
        public string Filter { get; set; }
        public int FilterIndex { get; set; } = 1;
        public string DefaultExt { get; set; }
        public string DefaultFileName { get; set; }
        public string SafeFileName => System.IO.Path.GetFileName(Environment.GetEnvironmentVariable("SL_SAVE_FILE"));

        public bool? ShowDialog() => !string.IsNullOrEmpty(Environment.GetEnvironmentVariable("SL_SAVE_FILE"));

        public System.IO.Stream OpenFile() => System.IO.File.Create(Environment.GetEnvironmentVariable("SL_SAVE_FILE"));
    }

    /// <summary>
    /// Stand-in: no dialog is shown. The "user" picks the file(s) that SL_OPEN_FILE names
    /// (separated by the path separator; cancels when it is unset).
    /// </summary>
    public sealed class OpenFileDialog
    {
        public string Filter { get; set; }
        public int FilterIndex { get; set; } = 1;
        public bool Multiselect { get; set; }

        public System.Collections.Generic.IEnumerable<System.IO.FileInfo> Files
            => (Environment.GetEnvironmentVariable("SL_OPEN_FILE") ?? string.Empty).Split(new[] { System.IO.Path.PathSeparator }, StringSplitOptions.RemoveEmptyEntries).Select(f => new System.IO.FileInfo(f));

        public System.IO.FileInfo File => Files.FirstOrDefault();

        public bool? ShowDialog() => File != null;
    }

    public enum Dock { Left, Top, Right, Bottom }

    /// <summary>Toolkit's DockPanel.</summary>
    public class DockPanel : Panel
    {
        public static readonly DependencyProperty DockProperty = DependencyProperty.RegisterAttached("Dock", typeof(Dock), typeof(DockPanel), null);

        public bool LastChildFill { get; set; } = true;

        public static Dock GetDock(UIElement element) => (Dock)element.GetValue(DockProperty);
        public static void SetDock(UIElement element, Dock dock) => element.SetValue(DockProperty, dock);
    }

    /// <summary>SDK's GridSplitter.</summary>
    public class GridSplitter : Control
    {
    }

    /// <summary>Toolkit's MenuItem.</summary>
    public class MenuItem : ItemsControl
    {
        public object Header { get; set; }
        public object Icon { get; set; }
        public ICommand Command { get; set; }
        public object CommandParameter { get; set; }

        public event RoutedEventHandler Click;

        /// <summary>Stand-in only: plays a click; the command runs as the toolkit's MenuItem runs it.</summary>
        public void RaiseClick()
        {
            Click?.Invoke(this, new RoutedEventArgs { OriginalSource = this });
            if (Command != null && Command.CanExecute(CommandParameter))
                Command.Execute(CommandParameter);
        }
    }

    /// <summary>Toolkit's ContextMenu: it takes its owner's DataContext; a MenuItem is its own container.</summary>
    public class ContextMenu : ItemsControl
    {
        public bool IsOpen { get; set; }

        protected override bool IsItemItsOwnContainerOverride(object item) => item is MenuItem;
    }

    /// <summary>Toolkit's ContextMenuService: the element a menu is set on stands as its parent (though the menu is
    /// none of its children), so the menu inherits its DataContext and is refreshed with it.</summary>
    public static class ContextMenuService
    {
        public static readonly DependencyProperty ContextMenuProperty = DependencyProperty.RegisterAttached("ContextMenu", typeof(ContextMenu), typeof(ContextMenuService), new PropertyMetadata(OnContextMenuChanged));

        private static void OnContextMenuChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (e.OldValue != null)
                FrameworkElement.Detach((ContextMenu)e.OldValue);
            if (e.NewValue != null)
                FrameworkElement.Attach((ContextMenu)e.NewValue, d);
        }

        public static ContextMenu GetContextMenu(DependencyObject element) => (ContextMenu)element.GetValue(ContextMenuProperty);
        public static void SetContextMenu(DependencyObject element, ContextMenu value) => element.SetValue(ContextMenuProperty, value);
    }
}

namespace System.Windows.Controls.Primitives
{
    public enum ClickMode { Release, Press, Hover }

    public class RepeatButton : ButtonBase
    {
        public int Delay { get; set; } = 250;
        public int Interval { get; set; } = 250;
    }

    public class RangeBase : Control
    {
        public static readonly DependencyProperty ValueProperty = DependencyProperty.Register("Value", typeof(double), typeof(RangeBase), new PropertyMetadata(OnValueChanged));

        public double Minimum { get; set; }
        public double Maximum { get; set; } = 1;
        public double SmallChange { get; set; } = 0.1;
        public double LargeChange { get; set; } = 1;
        public double Value { get { return (double)GetValue(ValueProperty); } set { SetValue(ValueProperty, value); } }

        public event RoutedPropertyChangedEventHandler<double> ValueChanged;

        private static void OnValueChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
            => ((RangeBase)d).ValueChanged?.Invoke(d, new RoutedPropertyChangedEventArgs<double>((double)e.OldValue, (double)e.NewValue) { OriginalSource = d });
    }

    public class ButtonBase : ContentControl
    {
        public static readonly DependencyProperty CommandProperty = DependencyProperty.Register("Command", typeof(ICommand), typeof(ButtonBase), new PropertyMetadata(OnCommandChanged));

        /// <summary>As in Silverlight, IsEnabled follows the command's CanExecute.</summary>
        public ICommand Command { get { return (ICommand)GetValue(CommandProperty); } set { SetValue(CommandProperty, value); } }

        private static void OnCommandChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var button = (ButtonBase)d;
            if (e.OldValue != null)
                ((ICommand)e.OldValue).CanExecuteChanged -= button.OnCanExecuteChanged;
            if (e.NewValue != null)
            {
                ((ICommand)e.NewValue).CanExecuteChanged += button.OnCanExecuteChanged;
                button.IsEnabled = ((ICommand)e.NewValue).CanExecute(button.CommandParameter);
            }
        }

        private void OnCanExecuteChanged(object sender, EventArgs e) => IsEnabled = Command.CanExecute(CommandParameter);

        public object CommandParameter { get; set; }
        public ClickMode ClickMode { get; set; }

        public event RoutedEventHandler Click;

        protected virtual void OnClick()
        {
            Click?.Invoke(this, new RoutedEventArgs { OriginalSource = this });
            if (Command != null && Command.CanExecute(CommandParameter))
                Command.Execute(CommandParameter);
        }

        /// <summary>Stand-in only: plays a click (a disabled button takes none).</summary>
        public void RaiseClick()
        {
            if (IsEnabled)
                OnClick();
        }
    }

    public class ToggleButton : ButtonBase
    {
        public static readonly DependencyProperty IsCheckedProperty = DependencyProperty.Register("IsChecked", typeof(bool?), typeof(ToggleButton), new PropertyMetadata(false, OnIsCheckedChanged));

        public bool? IsChecked { get { return (bool?)GetValue(IsCheckedProperty); } set { SetValue(IsCheckedProperty, value); } }
        public bool IsThreeState { get; set; }

        public event RoutedEventHandler Checked;
        public event RoutedEventHandler Unchecked;

        private static void OnIsCheckedChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var button = (ToggleButton)d;
            (button.IsChecked == true ? button.Checked : button.Unchecked)?.Invoke(button, new RoutedEventArgs { OriginalSource = button });
        }

        protected override void OnClick()
        {
            IsChecked = IsChecked != true;
            base.OnClick();
        }
    }

    public class Selector : ItemsControl
    {
        public static readonly DependencyProperty SelectedItemProperty = DependencyProperty.Register("SelectedItem", typeof(object), typeof(Selector), new PropertyMetadata(OnSelectedItemChanged));

        public object SelectedItem { get { return GetValue(SelectedItemProperty); } set { SetValue(SelectedItemProperty, value); } }

        public int SelectedIndex
        {
            get { return SelectedItem == null ? -1 : View.IndexOf(SelectedItem); }
            set { SelectedItem = value < 0 || value >= View.Count ? null : View[value]; }
        }

        public event SelectionChangedEventHandler SelectionChanged;

        private static void OnSelectedItemChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var removed = e.OldValue == null ? new List<object>() : new List<object> { e.OldValue };
            var added = e.NewValue == null ? new List<object>() : new List<object> { e.NewValue };
            ((Selector)d).SelectionChanged?.Invoke(d, new SelectionChangedEventArgs(removed, added) { OriginalSource = d });
        }
    }

    public sealed class Popup : FrameworkElement
    {
        public UIElement Child { get; set; }
        public bool IsOpen { get; set; }
        public double HorizontalOffset { get; set; }
        public double VerticalOffset { get; set; }
    }
}

namespace System.Windows.Controls
{
    public delegate void SelectionChangedEventHandler(object sender, SelectionChangedEventArgs e);

    public class SelectionChangedEventArgs : RoutedEventArgs
    {
        public SelectionChangedEventArgs(IList removedItems, IList addedItems)
        {
            RemovedItems = removedItems;
            AddedItems = addedItems;
        }

        public IList AddedItems { get; private set; }
        public IList RemovedItems { get; private set; }
    }
}

namespace System.Windows
{
    public delegate void DependencyPropertyChangedEventHandler(object sender, DependencyPropertyChangedEventArgs e);

    public struct FontWeight
    {
        internal int Weight;
        public override string ToString() => Weight.ToString();
    }

    public static class FontWeights
    {
        public static FontWeight Normal => new FontWeight { Weight = 400 };
        public static FontWeight Bold => new FontWeight { Weight = 700 };
    }
}

namespace System.Windows.Input
{
    /// <summary>The element that has the focus.</summary>
    public static class FocusManager
    {
        private static object focused;

        public static object GetFocusedElement() => focused;

        internal static void SetFocusedElement(object element)
        {
            if (focused == element)
                return;
            (focused as UIElement)?.OnLostFocus();
            focused = element;
            (focused as UIElement)?.OnGotFocus();
        }
    }
}
