using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using System.Xml.Linq;
using weldavia.Core;
using weldavia.SL.Controls;
using weldavia.SL.Core;

namespace go1984Silverlight.ViewModels.NodeBase
{
    /// <summary>
    /// A node of the navigation tree: its identity, text and icon, its place in the tree, its menu
    /// commands, its log, its requests to the servers and its XML.
    /// </summary>
    public class NodeBase : NotifiableObject, IModified
    {
        private const int MaxLogEntries = 1000;

        private static readonly Dictionary<Type, Type> detailTypes = new Dictionary<Type, Type>();
        private static readonly Dictionary<Type, NodeControlBase> details = new Dictionary<Type, NodeControlBase>();
        private static readonly List<LogEntry> logEntries = new List<LogEntry>();
        private static NodeBase selectedNode;

        protected static readonly object LockLog = new object();

        private string id;
        private string text;
        private object imageSource;
        private bool dataFlag;
        private bool hidden;
        private UIElement customTreeItemControl;
        private ObservableCollection<MenuItem> menuItems;

        public NodeBase()
        {
            LogFilterError = true;
            LogFilterWarning = true;
            LogFilterInfo = true;
        }

        #region Register
        /// <summary>
        /// The detail view that shows nodes of a type.
        /// </summary>
        public static void Register(Type nodeType, Type detailControlType)
        {
            detailTypes[nodeType] = detailControlType;
        }
        #endregion

        #region Identity
        public virtual string Id
        {
            get { return id ?? (MasterParentBase == null ? Text : MasterParentBase.Id + "/" + Text); }
            protected internal set
            {
                if (id == value) return;
                id = value;
                NotifyPropertyChanged("Id");
            }
        }

        public string Text
        {
            get { return text; }
            set
            {
                if (text == value) return;
                text = value;
                NotifyPropertyChanged("Text");
                NotifyPropertyChanged("FullText");
            }
        }

        public object ImageSource
        {
            get { return imageSource; }
            set
            {
                if (imageSource == value) return;
                imageSource = value;
                NotifyPropertyChanged("ImageSource");
            }
        }

        /// <summary>
        /// The texts of the nodes from the root down to this one.
        /// </summary>
        public string FullText
        {
            get { return MasterParentBase == null ? Text : MasterParentBase.FullText + "/" + Text; }
        }

        public Model Model
        {
            get { return Model.Instance; }
        }

        public Dispatcher Dispatcher
        {
            get { return Deployment.Current.Dispatcher; }
        }
        #endregion

        #region Tree
        public NodeBase MasterParentBase { get; protected internal set; }

        /// <summary>
        /// This node and the nodes above it, up to the root.
        /// </summary>
        public IEnumerable<NodeBase> AncestorsToRoot
        {
            get
            {
                for (var node = this; node != null; node = node.MasterParentBase)
                    yield return node;
            }
        }

        public virtual IEnumerable<NodeBase> ChildrenAndFolders
        {
            get { return Enumerable.Empty<NodeBase>(); }
        }

        public virtual IEnumerable<NodeBase> ChildrenAndFoldersWithFlag
        {
            get { return Enumerable.Empty<NodeBase>(); }
        }

        public virtual NodeBase GetNodeWidthId(string id)
        {
            return Id == id ? this : null;
        }

        internal virtual NodeBase ResolveFolderNode()
        {
            return MasterParentBase;
        }

        protected internal virtual bool Delete(NodeBase node)
        {
            return false;
        }

        protected internal virtual bool DeleteChild<T>(T child)
        {
            return false;
        }

        public virtual void Deleted()
        {
        }

        public bool CanBeOverlapped { get; set; }

        /// <summary>
        /// Marks the node in a selection (a dialog's tree, the filtered children).
        /// </summary>
        public bool DataFlag
        {
            get { return dataFlag; }
            set
            {
                if (dataFlag == value) return;
                dataFlag = value;
                NotifyPropertyChanged("DataFlag");
            }
        }

        public bool Selected { get { return DataFlag; } set { DataFlag = value; } }

        public bool IsExpanded { get { return DataFlag; } set { DataFlag = value; } }

        public void SetNodeIsSelected(bool value)
        {
            DataFlag = value;
        }

        public void SetIsVisible(bool value)
        {
            DataFlag = value;
        }

