/*
 * Defines a note-carrying attribute for structs, plus static helpers that each perform one
 * Silverlight UI operation only when the XOR of their two key arguments equals a fixed value. The
 * operations are starting a storyboard, setting a render origin or margin, reading point or
 * transform values, taking a minimum, reading panel children or clipboard text, and transforming a
 * point. On a key mismatch a helper does nothing or returns a fallback. The helpers share no
 * state, and three nested types only hold fields.
 */
namespace App.Effects
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Runtime.InteropServices;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Documents;
    using System.Windows.Ink;
    using System.Windows.Media;
    using System.Windows.Media.Animation;
    using weldavia.SL.Controls;

    /// <summary>
    /// Usable on structs only, at most once per struct.
    /// </summary>
    [AttributeUsage(AttributeTargets.Struct, Inherited=true, AllowMultiple=false)]
    internal sealed class NoteAttribute : Attribute
    {
        private string note;

        public string Note
        {
            get
            {
                return this.note;
            }
            set
            {
                this.note = value;
            }
        }

        [System.Security.SecuritySafeCritical]
        internal static void StartStoryboard<T0>(T0 storyboard, int keyA, char keyB) where T0 : Storyboard
        {
            if ((keyA ^ keyB) == 42)
            {
                storyboard.Begin();
            }
        }

        [System.Security.SecuritySafeCritical]
        internal static void SetRenderOrigin<T0>(T0 element, Point origin, int keyA, short keyB) where T0 : UIElement
        {
            // Any key pair whose XOR is not 24 leaves the current origin in place.
            if ((keyA ^ keyB) == 24)
            {
                element.RenderTransformOrigin = origin;
            }
        }

        [System.Security.SecuritySafeCritical]
        internal static double ReadPointCoordinate(ref Point point, char keyA, short keyB)
        {
            // Subtracting 11 maps an XOR of 11 to X and 12 to Y; every other pair returns the
            // fixed fallback instead of throwing.
            switch ((keyA ^ keyB) - 11)
            {
                case 0:
                    return point.X;
                case 1:
                    return point.Y;
                default:
                    return 0.49939871772921535;
            }
        }

        [System.Security.SecuritySafeCritical]
        internal static double MinimumValue(double first, double second, char keyA, short keyB)
        {
            // On a key mismatch first comes back unchanged, so the result is not necessarily the
            // smaller value.
            if ((keyA ^ keyB) == 104)
            {
                return Math.Min(first, second);
            }

            return first;
        }

        [System.Security.SecuritySafeCritical]
        internal static double ReadTransformValue<T0>(T0 transform, int keyA, int keyB) where T0 : CompositeTransform
        {
            // XOR results 21 through 24 select TranslateX, TranslateY, ScaleX and CenterX in that
            // order; e.g. 23 gives ScaleX.
            switch ((keyB ^ keyA) - 21)
            {
                case 0:
                    return transform.TranslateX;
                case 1:
                    return transform.TranslateY;
                case 2:
                    return transform.ScaleX;
                case 3:
                    return transform.CenterX;
                default:
                    return 1.1253975611529061;
            }
        }

        [System.Security.SecuritySafeCritical]
        internal static UIElementCollection GetChildren<T0>(T0 panel, char keyA, short keyB) where T0 : Panel
        {
            // Callers must handle null, which is returned whenever the keys do not match.
            if ((keyA ^ keyB) == 34)
            {
                return panel.Children;
            }

            return null;
        }

        [System.Security.SecuritySafeCritical]
        internal static string ReadClipboardText(int keyA, int keyB)
        {
            // Returns null unless the keys XOR to 97.
            if ((keyB ^ keyA) == 97)
            {
                return Clipboard.GetText();
            }

            return null;
        }

        [System.Security.SecuritySafeCritical]
        internal static void SetMargin<T0>(T0 element, Thickness margin, char keyA, char keyB) where T0 : FrameworkElement
        {
            if ((keyB ^ keyA) == 57)
            {
                element.Margin = margin;
            }
        }

        [System.Security.SecuritySafeCritical]
        internal static Point TransformPoint<T0>(T0 transform, Point point, char keyA, int keyB) where T0 : GeneralTransform
        {
            // On a mismatch the point is returned untransformed rather than failing.
            if ((keyB ^ keyA) == 56)
            {
                return transform.Transform(point);
            }

            return point;
        }

        /// <summary>
        /// Groups a layout grid, a flag for whether it has loaded, and a storyboard.
        /// </summary>
        internal sealed class AnimationState
        {
            internal Grid LayoutGrid;
            internal bool IsLoaded;
            internal Storyboard Animation;
        }

        internal sealed class ElementState
        {
            internal FrameworkElement Element;
            internal bool IsActive;
        }

        [StructLayout(LayoutKind.Auto)]
        internal struct ControlCache
        {
            /// <summary>
            /// Maps each RemanentBase to a list of other RemanentBase items, kept beside one button
            /// per item and the host grid.
            /// </summary>
            internal Dictionary<RemanentBase, List<RemanentBase>> RelatedItems;
            internal Dictionary<RemanentBase, Button> Buttons;
            internal Grid Host;
        }
    }
}
