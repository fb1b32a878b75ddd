/*
 * Provides a base user control for tree-node views that stays hidden until shown, then flips into
 * view by animating RotationX on its own PlaneProjection. The constructor builds one projection
 * and two storyboards, and FadeIn and FadeOut share them. Each of those two methods stops the
 * other's storyboard before starting its own, so only one animation drives RotationX at a time.
 * Subclasses hook in through FadeInBegin, FadeInCompleted and TreeSelected. NodeControl<T> adds a
 * typed view of the DataContext.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Threading;
using go1984Silverlight.ViewModels.Tree;
using go1984Silverlight.ViewModels.Tree.Servers;
using go1984Silverlight.ViewModels.Tree.Servers.Server;

namespace go1984Silverlight.ViewModels.NodeBase
{
    public abstract class NodeControlBase : UserControl
    {
        #region Constructor
        protected NodeControlBase()
        {
            // Starts collapsed so it takes no layout space until FadeIn runs.
            Visibility = Visibility.Collapsed;
            Foreground = new SolidColorBrush(ServerPropertiesDialog.ResolveColor(287, 'ŋ'));
            PlaneProjection = new PlaneProjection();
            // The same instance is both the rendered Projection and the animation target, so the
            // storyboards move what is drawn.
            Projection = PlaneProjection;

            Duration fadeInDuration = new Duration(TimeSpan.FromMilliseconds(300));

            #region Setup FadeInStoryboard Animations
            // Rotates from -90 to 0 over 300 ms; BackEase with amplitude 0.1 adds a slight
            // overshoot at both ends.
            var fadeInAnimation_2X = new DoubleAnimation
            {
                From = -90,
                To = 0,
                Duration = fadeInDuration,
                EasingFunction = new BackEase
                {
                    Amplitude = 0.1,
                    EasingMode = EasingMode.EaseInOut
                }
            };

            Storyboard.SetTarget(fadeInAnimation_2X, PlaneProjection);
            Storyboard.SetTargetProperty(fadeInAnimation_2X, new PropertyPath(@"RotationX"));

            FadeInStoryboard = new Storyboard();
            FadeInStoryboard.Children.Add(fadeInAnimation_2X);
            FadeInStoryboard.Completed += FadeInStoryboardCompleted;
            #endregion

            #region Setup FadeOutStoryboard Animations
            // Has no From, so it animates from the current RotationX value to 90.
            var fadeOutAnimation_2X = new DoubleAnimation
            {
                To = 90,
                Duration = fadeInDuration,
                EasingFunction = new BackEase
                {
                    Amplitude = 0.1,
                    EasingMode = EasingMode.EaseInOut
                }
            };

            Storyboard.SetTarget(fadeOutAnimation_2X, PlaneProjection);
            Storyboard.SetTargetProperty(fadeOutAnimation_2X, new PropertyPath(@"RotationX"));

            FadeOutStoryboard = new Storyboard();
            FadeOutStoryboard.Children.Add(fadeOutAnimation_2X);
            // Collapses only after the rotation ends, so the flip-away stays visible while it
            // plays.
            FadeOutStoryboard.Completed += delegate
            {
                Visibility = Visibility.Collapsed;
            };
            #endregion
        }
        #endregion

        #region Protected Properties
        protected PlaneProjection PlaneProjection { get; set; }
        protected Storyboard FadeInStoryboard { get; set; }
        protected Storyboard FadeOutStoryboard { get; set; }
        #endregion

        #region Protected Virtual Methods
        protected virtual void FadeInBegin()
        {
        }

        protected virtual void FadeInCompleted()
        {
        }
        #endregion

        #region Private Methods
        /// <summary>
        /// Forwards storyboard completion to the overridable hook.
        /// </summary>
        private void FadeInStoryboardCompleted(object sender, EventArgs e)
        {
            FadeInCompleted();
        }
        #endregion

        #region Public Virtual Methods
        public virtual void TreeSelected(NodeBase node)
        {
        }
        #endregion

        #region Internal Methods
        /// <summary>
        /// FadeInBegin runs before the control becomes visible, so a subclass can prepare content
        /// first.
        /// </summary>
        internal void FadeIn()
        {
            FadeInBegin();
            PlaneProjection.CenterOfRotationX = 0;
            Visibility = Visibility.Visible;
            // FadeOut clears this immediately, so a control that is flipping away takes no clicks.
            IsHitTestVisible = true;
            FadeOutStoryboard.Stop();
            FadeInStoryboard.Begin();
        }

        internal void FadeOut()
        {
            PlaneProjection.CenterOfRotationX = 1;
            IsHitTestVisible = false;
            FadeInStoryboard.Stop();
            FadeOutStoryboard.Begin();
        }
        #endregion

        [System.Security.SecuritySafeCritical]
        internal static string CombinePaths(string first, string second, int key1, int key2)
        {
            // The case is picked by (key1 XOR key2) - 38. For example, 36 ^ 2 = 38 gives 0, which
            // simply concatenates. 39 ^ 0 gives 1, which joins the two strings with "=". Any other
            // value returns null.
            switch ((key1 ^ key2) - 38)
            {
                case 0:
                    return string.Concat(first, second);
                case 1:
                    return string.Concat(first, "=", second);
                default:
                    return null;
            }
        }
        [System.Security.SecuritySafeCritical]
        internal static string CombinePaths<T0, T1>(T0 first, T1 second, int key1, int key2)
        {
            // Has only the plain concatenation case, taken when key1 XOR key2 equals 38; otherwise
            // it returns null.
            return (key1 ^ key2) == 38 ? string.Concat(first, second) : null;
        }
    }

    public class NodeControl<T> : NodeControlBase where T : NodeBase
    {
        #region Constructor
        protected NodeControl()
        {
        }
        #endregion

        #region Protected Members
        /// <summary>
        /// The as-cast yields null when DataContext is unset or is not a T.
        /// </summary>
        protected T Node { get { return DataContext as T; } }
        #endregion
    }
}
