/*
 * Loads the month layout from XAML once and exposes the bound MonthNode, copying a hovered scene
 * from a day onto it. Refresh reaches only the DayControl children of the day grid.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using go1984Silverlight.ViewModels.Tree.Servers.Server.Cameras.Camera.Month;

namespace go1984Silverlight.UserControls
{
    public sealed class MonthControl : UserControl
    {
        /// <summary>
        /// Set in InitializeComponent from the XAML element named "grdDaysWrapper".
        /// </summary>
        internal Grid MonthGrid;

        private bool _contentLoaded;

        public MonthControl()
        {
            InitializeComponent();
        }

        private MonthNode DataContextMonthNode
        {
            // Null when the DataContext is not a MonthNode.
            get { return DataContext as MonthNode; }
        }

        private void DayControlOnSceneHovered(object sender, DayControl.SceneHoveredEventArgs args)
        {
            // Requires the DataContext to be a MonthNode.
            DataContextMonthNode.HoveredScene = args.Scene;
        }

        public void Refresh()
        {
            // Other kinds of grid children are skipped.
            IEnumerable<DayControl> visibleDays = MonthGrid.Children.Where(e => e is DayControl).Select(e => e as DayControl);

            foreach (DayControl component in visibleDays)
                component.Refresh();
        }

        /// <summary>
        /// InitializeComponent
        /// </summary>
        public void InitializeComponent()
        {
            if (_contentLoaded)
                return;

            _contentLoaded = true;

            global::System.Windows.Application.LoadComponent(this, new global::System.Uri("/UserControls/MonthControl.xaml", global::System.UriKind.Relative));

            this.MonthGrid = (global::System.Windows.Controls.Grid)this.FindName("grdDaysWrapper");
        }
    }
}
