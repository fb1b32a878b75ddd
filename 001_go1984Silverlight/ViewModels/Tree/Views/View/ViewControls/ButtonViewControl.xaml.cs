/*
 * A configurable button placed on a view, whose label, text colour and bound command are held in
 * persisted RemanentProperty objects that are created lazily on first access. The command is
 * stored by its full text path and resolved against Model.PublicDelegateCommands. If the path is
 * not listed yet, the control waits for App.Model.PublicDelegateCommandsChanged and retries then.
 * A selector dialog shows the tree of nodes that expose commands, expanded, with the current
 * command's node selected.
 */
using System.Windows.Media;
using System.Windows.Controls;

namespace go1984Silverlight.ViewModels.Tree.Views.View.ViewControls
{
    using System;
    using System.Windows;
    using System.Windows.Data;
    using weldavia.SL.Controls;
    using weldavia.SL.Core;
    using go1984Silverlight.ViewModels.NodeBase;
    using go1984Silverlight.ViewModels.Tree.Servers.Server.Cameras.Camera.Month.Day.Scene;
    using System.Threading.Tasks;
    using System.Linq;

    [PresetTag(Name = "Button")]
    public sealed partial class ButtonViewControl : ViewControl
    {
        private RemanentProperty<string> textRemanentProperty;

        private SceneImageInfo.ColorSettingsHolder colorSettings = new SceneImageInfo.ColorSettingsHolder();

        public ButtonViewControl()
        {
            InitializeComponent();
        }

        public RemanentProperty<string> TextRemanentProperty
        {
            // Created on first read, so every access to Text goes through this single instance;
            // "Button" is the default label, which the DelegateCommand setter treats as
            // replaceable.
            get { if (textRemanentProperty == null) textRemanentProperty = new RemanentProperty<string>(this, "Text", "Button", true, 0, false, null, null, true); return textRemanentProperty; }
        }

        public string Text { get { return TextRemanentProperty.Value; } set { TextRemanentProperty.Value = value; } }

        public RemanentProperty<WpfColorsEnum> ForegroundRemanentProperty
        {
            get
            {
                // The null check on the holder makes this initialisation run once; the starting
                // brush is applied here because OnForegroundChanged is only wired as a change
                // callback.
                if (colorSettings.ColorSetting == null)
                {
                    base.Foreground = new SolidColorBrush(PtzViewControl.GetWpfColor(WpfColorsEnum.Wheat, 254, '\u0097'));
                    colorSettings.ColorSetting = new RemanentProperty<WpfColorsEnum>(this, "F3037B46249CCBE50C9E73F3DD5878A4",
                        WpfColorsEnum.Wheat, true, 0, false, null, OnForegroundChanged, true);
                }

                return colorSettings.ColorSetting;
            }
        }

        /// <summary>
        /// Gets or sets the color of the button text.
        /// </summary>
        public WpfColorsEnum Foreground { get { return ForegroundRemanentProperty.Value; } set { ForegroundRemanentProperty.Value = value; } }

        private void OnForegroundChanged(WpfColorsEnum oldValue, WpfColorsEnum newValue)
        {
            base.Foreground = new SolidColorBrush(PtzViewControl.GetWpfColor(newValue, 730, 'ʳ'));
        }

        public RemanentProperty<string> DelegateCommandPathRemanentProperty
        {
            get
            {
                // Built once and stored in ButtonCommandPathProperty, with its inline editor and
                // its dialog attached before first use.
                if (ButtonCommandPathProperty == null)
                {
                    RemanentProperty<string> property = new RemanentProperty<string>(this,
                        "C6E54C81CC8F3B4988AA51E5E305A95F",
                        string.Empty, true, 0, false, null, OnDelegateCommandPathChanged, true);
                    property.GetCustomInplacePropertyEditor = CreateInplaceEditor;
                    property.PropertyDialog = ShowDelgateCommandDialog;
                    ButtonCommandPathProperty = property;
                }

                return ButtonCommandPathProperty;
            }
        }

        public string DelegateCommandPath { get { return DelegateCommandPathRemanentProperty.Value; } set { DelegateCommandPathRemanentProperty.Value = value; } }

        private void OnDelegateCommandPathChanged(string oldValue, string newValue)
        {
            // An unmatched path, for example before the command list has loaded, leaves
            // DelegateCommand null and defers resolution to OnPublicDelegateCommandsChanged.
            DelegateCommand = Model.PublicDelegateCommands.Where(command => command.FullText == DelegateCommandPath).FirstOrDefault();

            if (DelegateCommand == null)
            {
                App.Model.PublicDelegateCommandsChanged += OnPublicDelegateCommandsChanged;
                return;
            }

            if (ViewNode != null) ViewNode.Modified();
        }

