/*
 * Holds a node tree whose nodes keep two lists, items of type TChild and nested folders of the
 * node's own type, and reads and writes that tree as XML. LoadFrom keeps the stored "children" and
 * "folders" elements. It either builds the items from them at once or later fills existing items
 * through LoadChild. SaveTo writes the items that are loaded and, when delayed loading is allowed,
 * copies back stored elements for items never loaded. Changes to either list are reported through
 * DescendantChanged and a "Self" notification. Subtree searches, enumeration and the log view
 * build on both lists.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Xml.Linq;
using weldavia.Core;

namespace go1984Silverlight.ViewModels.NodeBase
{
	public abstract class NodeWithChildren<TSelf, TChild> : NodeWithChildrenBase, INodeWithChildren<TChild>
		where TSelf : NodeWithChildren<TSelf, TChild>, new()
		where TChild : NodeBase, new()
	{
		private UniqueNodeObservableCollection<TChild> mChildren;
		private UniqueNodeObservableCollection<TSelf> mFolders;
		private TSelf mFolderNode;
		private XElement mChildrenElement;
		private XElement mFoldersElement;
		private bool mAllowDelayLoad;

		protected NodeWithChildren()
		{
			// In a designer no change handlers are attached, so list changes there raise no
			// notifications.
			if (DesignerProperties.IsInDesignTool)
			{
				return;
			}

			Children.CollectionChanged += (sender, args) =>
			{
				DescendantChanged();
				NotifyPropertyChanged("Self");
			};

			Folders.CollectionChanged += (sender, args) =>
			{
				DescendantChanged();
				NotifyPropertyChanged("Self");
			};
		}

		public TSelf Self
		{
			get
			{
				// The generic constraint makes TSelf a subclass of this type, so the cast holds
				// for correctly declared subclasses.
				return (TSelf)this;
			}
		}

		public UniqueNodeObservableCollection<TChild> Children
		{
			get
			{
				if (mChildren == null)
				{
					mChildren = new UniqueNodeObservableCollection<TChild>();
				}

				return mChildren;
			}
		}

		public UniqueNodeObservableCollection<TSelf> Folders
		{
			get
			{
				return mFolders ?? (mFolders = new UniqueNodeObservableCollection<TSelf>());
			}
		}
		
		public override IEnumerable<NodeBase> ChildrenAndFolders
		{
			get
			{
				// Direct items come first, then folders; the sequence is lazy and reads the lists
				// when enumerated.
				return Children.Select(nd => (NodeBase) nd).Concat(Folders.Select(nd => (NodeBase) nd));
			}
		}

		public override IEnumerable<NodeBase> ChildrenAndFoldersWithFlag
		{
			get
			{
				return Children.Where(nd => nd.DataFlag).Select(nd => (NodeBase)nd).Concat(Folders.Where(nd => nd.DataFlag).Select(nd => (NodeBase)nd));
			}
		}
		
		public override NodeBase GetNodeWidthId(string id)
		{
			// The base lookup is tried first, then each item, then each folder, and the first
			// match found is returned; a null result fails the "is" test and the search moves on.
			var node = base.GetNodeWidthId(id);
			if (node is NodeBase)
			{
				return node;
			}

			foreach (var nd in Children)
			{
				node = nd.GetNodeWidthId(id);
				if (node is NodeBase)
				{
					return node;
				}
			}

			foreach (NodeWithChildrenBase nd in Folders)
			{
				node = nd.GetNodeWidthId(id);
				if (node == null)
				{
					continue;
				}

				return node;
			}
			return null;
		}
		
		public override IEnumerable<NodeBase> Descendants
		{
			get
			{
				// Direct items and folders come before any deeper level: with items A and B, where
				// A holds A1, the order is A, B, A1.
				IEnumerable<NodeBase> nodes = ChildrenAndFolders;
				foreach (var child in ChildrenAndFolders)
				{
					NodeWithChildrenBase nwc = child as NodeWithChildrenBase;
					if (nwc == null)
					{
						continue;
					}

					nodes = nodes.Concat(nwc.Descendants);
				}

				return nodes;
			}
		}

		public override IEnumerable<NodeBase> DescendantsAndSelf
		{
			get
			{
				yield return this;
				foreach (var node in Descendants)
				{
					yield return node;
				}
			}
		}

		protected internal bool DeleteFolder(TSelf folder)
		{
			return Folders.Remove(folder);
		}

		protected internal override bool Delete(NodeBase node)
		{
			bool ret = false;

			// A node that is both a TSelf and a TChild is removed from both lists, and "|=" keeps
			// success from either removal.
			if (node is TSelf)
			{
				ret = DeleteFolder((TSelf)node);
			}

			if (node is TChild)
			{
				ret |= DeleteChild<TChild>((TChild)node);
			}

			if (ret)
			{
				// Modified is raised only when something was actually removed.
				Modified();
			}

			return ret;
		}

		protected virtual TSelf FolderNode
		{
			get
			{
				return mFolderNode;
			}
			set
			{
				if (mFolderNode != value)
				{
					mFolderNode = value;
					NotifyPropertyChanged("FolderNode");
				}
			}
		}

		public bool IsFolder
		{
			get
			{
				// A node is a folder when a parent set FolderNode while loading it as a folder.
				return FolderNode != null;
			}
		}

		private XElement ChildrenElement
		{
			get
			{
				return mChildrenElement;
			}
			set
			{
				mChildrenElement = value;
			}
		}

		private XElement FoldersElement
		{
			get
			{
				return mFoldersElement;
			}
			set
			{
				mFoldersElement = value;
			}
		}

		protected internal void LoadChild(TChild child, string id)
		{
			// Only an instance whose exact runtime type is TSelf may load a child this way; a
			// subclass instance throws.
			if (GetType() == typeof(TSelf))
			{
				if (ChildrenElement == null)
				{
					// Nothing was stored, so the child is left unchanged rather than treated as an
					// error.
					return;
				}

				if (child == null)
				{
					throw new System.ArgumentNullException("child");
				}

				if (id == null)
				{
					throw new System.ArgumentNullException("id");
				}

				// The first stored element whose "id" attribute equals id is used; elements
				// without an id are ignored, and when none matches the child is not touched.
				var elements = ChildrenElement.Elements().Select(element => new {Element = element, IdAttribute = element.Attribute("id")}).Where(obj => obj.IdAttribute != null && obj.IdAttribute.Value == id).Select(obj => obj.Element);

				var firstElement = elements.FirstOrDefault();
				if (firstElement != null)
				{
					child.LoadFrom(firstElement);
				}
			}
			else
			{
				throw new System.InvalidOperationException("InvalidOperationException");
			}
		}

		public override void SaveTo(XElement element)
		{
			base.SaveTo(element);
			{
				var childrenElement = new XElement("children");

				if (mChildren != null)
				{
					foreach (var child in Children)
					{
						// Items are saved with false and folders below with true; an item that
						// returns null is skipped.
						var childElement = child.Save(false);
						if (childElement != null)
						{
							childrenElement.Add(childElement);
						}
					}

					// With delayed loading, stored elements for items not in Children are copied
					// back so they are not lost: stored ids a, b, c with only a loaded write a
					// fresh a plus the stored b and c.
					if (AllowDelayLoad && ChildrenElement != null)
					{
						var ids = Children.Select(child => child.Id);

						var nodes = ChildrenElement.Elements().Select(node => new {Node = node, IdAttribute = node.Attribute("id")}).Where(obj => obj.IdAttribute != null && ids.Contains(obj.IdAttribute.Value) == false).Select(obj => obj.Node);

						childrenElement.Add(nodes);
					}
				}
				else if (ChildrenElement != null)
				{
					childrenElement = ChildrenElement;
				}

				// An empty "children" element is not written.
				if (childrenElement.HasElements || childrenElement.HasAttributes)
				{
					element.Add(childrenElement);
				}
			}

			{
				var foldersElement = new XElement("folders");

				if (mFolders != null)
				{
					foreach (var child in Folders)
					{
						var childElement = child.Save(true);
						if (childElement != null)
						{
							foldersElement.Add(childElement);
						}
					}

					if (AllowDelayLoad && FoldersElement != null)
					{
						var ids = Folders.Select(child => child.Id);

						var nodes = FoldersElement.Elements().Select(node => new {Node = node, IdAttribute = node.Attribute("id")}).Where(obj => obj.IdAttribute != null && ids.Contains(obj.IdAttribute.Value) == false).Select(obj => obj.Node);

						foldersElement.Add(nodes);
					}
				}
				else if (FoldersElement != null)
				{
					foldersElement = FoldersElement;
				}

				if (foldersElement.HasElements || foldersElement.HasAttributes)
				{
					element.Add(foldersElement);
				}
			}

			var classElement = new XElement("class");

			SaveProperties(classElement);

			if (classElement.HasElements || classElement.HasAttributes)
			{
				element.Add(classElement);
			}
		}

		/// <summary>
		/// Reads what SaveTo wrote: the node's own attributes, its properties, and, when it
		/// creates its children on load, its children and folders.
		/// </summary>
		public override void LoadFrom(XElement element)
		{
			base.LoadFrom(element);
			// Both elements are kept for LoadChild and for SaveTo to copy unloaded entries.
			ChildrenElement = element.Element("children");
			FoldersElement = element.Element("folders");

			if (AutoCreateChildrenAndFoldersOnLoad)
			{
				if (ChildrenElement != null)
				{
					foreach (var childElement in ChildrenElement.Elements())
					{
						var child = new TChild();
						// Items take this node as their master parent, while folders below take
						// this node's own master parent and point FolderNode at this node, which
						// makes them report IsFolder.
						child.MasterParentBase = this;
						child.LoadFrom(childElement);
						// When ids repeat, the first element wins and later ones are dropped.
						if (!Children.Any(c => c.Id == child.Id))
						{
							Children.Add(child);
						}
					}
				}

				if (FoldersElement != null)
				{
					foreach (var folderElement in FoldersElement.Elements())
					{
						var folder = new TSelf();
						folder.MasterParentBase = MasterParentBase;
						folder.FolderNode = Self;
						folder.LoadFrom(folderElement);
						if (!Folders.Any(f => f.Id == folder.Id))
						{
							Folders.Add(folder);
						}
					}
				}
			}
			else
			{
				// Existing items are refilled from the stored elements, looping over a snapshot so
				// the loop is unaffected if loading changes Children.
				foreach (var child in Children.ToArray())
					LoadChild(child, child.Id);
			}

			var classElement = element.Element("class");
			if (classElement != null)
			{
				LoadProperties(classElement);
			}
		}

		protected bool AllowDelayLoad
		{
			get
			{
				return mAllowDelayLoad;
			}
			set
			{
				mAllowDelayLoad = value;
			}
		}

		public override IEnumerable<LogEntry> LogsWithChildren
		{
			get
			{
				lock (LockLog)
				{
					// The subtree is listed once so the Contains checks do not enumerate it again
					// for each entry.
					var nodesWithChildren = DescendantsAndSelf.ToList();

					// At most the first 100 matching entries are returned, copied into an array
					// inside the lock.
					return LogEntries.Where(e => nodesWithChildren.Contains(e.Node) && MatchesLogFilter(e)).Take(100).ToArray();
				}
			}
		}

		private bool MatchesLogFilter(LogEntry entry)
		{
			switch (entry.Level)
			{
				case LogLevel.Error:
					return LogFilterError;
				case LogLevel.Warning:
					return LogFilterWarning;
				case LogLevel.Info:
					return LogFilterInfo;
				default:
					// Levels other than error, warning and info are always filtered out.
					return false;
			}
		}

		internal sealed class SourceElementFilter
		{
		}
	}
}
