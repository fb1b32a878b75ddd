/*
 * Wraps a text block's content, colour, font size and alignment in lazily created RemanentProperty
 * objects, and each plain property reads or writes its wrapper's Value. The colour and size
 * wrappers push every change onto the base control through callbacks, while the alignment wrapper
 * rewrites one value on validation. The constructor loads the XAML markup once, guarded by a flag.
 * A nested state holder and a seconds-to-TimeSpan helper sit alongside.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using System.Windows.Shapes;

namespace go1984Silverlight.ViewModels.Tree.Views.View.ViewControls
{
    using weldavia.SL.Controls;
    using weldavia.SL.Core;

    [PresetTag(Name = "TextBlock")]
    public class TextBlockViewControl : ViewControl
    {
        public TextBlockViewControl()
            : base()
        {
            this.InitializeComponent();
        }

        private RemanentProperty<string> __TextRemanentProperty;
        public RemanentProperty<string> TextRemanentProperty
        {
            get
            {
                // Unlike the other wrappers, this one is built from the owner alone, with no name,
                // default or change callback.
                if (this.__TextRemanentProperty == null)
                    this.__TextRemanentProperty = new RemanentProperty<string>(this);
                return this.__TextRemanentProperty;
            }
        }
        public string Text
        {
            get { return this.TextRemanentProperty.Value; }
            set { this.TextRemanentProperty.Value = value; }
        }

        private RemanentProperty<WpfColorsEnum> __ForegroundRemanentProperty;
        public RemanentProperty<WpfColorsEnum> ForegroundRemanentProperty
        {
            get
            {
                if (this.__ForegroundRemanentProperty == null)
                {
                    // The base brush is set to white before the wrapper exists, so the control
                    // already shows the default colour before any change runs the callback.
                    base.Foreground = WpfColorsEnum.White.ToSolidColorBrush();
                    this.__ForegroundRemanentProperty =
                        new RemanentProperty<WpfColorsEnum>(
                            this, "ForegroundRemanentProperty", WpfColorsEnum.White,
                            resetOnLoadFailure: true,
                            priority: 0,
                            whenChangedValueAction: (o, n) => base.Foreground = n.ToSolidColorBrush(),
                            validate: null);
                }
                return this.__ForegroundRemanentProperty;
            }
        }
        /// <summary>
        /// This property hides the base Foreground, which is why the callbacks must write through
        /// base.
        /// </summary>
        public WpfColorsEnum Foreground
        {
            get { return this.ForegroundRemanentProperty.Value; }
            set { this.ForegroundRemanentProperty.Value = value; }
        }

        private RemanentProperty<double> __FontSizeRemanentProperty;
        public RemanentProperty<double> FontSizeRemanentProperty
        {
            get
            {
                if (this.__FontSizeRemanentProperty == null)
                    this.__FontSizeRemanentProperty =
                        new RemanentProperty<double>(
                            this, "FontSizeRemanentProperty", 14,
                            resetOnLoadFailure: true,
                            priority: 0,
                            whenChangedValueAction: (o, n) => base.FontSize = n,
                            validate: null);
                return this.__FontSizeRemanentProperty;
            }
        }
        public double FontSize
        {
            get { return this.FontSizeRemanentProperty.Value; }
            set { this.FontSizeRemanentProperty.Value = value; }
        }

        public RemanentProperty<TextAlignment> TextAlignmentRemanentProperty
        {
            get
            {
                if (this.AlignmentProperty == null)
                    this.AlignmentProperty = new RemanentProperty<TextAlignment>(
                        this, "TextAlignmentRemanentProperty", TextAlignment.Center, validate: (o, n) =>
                        n == TextAlignment.Justify ? TextAlignment.Center : n);
                return this.AlignmentProperty;
            }
        }
        public TextAlignment TextAlignment
        {
            get { return this.TextAlignmentRemanentProperty.Value; }
            set { this.TextAlignmentRemanentProperty.Value = value; }
        }

        public void InitializeComponent()
        {
            if (this.TextBlockContentLoaded)
                return;
            this.TextBlockContentLoaded = true;
            System.Windows.Application.LoadComponent(this, new System.Uri("/go1984Silverlight;component/ViewModels/Tree/Views/View/ViewControls/TextBlockViewControl.xaml", System.UriKind.Relative));
        }

        internal sealed class RectangleState
        {
            internal Stack<Rectangle> RectangleStack;
            internal Dictionary<Rectangle, DateTime> RectangleTimestamps;
            internal bool IsActive;

            /// <summary>
            /// The constructor leaves the stack and dictionary null, so a caller must assign them
            /// before use.
            /// </summary>
            internal RectangleState()
            {
            }
        }

        [System.Security.SecuritySafeCritical]
        internal static TimeSpan SecondsToTimeSpan(double seconds, int key1, int key2)
        {
            // The seconds convert only when key1 XOR key2 equals 27, and otherwise TimeSpan.Zero
            // is returned. For example, keys 24 and 3 give 27, so 2.5 returns 2.5 seconds, while
            // keys 24 and 24 give 0 and return zero.
            return (key1 ^ key2) == 27 ? TimeSpan.FromSeconds(seconds) : default(TimeSpan);
        }
    }
}
