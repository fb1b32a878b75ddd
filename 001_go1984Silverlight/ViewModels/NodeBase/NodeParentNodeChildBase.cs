/*
 * Tree node base that owns typed child nodes and sub-folders of its own type, and wires optional
 * New, New Folder, Delete and Rename commands into its context menu. Each command handler edits
 * the tree (adding to Children or Folders, deleting through the resolved folder node, or changing
 * Text) and then calls Modified. Deletes and rename duplicate checks go through ResolveFolderNode,
 * so a node placed in a folder acts against that folder rather than the base resolution.
 * DescendantChanged is passed up to MasterParent so the owning node hears about changes below it.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using weldavia.SL.Controls;
using go1984Silverlight.Dialogs;
using go1984Silverlight.ViewModels.Tree.Servers;
using go1984Silverlight.ViewModels.Tree.Servers.Server;
using weldavia.SL.Core;
namespace go1984Silverlight.ViewModels.NodeBase
{
    public abstract partial class NodeParentNodeChildBase<TMasterParent, TSelf, TChild> : NodeWithChildren<TSelf, TChild>
        where TMasterParent : NodeWithChildrenBase
        where TSelf : NodeWithChildren<TSelf, TChild>, new()
        where TChild : NodeBase, new()
    {
        private NodeDelegateCommand _addCommand;
        private NodeDelegateCommand _addFolderCommand;
        private NodeDelegateCommand _deleteCommand;
        private NodeDelegateCommand _renameCommand;

        protected NodeParentNodeChildBase(bool autoCreateChildrenOnLoad = false, bool hasAddCommand = false,
            bool hasDeleteCommand = false, bool allowDelayLoad = false, bool hasAddFolderCommand = false, bool hasRenameCommand = false)
        {
            // These two flags are set before the DisableCommands check, so they apply even when no
            // menu items are added.
            AllowDelayLoad = allowDelayLoad;
            AutoCreateChildrenAndFoldersOnLoad = autoCreateChildrenOnLoad;
            // When commands are disabled, no menu entry is added here, whatever the has-command
            // flags say.
            if (DisableCommands) return;
            if (hasAddCommand)
                AddToMenuItems(AddCommand);

            if (hasAddFolderCommand)
                AddToMenuItems(AddFolderCommand);

            if (hasDeleteCommand)
                AddToMenuItems(DeleteCommand);

            if (hasRenameCommand)
                AddToMenuItems(RenameCommand);
        }


        internal override NodeBase ResolveFolderNode() => FolderNode ?? base.ResolveFolderNode();

        protected override TSelf FolderNode
        {
            get { return base.FolderNode;}
            set
            {
                // Assigning the same folder again returns here, so the menu is not touched.
                if (value == base.FolderNode) return;
                base.FolderNode = value;
                // Testing the backing fields rather than the properties means Rename and Delete
                // are added only if the constructor did not already create them, so neither
                // appears twice.
                if(_renameCommand == null)
                    AddToMenuItems(RenameCommand);
                if(_deleteCommand == null)
                    AddToMenuItems(DeleteCommand);
            }
        }

        protected internal override void DescendantChanged()
        {
             base.DescendantChanged();
             // The null-conditional stops propagation at a node that has no master parent.
             MasterParent?.DescendantChanged();
        }

        protected internal override bool DeleteChild<T>(T child)
        {
            base.DeleteChild(child);
            // The result is whether the child was found in Children; the `as` cast gives null for
            // a non-TChild argument, so nothing is removed then.
            return Children.Remove(child as TChild);
        }

        public NodeDelegateCommand AddCommand => _addCommand ?? (_addCommand = new NodeDelegateCommand(
                this,
                false,
                AddEvent,
                _ => true,
                "New",
                @"/Images/Add_16x16.png"
            ));


        private async void AddEvent(object parameter)
        {
            // A null result from AddAsync, or one that is not a TChild, ends the handler without
            // changing the tree.
            var newChild = await AddAsync() as TChild;
            if (newChild == null) return;
            // The child is added before ExpandAndSelect so that it is already in the tree when it
            // is selected.
            Children.Add(newChild);
            newChild.ExpandAndSelect();
            // The AddCommandExecuted hook runs only when the command is invoked without a
            // parameter.
            if (parameter == null)
                AddCommandExecuted(newChild);
            Modified();
        }

        protected virtual void AddCommandExecuted(TChild newChild)
        {
        }

        public NodeDelegateCommand AddFolderCommand => _addFolderCommand ?? (_addFolderCommand = new NodeDelegateCommand(
                this,
                false,
                AddFolderEvent,
                _ => true,
                Localization.CreateNewFolder,
                @"/Images/AddFolder_16x16.png"
            ));


        private NodeDelegateCommand DeleteCommand => _deleteCommand ?? (_deleteCommand = new NodeDelegateCommand(
                this,
                false,
                DeleteEvent,
                _ => true,
                "Delete Selected Item",
                null
                ));

        private void DeleteEvent(object parameter)
        {
            // Selection moves to the containing folder first, so it does not stay on the node
            // being removed.
            if (IsSelected())
                ResolveFolderNode().ExpandAndSelect();
            ResolveFolderNode().Delete(this);
            Modified();
        }


        public NodeDelegateCommand RenameCommand => _renameCommand ?? (_renameCommand = new NodeDelegateCommand(
             this,
             false,
             _ => RenameText(),
             _ => true,
             "Rename",
             null
         ));


        protected async void RenameText()
        {
            var dialog = new DialogBox<InputBoxDialog>("Rename");
            dialog.DialogControl.TitleText.Text = Localization.EnterNewName;
            dialog.DialogControl.InputTextBox.Text = Text;
            // Selecting the whole current name lets the user overwrite it by typing.
            dialog.DialogControl.InputTextBox.SelectionStart = 0;
            dialog.DialogControl.InputTextBox.SelectionLength = Text.Length;
            if (await dialog.ShowAsync() != DialogButtonResult.OK) return;
            var newText = dialog.DialogControl.InputTextBox.Text;
            // Names are compared with exact, case-sensitive string equality among the folder's
            // children and folders, excluding this node itself.
            var existing = ResolveFolderNode().ChildrenAndFolders.FirstOrDefault(n => n != this && n.Text == newText);
            if (existing != null)
            {
                MessageBox.Show(newText + Localization.ExistsWithThisName);
                // On a clash the dialog is opened again and this call returns, so Text stays
                // unchanged until a free name is confirmed or the dialog is cancelled.
                RenameText();
                return;
            }
            Text = newText;
            Modified();
        }

        public TMasterParent MasterParent
        {
            // The `as` cast returns null when the stored parent is not a TMasterParent.
            get { return MasterParentBase as TMasterParent; }
            protected internal set { MasterParentBase = value; }
        }

        public TSelf NextSibling()
        {
            // Returns null when MasterParent cannot be used as an INodeWithChildren<TSelf>;
            // otherwise the lookup is done in that parent's Children.
            if (!(MasterParent as INodeWithChildren<TSelf>).IsNotNull())
                return default(TSelf);
            return (MasterParent as INodeWithChildren<TSelf>).Children.Next(this as TSelf);
        }

        public TSelf PreviousSibling()
        {
            if (!(MasterParent as INodeWithChildren<TSelf>).IsNotNull())
                return default(TSelf);
            return (MasterParent as INodeWithChildren<TSelf>).Children.Previous(this as TSelf);
        }



        /// <summary>
        /// The child that the add command creates; null when the user cancels.
        /// </summary>
        protected virtual System.Threading.Tasks.Task<TChild> AddAsync()
        {
            return System.Threading.Tasks.Task.FromResult(new TChild());
        }

        /// <summary>
        /// The folder that the add-folder command creates.
        /// </summary>
        protected virtual TSelf AddFolder()
        {
            // With this default, AddFolderEvent returns at once and adds nothing; subclasses must
            // override it to create folders.
            return null;
        }

        private void AddFolderEvent(object parameter)
        {
            var folder = AddFolder();
            if (folder == null) return;
            Folders.Add(folder);
            folder.ExpandAndSelect();
            Modified();
        }

        protected virtual bool TreeSelectFirstChild()
        {
            // Returns false for an empty list; otherwise it returns the result of ExpandAndSelect
            // on the first child.
            return Children.Count > 0 && Children[0].ExpandAndSelect();
        }

        protected virtual bool TreeSelectLastChild()
        {
            return Children.Count > 0 && Children[Children.Count - 1].ExpandAndSelect();
        }

        internal sealed class AddFolderStateMachine
        {
        }
    }
}
