/*
 * Drives a templated content control whose look depends on one input, DistanceInSeconds: each
 * change to it, and each size change, recomputes Scale and Opacity. OnApplyTemplate binds those
 * two one-way onto named parts of the template. Rotate and Translate are not computed here;
 * whatever a caller sets on them flows through the same bindings into the template's
 * PlaneProjection Y rotation and CompositeTransform X translation. The bindings exist only after
 * the template is applied, so values set earlier reach the visuals once OnApplyTemplate runs.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;
using System.Windows.Data;

namespace weldavia.SL.Controls
{
    public sealed class FadeByTimeTemplatedControl : ContentControl
	{
        public static readonly DependencyProperty RotateProperty = DependencyProperty.Register("Rotate", typeof(double), typeof(FadeByTimeTemplatedControl), new PropertyMetadata(new PropertyChangedCallback(OnRotatePropertyChanged)));

        public static readonly DependencyProperty ScaleProperty = DependencyProperty.Register("Scale", typeof(double), typeof(FadeByTimeTemplatedControl), new PropertyMetadata(new PropertyChangedCallback(OnScalePropertyChanged)));

        public static readonly DependencyProperty TranslateProperty = DependencyProperty.Register("Translate", typeof(double), typeof(FadeByTimeTemplatedControl), new PropertyMetadata(new PropertyChangedCallback(OnTranslatePropertyChanged)));

        public static readonly DependencyProperty OpacityProperty = DependencyProperty.Register("Opacity", typeof(double), typeof(FadeByTimeTemplatedControl), new PropertyMetadata(new PropertyChangedCallback(OnOpacityPropertyChanged)));

        public static readonly DependencyProperty DistanceInSecondsProperty = DependencyProperty.Register("DistanceInSeconds", typeof(double), typeof(FadeByTimeTemplatedControl), new PropertyMetadata(new PropertyChangedCallback(OnDistanceInSecondsPropertyChanged)));

        public FadeByTimeTemplatedControl()
        {
            // Setting DefaultStyleKey makes the platform look up the default style by this type,
            // and with it the template that holds the named parts fetched in OnApplyTemplate.
            this.DefaultStyleKey = (typeof(FadeByTimeTemplatedControl));
            // Each size change recomputes Scale and Opacity from the current DistanceInSeconds.
            this.SizeChanged += new SizeChangedEventHandler((sender, e) => UpdateControlValues());
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            var grid_Faded = this.GetTemplateChild("Grid_Faded") as Grid;
            var planeProjection = this.GetTemplateChild("PlaneProjection") as PlaneProjection;
            var compositeTransform = this.GetTemplateChild("CompositeTransform") as CompositeTransform;

            // Bindings are made only when both the projection and the transform parts are found;
            // otherwise the template parts keep their own values.
            if (planeProjection is PlaneProjection)
            {
                if (compositeTransform is CompositeTransform)
                {
                    var rotateBinding = new Binding(@"Rotate");
                    rotateBinding.Source = (this);
                    rotateBinding.Mode = (BindingMode.OneWay);
                    planeProjection.SetBinding(PlaneProjection.RotationYProperty, rotateBinding);

                    // Scale feeds both axes, so the content is always scaled uniformly.
                    var scaleXBinding = new Binding(@"Scale");
                    scaleXBinding.Source = (this);
                    scaleXBinding.Mode = (BindingMode.OneWay);
                    compositeTransform.SetBinding(CompositeTransform.ScaleXProperty, scaleXBinding);

                    var scaleYBinding = new Binding(@"Scale");
                    scaleYBinding.Source = (this);
                    scaleYBinding.Mode = (BindingMode.OneWay);
                    compositeTransform.SetBinding(CompositeTransform.ScaleYProperty, scaleYBinding);

                    var translateXBinding = new Binding(@"Translate");
                    translateXBinding.Source = (this);
                    translateXBinding.Mode = (BindingMode.OneWay);
                    compositeTransform.SetBinding(CompositeTransform.TranslateXProperty, translateXBinding);

                    var opacityBinding = new Binding(@"Opacity");
                    opacityBinding.Source = (this);
                    opacityBinding.Mode = (BindingMode.OneWay);
                    grid_Faded.SetBinding(UIElement.OpacityProperty, opacityBinding);
                }
            }
        }

        void UpdateControlValues()
        {
            // Scale is set to 1.0 whatever the distance, so only opacity varies with
            // DistanceInSeconds.
            Scale = 1.0;

            // The expression is 1.2 - 0.8 * exp(Sigmoid). At distance 0, Sigmoid is 0, giving 1.2
            // - 0.8 = 0.4. At distance 6, Sigmoid is 0.5, giving about 1.2 - 1.32 = -0.12. At
            // distance -6, Sigmoid is -0.5, giving about 0.71.
            Opacity = 1.0 - System.Math.Exp(Sigmoid(DistanceInSeconds, 1, 6)) * 0.8 + 0.2;
        }

        /// <summary>
        /// Odd step function: about 0 for values between -zeroValue and +zeroValue, rising toward 1
        /// above +zeroValue and falling toward -1 below -zeroValue. It is exactly 0.5 at +zeroValue
        /// and -0.5 at -zeroValue, and a smaller positiveThreshold makes both steps sharper.
        /// </summary>
        double Sigmoid(double value, double positiveThreshold = 1, double zeroValue = 10)
        {
            double k = positiveThreshold;

            // Multiplying the exponential by itself gives exp(2(value - zeroValue)/k), so 1/c is a
            // logistic step that falls from 1 to 0 as value passes zeroValue, being 0.5 exactly
            // there.
            double c = 1 + System.Math.Exp((value - zeroValue) / k) * System.Math.Exp((value - zeroValue) / k);

            // q is the same step centred on -zeroValue. In the middle range 1/c is near 1 and 1/q
            // near 0, so the result there stays near 0.
            double q = 1 + System.Math.Exp((value + zeroValue) / k) * System.Math.Exp((value + zeroValue) / k);

            return 1 - 1 / c - 1 / q;
        }

        #region business-logic

        public double Rotate
        {
            get { return (double)this.GetValue(RotateProperty); }
            set { this.SetValue(RotateProperty, value); }
        }

        static void OnRotatePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var control = d as FadeByTimeTemplatedControl;
        }

        public double Scale
        {
            get { return (double)this.GetValue(ScaleProperty); }
            set { this.SetValue(ScaleProperty, value); }
        }

        static void OnScalePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var control = d as FadeByTimeTemplatedControl;
        }

        public double Translate
        {
            get { return (double)this.GetValue(TranslateProperty); }
            set { this.SetValue(TranslateProperty, value); }
        }

        static void OnTranslatePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var control = d as FadeByTimeTemplatedControl;
        }

        public double Opacity
        {
            get { return (double)this.GetValue(OpacityProperty); }
            set { this.SetValue(OpacityProperty, value); }
        }

        static void OnOpacityPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var control = d as FadeByTimeTemplatedControl;
        }

        public double DistanceInSeconds
        {
            get { return (double)this.GetValue(DistanceInSecondsProperty); }
            set { this.SetValue(DistanceInSecondsProperty, value); }
        }

        static void OnDistanceInSecondsPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // The as-cast yields null for any other owner, and then nothing is recomputed.
            var control = d as FadeByTimeTemplatedControl;
            // A new distance immediately recomputes Scale and Opacity, which the template bindings
            // then pass on to the visuals.
            if (control != null) control.UpdateControlValues();
        }

        #endregion //business-logic
    }
}
