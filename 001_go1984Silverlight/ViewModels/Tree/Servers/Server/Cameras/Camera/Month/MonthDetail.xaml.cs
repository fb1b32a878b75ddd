/*
 * Code-behind for a month view that loads its XAML once, binds named parts to fields, and reacts
 * to input on a zoomable grid. A right-click sets slide targets that place a thumbnail near the
 * pointer, then starts the open storyboard. A double-click on a hovered scene adds that scene to
 * the tree and starts playback. When the bound node changes, the refresh subscription moves from
 * the old node to the new one, so the month control follows only the current node. Three static
 * helpers return their value only when the XOR of two keys matches a fixed constant.
 */
namespace go1984Silverlight.ViewModels.Tree.Servers.Server.Cameras.Camera.Month
{
    using go1984Silverlight.UserControls;
    using go1984Silverlight.ViewModels.Tree.Servers.Server.Cameras.Camera.Month.Day.Scene;
    using weldavia.SL.Controls;
    using System;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;
    using System.Windows.Media;
    using System.Windows.Media.Animation;

    public sealed class MonthDetail : MonthNodeControl
    {
        internal Storyboard OpenAnimation;
        private DoubleAnimation SlideAnimation;
        internal ZoomGrid ZoomContainer;
        internal MonthControl MonthView;
        internal CompositeTransform ContentTransform;
        internal FadeInTemplatedControl FadeInControl;

        // field
        bool IsSLInitializeComponent;

        public MonthDetail()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Places the thumb 30 units from the pointer. When pointer plus a measured thumb size plus
        /// 30 exceeds a measured grid size, it flips to the left or above; otherwise it goes to the
        /// right or below.
        /// </summary>
        private void GridMouseRightButtonDown(object sender, MouseEventArgs e)
        {
            var Grid = sender as Grid;
            if (Grid != null)
            {
                var oMouse = e.GetPosition((UIElement)Grid);

                if (oMouse.X + ServerNode.MeasureElement(Thumb, 141, 157) + 30 > ServerNode.MeasureElement(Grid, 973, 989))
                {
                    if (oMouse.Y + ServerNode.MeasureElement(Thumb, 424, 441) + 30 > ServerNode.MeasureElement(Grid, 23, 6))
                    {
                        SlideAnimation.To = oMouse.X - ServerNode.MeasureElement(Thumb, 938, 954) - 30;
                        VerticalSlideAnimation.To = oMouse.Y - ServerNode.MeasureElement(Thumb, 168, 185) - 30;
                    }
                    else
                    {
                        SlideAnimation.To = oMouse.X - ServerNode.MeasureElement(Thumb, 268, 284) - 30;
                        VerticalSlideAnimation.To = oMouse.Y + 30;
                    }
                }
                else
                {
                    if (oMouse.Y + ServerNode.MeasureElement(Thumb, 502, 487) + 30 > ServerNode.MeasureElement(Grid, 2, 19))
                    {
                        SlideAnimation.To = oMouse.X + 30;
                        // In this branch the upward offset uses the thumb's actual height instead
                        // of a measured size.
                        VerticalSlideAnimation.To = oMouse.Y - Thumb.ActualHeight - 30;
                    }
                    else
                    {
                        SlideAnimation.To = oMouse.X + 30;
                        VerticalSlideAnimation.To = oMouse.Y + 30;
                    }
                }

                // The targets above are always set, but the storyboard starts only when both the
                // thumb and the transform were found.
                if (Thumb != null && ContentTransform != null)
                {
                    OpenAnimation.Begin();
                }
            }
        }

        // doubleclick
        private void ZoomGridDoubleClick(object sender, ZoomGrid.DoubleClickEventArgs e)
        {
            // With no hovered scene, the event is left unhandled.
            if (Node.HoveredScene != null)
            {
                // The hovered scene is added to the tree first, and the node that comes back is
                // the one played; the cast expects that node to be a SceneNode.
                var HoveredScene = (SceneNode)Node.AddToTree(Node.HoveredScene);

                HoveredScene.Play();

                // Marks the shared play manager as playing once the scene has started.
                App.Model.Root.PlayManager.Playing = true;

                e.Handled = true;
            }
        }

        private void DisplayChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // On a display change, restarts the month timer and then resets the zoom animator.
            MonthNode.StartTimer(ServerDetail.GetCollapsedTimer(FadeInControl, 804, '\u0345'), 196, 216);
            ZoomContainer.ZoomAnimator.Reset();
        }

        private void NodeChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Unsubscribes the old node before subscribing the new one, so a replaced node no
            // longer refreshes this view; values that are null or not a MonthNode are skipped.
            MonthNode oMonthNode_Old = e.OldValue as MonthNode, oMonthNode_New;

            if (oMonthNode_Old is MonthNode)
            {
                oMonthNode_Old.Refresh -= MonthNodeRefresh;
            }

            if ((oMonthNode_New = e.NewValue as MonthNode) is MonthNode)
            {
                oMonthNode_New.Refresh += MonthNodeRefresh;
            }
        }

        private void MonthNodeRefresh(object sender, MonthNode.RefreshEventArgs e)
        {
            MonthView.Refresh();
        }

        /// <summary>
        /// A flag makes repeated calls do nothing. An element of the wrong type throws at its cast,
        /// while a missing name leaves its field null.
        /// </summary>
        public void InitializeComponent()
        {
            if (IsSLInitializeComponent) return;
            IsSLInitializeComponent = true;

            Application.LoadComponent(this, new Uri("/go1984Silverlight;component/ViewModels/Tree/Servers/Server/Cameras/Camera/Month/MonthDetail.xaml", UriKind.Relative));

            OpenAnimation = (Storyboard)FindName("ScenePlayModeStoryboard");
            SlideAnimation = (DoubleAnimation)FindName("MonthTransformDoubleAnimation");
            VerticalSlideAnimation = (DoubleAnimation)FindName("MonthTransformDoubleAnimation2");

            ZoomContainer = (ZoomGrid)FindName("Grid");
            MonthView = (MonthControl)FindName("Month");

            Thumb = (ThumbControl)FindName("Thumb");
            ContentTransform = (CompositeTransform)FindName("MonthTransform");
            FadeInControl = (FadeInTemplatedControl)FindName("ContextMenuFadeInTemplatedControl");
        }

        [System.Security.SecuritySafeCritical]
        internal static int CompareStrings(string first, string second, char key1, int key2)
        {
            // Returns the culture-sensitive comparison when the keys XOR to 49, and otherwise 0,
            // which reads as equal.
            return (key1 ^ key2) == 49 ? string.Compare(first, second) : 0;
        }
        [System.Security.SecuritySafeCritical]
        internal static string GetOsVersion(weldavia.SL.Core.Global global, int key1, int key2)
        {
            // Returns the OS version only when the keys XOR to 122, and otherwise null.
            return (key1 ^ key2) == 122 ? global.OSVersion : null;
        }
        [System.Security.SecuritySafeCritical]
        internal static string RemoveTrailingCharacter(string value, int key1, int key2)
        {
            // Drops the last character when the keys XOR to 123; an empty string throws here
            // because the length would be -1.
            return (key1 ^ key2) == 123 ? value.Substring(0, value.Length - 1) : null;
        }
    }
}
