/*
 * Code-behind for a view editor, where keys and zoom-grid gestures drive the node's
 * AdornableContainer. The constructor fills the control-type combo box and makes the control
 * focusable so the key handlers receive keys, and regaining enabled state refocuses it. A drag
 * rectangle adorns the controls inside it, and a modified double-click in edit mode places a new
 * view control and selects only it.
 */
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Threading;
using System.Runtime.CompilerServices;
using System.Windows.Browser;
using go1984Silverlight.ViewModels.Tree.Servers;
using go1984Silverlight.ViewModels.Tree.Servers.Server.Cameras.Camera;
using go1984Silverlight.ViewModels.Tree.Servers.Server.Cameras.Camera.Month.Day;
using go1984Silverlight.ViewModels.Tree.Servers.Server.Cameras.Camera.Month.Day.Scene;
using go1984Silverlight.ViewModels.Tree.Servers.Server.Events.Event;
using System.Xml.Linq;
using weldavia.SL.Controls;
using weldavia.SL.Core;
using System.Security;
using go1984Silverlight.ViewModels.Tree.Servers.Server;
using go1984Silverlight.ViewModels.Tree.Servers.Server.Cameras;
using go1984Silverlight.ViewModels.Tree.Views.View.ViewControls;

namespace go1984Silverlight.ViewModels.Tree.Views.View
{
    public sealed partial class ViewDetail : ViewNodeControl
    {
        public ViewDetail()
        {
            // Required to initialize variables
            InitializeComponent();
            // Offers the keys of ViewNode.ViewControls as the choices.
            ViewControlComboBox.ItemsSource = ViewNode.ViewControls.Keys;

            // Without this the control cannot take focus, so KeyUp would never reach
            // ViewDetail_KeyUp.
            IsTabStop = true;
        }

        void ViewDetail_IsEnabledChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            Focus();
        }

        void ViewDetail_KeyUp(object sender, KeyEventArgs e)
        {

            // Escape works in two stages: the first press clears any selection, and a press with
            // nothing selected resets the zoom.
            if (e.Key == Key.Escape)
            {
                if (Node.AdornableContainer.SelectedObjects.Any())
                {
                    // UnselectAllCommand
                    Node.AdornableContainer.UnselectAllCommand.Execute(null);
                }
                else
                {
                    ZoomArea.ZoomAnimator.Reset();
                }
            }
            if (e.Key == Key.Delete)
            {
                if (Node.AdornableContainer.SelectedObjects.Any())
                {
                    // DeleteCommand
                    Node.AdornableContainer.DeleteCommand.Execute(null);
                }
            }

        }

        void ViewGrid_AreaSelected(object sender, ZoomGrid.AreaSelectedEventArgs e)
        {
            // Select Rectangle Selected

            foreach( AdornableControl aView in (from AdornableControl en in Node.AdornableContainer.AdornableControls
                                                          where (en.Left > e.SelectedRectXPos
                                                          && en.Top > e.SelectedRectYPos
                                                          && ( en.Left + en.Width ) < ( e.SelectedRectXPos + e.SelectedRectWidth )
                                                          && ( en.Top + en.Height ) < ( e.SelectedRectYPos + e.SelectedRectHeight ))
                                                          select en ) ) {
                // Containment is strict, so a control touching an edge is skipped: with
                // SelectedRectXPos 10, a control at Left 10 fails since 10 > 10 is false. Controls
                // that are already adorned stay adorned.
                aView.IsAdorned = true;
            }


        }

        void ViewGrid_DoubleClick(object sender, ZoomGrid.DoubleClickEventArgs e)
        {
            // Either Ctrl or Alt is enough to continue; a plain double-click does nothing.
            if ((Keyboard.Modifiers & (ModifierKeys.Control | ModifierKeys.Alt)) == ModifierKeys.None) return;

            if (!Node.AdornableContainer.EditMode) return;

            // Create New Adorner

            ViewControl viewControl = Node.CreateSelectedViewControl();

            viewControl.AddedManual();

            Point point = e.Position;

            ContentControl adorner = new AdornableControl(point.X, point.Y);

            // A new control starts at 80 by 40 and can be resized down to 10 by 10.
            adorner.Width = 80;
            adorner.Height = 40;
            adorner.MinHeight = 10;
            adorner.MinWidth = 10;

            ( adorner as AdornableControl ).Content = viewControl;
            var adornableControl = ( adorner as AdornableControl );

            Node.AdornableContainer.AddAdornerControl( adornableControl );

            // Select Adorner

            Node.AdornableContainer.UnselectAllCommand.Execute(null);

            // The earlier unselect leaves this new control as the only selection.
            adornableControl.IsAdorned = true;

            // Marks the double-click as consumed.
            e.Handled = true;

        }

    }
}
