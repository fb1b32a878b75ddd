/*
 * Declares, for one part of a partial dialog class, its controls as internal fields and two
 * GridRect collections that start as null.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using weldavia.SL.Controls;

namespace go1984Silverlight.ViewModels.Tree.Views
{
    public sealed partial class AddViewDialog : FocusUserControl
    {
        /// <summary>
        /// Internal access lets any code in the same assembly reach these controls.
        /// </summary>
        internal Grid LayoutGrid;
        internal TextBox PtzTextBox;
        internal TextBox CameraTextBox;
        internal TextBox ColumnCountTextBox;
        internal TextBox DescriptionTextBox;
        internal ComboBox ResolutionComboBox;
        internal ListBox CameraListBox;
        internal CheckBox RecordCheckBox;
        internal CheckBox AllCheckBox;
        internal CheckBox AllowOverlapCheckBox;
        internal CheckBox SecondCheckBox;
        internal CheckBox LockAspectCheckBox;

        /// <summary>
        /// Maps each Grid key to its list of GridRect values; it is null until assigned.
        /// </summary>
        private Dictionary<Grid, List<GridRect>> rectsByGrid = null;
        /// <summary>
        /// Nested lists of GridRect values, null until assigned.
        /// </summary>
        private List<List<GridRect>> gridRows = null;

    }
}