        public bool Hidden
        {
            get { return hidden; }
        }

        public bool IsHidden()
        {
            return hidden;
        }

        public bool IsExcluded()
        {
            return hidden;
        }

        /// <summary>
        /// The node whose detail is shown.
        /// </summary>
        public NodeBase SelectedNode
        {
            get { return selectedNode; }
        }

        public bool IsSelected()
        {
            return selectedNode == this;
        }

        /// <summary>
        /// Selects the node in the navigation tree (which shows its detail).
        /// </summary>
        public bool ExpandAndSelect()
        {
            var tree = Model.Root == null ? null : Model.Root.TreeView;
            foreach (var node in AncestorsToRoot.Skip(1))
                node.Expand();
            if (tree == null)
            {
                Prepare();
                return true;
            }
            return TreeViewExtensions.SelectItem(tree, this);
        }

        /// <summary>
        /// Shows the node (history navigation); false when it is no longer in the tree.
        /// </summary>
        public bool LoadData()
        {
            if (Model.Root == null || Model.Root.GetNodeWidthId(Id) != this)
                return false;
            return ExpandAndSelect();
        }

        /// <summary>
        /// Shows the node's registered detail view in the main page, in place of the last one.
        /// </summary>
        public void Prepare()
        {
            var previous = selectedNode;
            selectedNode = this;
            if (previous != null && previous != this)
                previous.ReleasePlayback();
            if (previous != this)
                ApplyPlayback();
            Type detailType;
            var page = App.MainPage;
            if (page == null || page.ContentGrid == null || !detailTypes.TryGetValue(GetType(), out detailType))
                return;
            NodeControlBase detail;
            if (!details.TryGetValue(detailType, out detail))
            {
                detail = (NodeControlBase)Activator.CreateInstance(detailType);
                details.Add(detailType, detail);
                page.ContentGrid.Children.Add(detail);
            }
            foreach (var other in details.Values.Where(d => d != detail && d.Visibility == Visibility.Visible))
                other.FadeOut();
            detail.DataContext = this;
            detail.FadeIn();
            detail.TreeSelected(this);
        }

        protected bool AutoCreateChildrenAndFoldersOnLoad { get; set; }

        protected static bool DisableCommands
        {
            get { return DesignerProperties.IsInDesignTool; }
        }

        /// <summary>
        /// Set once the program exits: the loops of the nodes end.
        /// </summary>
        public static bool Exited { get; protected set; }

        /// <summary>
        /// The folder of the server's resources that views upload images to.
        /// </summary>
        public static string ServiceResourcesFolder
        {
            get { return "Resources"; }
        }

        internal virtual void Refresh()
        {
        }

        internal virtual void Reset()
        {
        }

        internal virtual void Expand()
        {
        }

        internal virtual void Collapse()
        {
        }

        internal virtual void ApplyPlayback()
        {
        }

        internal virtual void ReleasePlayback()
        {
        }

        protected internal virtual void ApplicationExit()
        {
        }
        #endregion

        #region Menu and tree item
        /// <summary>
        /// The node's context menu.
        /// </summary>
        public ObservableCollection<MenuItem> MenuItems
        {
            get { return menuItems ?? (menuItems = new ObservableCollection<MenuItem>()); }
        }

        protected void AddToMenuItems(DelegateCommand command, ObservableCollection<MenuItem> menuItems = null)
        {
            InsertToMenuItems(command, (menuItems ?? MenuItems).Count, menuItems);
        }

        protected void InsertToMenuItems(DelegateCommand command, int index, ObservableCollection<MenuItem> menuItems)
        {
            (menuItems ?? MenuItems).Insert(index, new MenuItem
            {
                Command = command,
                Header = command.Text,
                Icon = new Image { Source = command.Image, Width = 16d, Height = 16d }
            });
        }

        /// <summary>
        /// The commands of this node that views' buttons can run.
        /// </summary>
        public IEnumerable<NodeDelegateCommand> PublicNodeDelegateCommands
        {
            get { return MenuItems.Select(item => item.Command as NodeDelegateCommand).Where(command => command != null && command.IsPublic); }
        }

        protected internal virtual Type CustomTreeItemControlType
        {
            get { return null; }
        }

        public bool HasCustomTreeItemControl
        {
            get { return CustomTreeItemControlType != null; }
        }

