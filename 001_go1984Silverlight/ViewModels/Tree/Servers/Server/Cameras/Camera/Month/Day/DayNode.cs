/*
 * Holds one day of a camera's recordings as a tree node. Its scenes live in a plain list that is
 * copied on demand into an observable collection and a paged view for a thumbnail grid, and into
 * sorted child nodes once the tree needs them. AddScene and InsertScene update whichever of these
 * copies exist at that moment. Expanding turns recording thumbnails on at the camera and builds
 * the child nodes. Collapsing or changing pages unselects scenes, so no selection stays on items
 * that are no longer shown.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Data;
using go1984Silverlight.ViewModels.NodeBase;
using go1984Silverlight.UserControls;
using weldavia.SL.Core;
using weldavia.Core;
using go1984Silverlight.ViewModels.Tree.Servers.Server.Cameras.Camera.Month.Day.Scene;

namespace go1984Silverlight.ViewModels.Tree.Servers.Server.Cameras.Camera.Month.Day
{
    public sealed class DayNode : NodeParentNodeChildBase<MonthNode, DayNode, SceneNode>
    {
        #region Variables

        int rowCount;
        int columnCount;
        /// <summary>
        /// Master list of the day's scenes; the observable copy, the paged view and the child nodes
        /// are all built from it.
        /// </summary>
        List<Scene.Scene> scenes = new List<Scene.Scene>();
        ObservableCollection<Scene.Scene> observableScenes;
        PagedCollectionView pagedCollectionView;
        DateTime dayDate;

        #endregion

        #region Properties

        public DateTime DayDate
        {
            get { return dayDate; }
            private set { dayDate = value; }
        }

        public CameraNode CameraNode
        {
            get { return MasterParent.CameraNode; }
        }

        #endregion

        #region Constructors

        public DayNode()
            : base(false, false, false, false, false, false)
        { }

        public DayNode(DateTime dayDate)
            : this()
        {
            DayDate = dayDate;
            // Shows the weekday name, the unpadded day number and the full month name, in the
            // current culture.
            Text = DayDate.ToString("dddd d MMMM");
            ImageSource = CachedImageSources.FolderImageSource;
        }

        #endregion

        public void Clear()
        {
            Children.Clear();
        }

        public List<Scene.Scene> Scenes
        {
            get { return scenes; }
            set { scenes = value; }
        }

        internal void AddScene(Scene.Scene scene)
        {
            Scenes.Add(scene);
            if (observableScenes != null) observableScenes.Add(scene);
            // Child nodes are kept in step only after the tree holds some; an empty day gets its
            // nodes from Expand instead.
            if (Children.Count != 0) AddToTree(scene);
        }

        internal void InsertScene(Scene.Scene scene)
        {
            // Goes to the front of both lists but not into the tree; a later AddAllScenesToTree
            // places it among the children by start time.
            Scenes.Insert(0, scene);
            if (observableScenes != null) observableScenes.Insert(0, scene);
        }

        ObservableCollection<Scene.Scene> ObservableScenes
        {
            get
            {
                // Built once from Scenes on first read; after that it grows only through AddScene
                // and InsertScene.
                if (observableScenes == null) observableScenes = new ObservableCollection<Scene.Scene>(Scenes);
                return observableScenes;
            }
        }

        public PagedCollectionView Pages
        {
            get
            {
                if (pagedCollectionView == null)
                {
                    pagedCollectionView = new PagedCollectionView(ObservableScenes);
                    pagedCollectionView.PageChanging += OnPageChanging;
                    NotifyPropertyChanged(NotifiableObject.PropertyName());
                }
                return pagedCollectionView;
            }
        }

        internal void AddAllScenesToTree()
        {
            foreach (var s in Scenes) AddToTree(s);
        }

        internal override void Expand()
        {
            base.Expand();
            CameraNode.SetShowsRecordingThumbs(true);
            AddAllScenesToTree();
        }

        void OnPageChanging(object sender, PageChangingEventArgs e)
        {
            // PageChanging fires before the switch, so this enumerates and unselects the scenes of
            // the page being left.
            foreach (Scene.Scene s in Pages) s.UnselectIfSelected();
        }

        internal override void Collapse()
        {
            base.Collapse();
            CameraNode.SetShowsRecordingThumbs(false);
            foreach (var scene in Scenes) scene.UnselectIfSelected();
        }

        public SceneNode GetSceneNode(Scene.Scene scene)
        {
            // Casting to object forces reference comparison, so any equality overload on Scene is
            // ignored.
            return Children.Where(c => (object)c.Scene == (object)scene).FirstOrDefault();
        }

        /// <summary>
        /// An existing node is returned unchanged, so repeated calls never add duplicates. The new
        /// node goes after every child that starts strictly earlier, which puts it before children
        /// with an equal start time. For example, with start times 10, 20 and 30 and a new 20, the
        /// loop stops at index 1, so the new node lands before the existing 20.
        /// </summary>
        public SceneNode AddToTree(Scene.Scene scene)
        {
            var node = GetSceneNode(scene);
            if (node != null) return node;
            node = new SceneNode(scene) { MasterParent = this };
            int i = 0;
            int j = 0;
            while (j < Children.Count && node.Scene.StartTime > Children[j].Scene.StartTime)
            {
                i++;
                j++;
            }
            Children.Insert(i, node);
            return node;
        }

        public bool CanSelectNext
        {
            get
            {
                // Next is possible on a later page, at a later item in the view, or on the
                // following sibling day.
                if (Pages.PageIndex < Pages.PageCount - 1) return true;
                else if (Pages.CurrentPosition < Pages.Count - 1) return true;
                else if (NextSibling() != null) return true;
                return false;
            }
        }
        public bool CanSelectPrevious
        {
            get
            {
                if (Pages.PageIndex > 0) return true;
                else if (Pages.CurrentPosition > 0) return true;
                else if (PreviousSibling() != null) return true;
                return false;
            }
        }

        protected override bool TreeSelectFirstChild()
        {
            // With no scenes there is nothing to select. Otherwise the child nodes are built
            // first, so the base selection has nodes to work on.
            if (Scenes.Count == 0) return false;
            else AddAllScenesToTree();
            return base.TreeSelectFirstChild();
        }

        protected override bool TreeSelectLastChild()
        {
            if (Scenes.Count == 0) return false;
            else AddAllScenesToTree();
            return base.TreeSelectLastChild();
        }

        public int RowCount
        {
            get { return this.rowCount; }
            set
            {
                // Notifies only on an actual change, so setting the same count again causes no
                // layout refresh.
                if (this.rowCount != value)
                {
                    this.rowCount = value;
                    NotifyPropertyChanged(NotifiableObject.PropertyName());
                }
            }
        }

        public int ColumnCount
        {
            get { return columnCount; }
            set
            {
                if (columnCount != value)
                {
                    columnCount = value;
                    NotifyPropertyChanged(NotifiableObject.PropertyName());
                }
            }
        }
    }
}