        void OnPublicDelegateCommandsChanged()
        {
            NodeDelegateCommand publicDelegateCommand = Model.PublicDelegateCommands.Where(command => command.FullText == DelegateCommandPath).FirstOrDefault();
            // Stays subscribed until a matching command appears, and unsubscribes only after a
            // successful match.
            if (!(publicDelegateCommand is NodeDelegateCommand)) return;

            if (App.Model != null && App.Model.PublicDelegateCommandsChanged != null) App.Model.PublicDelegateCommandsChanged -= OnPublicDelegateCommandsChanged;

            DelegateCommand = publicDelegateCommand;
        }

        private FrameworkElement CreateInplaceEditor()
        {
            // A read-only display: the OneWay binding mirrors Text without writing edits back.
            var textBlock = new TextBlock();
            var binding = new Binding("Text");
            binding.Source = this;
            binding.Mode = BindingMode.OneWay;

            textBlock.SetBinding(TextBlock.TextProperty, binding);
            return textBlock;
        }

        public NodeDelegateCommand DelegateCommand
        {
            get { return ButtonCommand; }
            set
            {
                object previousText = default(object);

                // Guards against re-entry when writing DelegateCommandPath below leads back
                // through the path change handler, which resolves the same command.
                if (value == DelegateCommand) return;

                previousText = String.Empty;
                if (ButtonCommand != null) previousText = ButtonCommand.Text;

                ButtonCommand = value;

                if (value == null) DelegateCommandPath = String.Empty;
                else DelegateCommandPath = DelegateCommand.FullText;

                // Text follows the new command only if the user has not customised it. Example:
                // Text "Button" with a command named "Open" becomes "Open"; switching later to
                // "Close" replaces "Open" because it matches the previous command's text; a typed
                // "Go" is kept.
                if (value != null && (string.IsNullOrEmpty(Text) || Text == TextRemanentProperty.DefaultValue || Text == previousText as string)) Text = DelegateCommand.Text;

                NotifyPropertyChanged("DelegateCommand");
            }
        }

        public async Task<bool> ShowDelgateCommandDialog()
        {
            DialogContext context = new DialogContext();
            context.owner = this;
            context.dialog = new DialogBox<DelegateCommandSelectorControl>("Select command", DialogButton.Ok | DialogButton.Cancel, this);
            // The dialog is started before the tree marking, and it is awaited only at the end, so
            // the node flags below are set while it opens.
            Task<DialogButtonResult> dialogTask = context.dialog.ShowAsync();

            // All flags are cleared first, so only nodes marked in the next pass stay selected.
            foreach (NodeBase node in Model.Root.DescendantsAndSelf)
            {
                node.SetNodeIsSelected(false);
            }

            foreach (NodeBase node in Model.Root.DescendantsAndSelf)
            {
                if (!node.IsHidden() && node.PublicNodeDelegateCommands.Any())
                {
                    node.SetNodeIsSelected(true);
                    // Ancestors are marked too, so every path from the root down to a
                    // command-bearing node is included.
                    foreach (NodeBase ancestor in node.AncestorsToRoot)
                    {
                        ancestor.SetNodeIsSelected(true);
                    }
                }
            }

            // Deferred to the dispatcher so the dialog's tree exists before it is expanded.
            Dispatcher.BeginInvoke(new Action(context.RefreshTreeOnDispatcher));

            DialogButtonResult result = await dialogTask;
            bool accepted = false;
            // Close or Cancel both yield false.
            if (result == DialogButtonResult.Ok) accepted = true;

            return accepted;
        }

        private sealed class DialogContext
        {
            public DialogBox<DelegateCommandSelectorControl> dialog;

            public ButtonViewControl owner;

            /// <summary>
            /// Selecting the node is queued as a second dispatcher call so the expansion is
            /// processed first; it is skipped when no command is bound.
            /// </summary>
            public void RefreshTreeOnDispatcher()
            {
                dialog.DialogControl.ServerTree.ExpandAll();

                if (owner.DelegateCommand != null)
                {
                    owner.Dispatcher.BeginInvoke(new Action(SelectNode));
                }
            }

            public void SelectNode()
            {
                dialog.DialogControl.ServerTree.SelectItem(owner.DelegateCommand.Node);
            }
        }
    }
}
