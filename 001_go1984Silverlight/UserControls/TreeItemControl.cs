/*
 * A templated control for one tree entry: once its template is applied, it moves the node's custom
 * element into the template's WorkSpace grid and forwards double-clicks to the node, which it
 * reads from DataContext on every access. The static members are one-line wrappers around
 * framework and library calls, marked SecuritySafeCritical.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Security;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Threading;
using System.Xml.Linq;
using weldavia.SL.Controls;
using weldavia.SL.Core;

namespace go1984Silverlight.UserControls
{
    /// <summary>
    /// The DefaultStyleKey set in the constructor makes the control take its default template from
    /// the style keyed on this type.
    /// </summary>
    public sealed class TreeItemControl : Control
    {
        private Grid mWorkSpace;
        public TreeItemControl()
        {
            this.DefaultStyleKey = typeof(TreeItemControl);
        }

        public ViewModels.NodeBase.NodeBase Node
        {
            get { return DataContext as ViewModels.NodeBase.NodeBase; }
        }

        private Grid WorkSpace
        {
            get { return mWorkSpace; }
            set { mWorkSpace = value; }
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            // The template must contain a Grid named WorkSpace. A missing part, or one of another
            // type, stops template application with an exception.
            WorkSpace = GetTemplateChild("WorkSpace") as Grid;

            if (WorkSpace == null)
                throw new Exception("Template part 'WorkSpace' ของ TreeItemControl ไม่สามารถสร้างได้");

            // Without a node view model there is nothing to host, so the double-click handler is
            // not registered either.
            if (Node == null)
                return;

            if (Node.HasCustomTreeItemControl)
            {
                // A re-applied template can find the element already in place, so it is not added
                // twice.
                if (WorkSpace.Children.IndexOf(Node.CustomTreeItemControl) != -1)
                    this.Nop();
                else
                {
                    // An element can have only one parent, so it is first removed from any Grid
                    // that still holds it, such as the WorkSpace of an earlier template.
                    if ((Node.CustomTreeItemControl as FrameworkElement).Parent is Grid parentGrid)
                        parentGrid.Children.Remove(Node.CustomTreeItemControl);

                    WorkSpace.Children.Add(Node.CustomTreeItemControl);
                }
            }

            this.RegisterDoubleClick((element, position, args) =>
            {
                // DataContext can change or be cleared after registration, so the node is read
                // again on each double-click.
                if (Node == null)
                    return;

                // The node's return value decides whether the event counts as handled.
                args.Handled = Node.TreeItemDoubleClick();
            }, null);
        }

        [SecuritySafeCritical]
        internal static TaskAwaiter AwaitTask(Task task)
        {
            return task.GetAwaiter();
        }

        [SecuritySafeCritical]
        internal static void SetImageSource(Image image, ImageSource source)
        {
            {
                image.Source = source;
            }
        }

        [SecuritySafeCritical]
        internal static bool IsCancelled(ref CancellationToken token)
        {
            return token.IsCancellationRequested;
        }

        [SecuritySafeCritical]
        internal static XElement GetChildElement(XContainer container, XName name)
        {
            return container.Element(name);
        }

        [SecuritySafeCritical]
        internal static int ReadStream(Stream stream, byte[] buffer, int offset, int count)
        {
            return stream.Read(buffer, offset, count);
        }

        [SecuritySafeCritical]
        internal static DispatcherOperation BeginInvokeAction(Dispatcher dispatcher, Action action)
        {
            return dispatcher.BeginInvoke(action);
        }

        [SecuritySafeCritical]
        internal static void SetMinHeight(FrameworkElement element, double value)
        {
            element.MinHeight = value;
        }

        [SecuritySafeCritical]
        internal static string[] GetResourceNames(Assembly assembly)
        {
            return assembly.GetManifestResourceNames();
        }

        [SecuritySafeCritical]
        internal static WebRequest CreateWebRequest(string url)
        {
            return WebRequest.Create(url);
        }

        [SecuritySafeCritical]
        internal static string DecryptString(string value, string key)
        {
            return value.Decrypt(key);
        }

        /// <summary>
        /// Pairs a remanent colour property with a flag, IsSet, that records whether it has been
        /// assigned.
        /// </summary>
        internal struct ColorStateHolder
        {
            internal bool IsSet;
            internal RemanentProperty<WpfColorsEnum> ColorProperty;
        }

        [SecuritySafeCritical]
        internal static string DecryptString(string value, string key, char key1, char key2)
        {
            return (key1 ^ key2) == 64 ? value.Decrypt(key) : null;
        }
    }
}
