/*
 * A rectangle view control whose fill colour, stroke colour and stroke thickness are each held in
 * a RemanentProperty wrapper. Each wrapper is created lazily on first access, given this control,
 * the plain property's name and a default value. The plain properties only read and write the
 * wrapper's Value. The constructor loads the control's XAML once.
 */
using weldavia.SL.Controls;
using weldavia.SL.Core;
using System;
using System.Windows;

namespace go1984Silverlight.ViewModels.Tree.Views.View.ViewControls
{
    [PresetTag(Name = "Rectangle")]
    public class RectangleViewControl : ViewControl
    {
        /// <summary>
        /// Set by InitializeComponent so the XAML is loaded at most once per instance.
        /// </summary>
        private bool _contentLoaded;

        private RemanentProperty<WpfColorsEnum> _fillRemanentProperty;
        public RemanentProperty<WpfColorsEnum> FillRemanentProperty
        {
            // The wrapper is built on first use, so reading Fill never meets null; nameof keeps
            // the passed name in step with a rename of Fill.
            get { return _fillRemanentProperty ?? (_fillRemanentProperty = new RemanentProperty<WpfColorsEnum>(this, nameof(Fill), (WpfColorsEnum)49)); }
        }

        public WpfColorsEnum Fill
        {
            get { return FillRemanentProperty.Value; }
            set { FillRemanentProperty.Value = value; }
        }

        private RemanentProperty<WpfColorsEnum> _strokeRemanentProperty;
        public RemanentProperty<WpfColorsEnum> StrokeRemanentProperty
        {
            get { return _strokeRemanentProperty ?? (_strokeRemanentProperty = new RemanentProperty<WpfColorsEnum>(this, nameof(Stroke), (WpfColorsEnum)66)); }
        }

        public WpfColorsEnum Stroke
        {
            get { return StrokeRemanentProperty.Value; }
            set { StrokeRemanentProperty.Value = value; }
        }

        private RemanentProperty<double> _strokeThicknessRemanentProperty;
        public RemanentProperty<double> StrokeThicknessRemanentProperty
        {
            // Thickness starts at 1 unless a value is set.
            get { return _strokeThicknessRemanentProperty ?? (_strokeThicknessRemanentProperty = new RemanentProperty<double>(this, nameof(StrokeThickness), 1d)); }
        }

        public double StrokeThickness
        {
            get { return StrokeThicknessRemanentProperty.Value; }
            set { StrokeThicknessRemanentProperty.Value = value; }
        }

        public RectangleViewControl()
        {
            InitializeComponent();
        }
        /// <summary>
        /// The flag is set before LoadComponent runs, so if loading throws, a later call returns
        /// without retrying.
        /// </summary>
        public void InitializeComponent()
        {
            if (_contentLoaded)
            {
                return;
            }
            _contentLoaded = true;
            Application.LoadComponent(this, new Uri("/go1984Silverlight;component/ViewModels/Tree/Views/View/ViewControls/RectangleViewControl.xaml", UriKind.Relative));
        }
    }
}