        public UIElement CustomTreeItemControl
        {
            get
            {
                if (customTreeItemControl == null && HasCustomTreeItemControl)
                {
                    var control = (FrameworkElement)Activator.CreateInstance(CustomTreeItemControlType);
                    control.DataContext = this;
                    customTreeItemControl = control;
                }
                return customTreeItemControl;
            }
        }

        protected internal virtual bool TreeItemDoubleClick()
        {
            return false;
        }
        #endregion

        #region Log
        protected static IEnumerable<LogEntry> LogEntries
        {
            get { return logEntries; }
        }

        public bool LogFilterError { get; set; }

        public bool LogFilterWarning { get; set; }

        public bool LogFilterInfo { get; set; }

        public virtual IEnumerable<LogEntry> LogsWithChildren
        {
            get
            {
                lock (LockLog)
                    return logEntries.Where(e => e.Node == this).Take(100).ToArray();
            }
        }

        public void Log(LogLevel level, string message, Exception exception = null)
        {
            var entry = new LogEntry(this, level, exception == null ? message : message + " " + exception.Message);
            lock (LockLog)
            {
                logEntries.Insert(0, entry);
                if (logEntries.Count > MaxLogEntries)
                    logEntries.RemoveAt(logEntries.Count - 1);
            }
            if (level >= LogLevel.Warning)
                System.Diagnostics.Debug.WriteLine(entry);
            NotifyPropertyChanged("LogsWithChildren");
        }
        #endregion

        #region Requests
        public NodeRequestManager NodeRequestManager { get; protected set; }

        /// <summary>
        /// The request queue of this node or of the nearest node above it that has one.
        /// </summary>
        public NodeRequestManager RequestManager
        {
            get { return AncestorsToRoot.Select(node => node.NodeRequestManager).FirstOrDefault(manager => manager != null); }
        }

        public NodeRequest RequestStream(string path, Action<NodeRequest, Stream, WebHeaderCollection, Exception> responseAction, Action<NodeRequest> startAction, Action<NodeRequest> cancelAction, object source, bool first, WebHeaderCollection headers)
        {
            var request = new NodeRequest(this, path, responseAction, startAction, cancelAction, source, headers);
            if (first)
                RequestManager.AddFirst(request);
            else
                RequestManager.Requests.Add(request);
            return request;
        }

        public async Task<string> RequestStringAsync(string url, WebHeaderCollection headers = null)
        {
            using (var response = await GoWebClient.GetResponseAsync(url, headers))
            using (var reader = new StreamReader(response.GetResponseStream(), Global.Encoding))
            {
                RequestSuccess();
                return reader.ReadToEnd();
            }
        }

        public async Task<Stream> RequestStreamAsync(string url, WebHeaderCollection headers = null, Stream postData = null)
        {
            using (var response = await GoWebClient.GetResponseAsync(url, headers, postData))
            {
                var memory = new MemoryStream();
                await response.GetResponseStream().CopyToAsync(memory);
                memory.Position = 0;
                RequestSuccess();
                return memory;
            }
        }

        protected internal virtual void RequestSuccess()
        {
        }
        #endregion

        #region XML
        /// <summary>
        /// The node's element, named after its type (a folder is the same type as its parent).
        /// </summary>
        public XElement Save(bool isFolder)
        {
            var element = new XElement(GetType().Name);
            SaveTo(element);
            return element;
        }

        public virtual void SaveTo(XElement element)
        {
            element.SetAttributeValue("id", Id);
            element.SetAttributeValue("text", Text);
        }

        public virtual void LoadFrom(XElement element)
        {
            var idAttribute = element.Attribute("id");
            if (idAttribute != null)
                Id = idAttribute.Value;
            var textAttribute = element.Attribute("text");
            if (textAttribute != null)
                Text = textAttribute.Value;
        }

        protected virtual void SaveProperties(XElement element)
        {
            RemanentExtensions.SaveProperties(this, element);
        }

        protected virtual void LoadProperties(XElement element)
        {
            RemanentExtensions.LoadProperties(this, element);
        }

        /// <summary>
        /// Something that is saved has changed: the root saves the settings.
        /// </summary>
        public virtual void Modified()
        {
            if (MasterParentBase != null)
                MasterParentBase.Modified();
        }
        #endregion
    }
}
