using System;
using System.Windows;
using System.Windows.Controls;
using System.ComponentModel;
using weldavia.SL.Core;
using System.Collections.Generic;
using System.Linq;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using weldavia.Core;

namespace weldavia.SL.Controls
{
    /// <summary>
    /// Displays a grid editor for the selected object(s)
    /// </summary>
    public sealed class PropertyGrid : Control
    {
        #region Bindable Properties
        public static readonly DependencyProperty SelectedObjectsProperty = DependencyProperty.Register(RemanentExtensions.GetRemanentName(() => default(PropertyGrid).SelectedObjects), typeof(System.Collections.Generic.IEnumerable<object>), typeof(PropertyGrid), new PropertyMetadata(SelectedObjectsChanged));
        public static readonly DependencyProperty PropertyContainerProperty = DependencyProperty.Register(RemanentExtensions.GetRemanentName(() => default(PropertyGrid).PropertyContainer), typeof(object), typeof(PropertyGrid), new PropertyMetadata(PropertyContainerChanged));
        #endregion

        #region Fields
        private Dictionary<RemanentBase, List<RemanentBase>> RowToRemanentPropertiesMap_;
        private Dictionary<RemanentBase, Button> RowToEditButtonMap_;
        #endregion

        #region Constructor
        /// <summary>
        /// Initializes a new instance of the <see cref="PropertyGrid"/> class.
        /// </summary>
        public PropertyGrid()
        {
            this.DefaultStyleKey = typeof(PropertyGrid);
        }
        #endregion

        #region Overrides
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            this.LayoutGrid = (Grid)GetTemplateChild("LayoutGrid");
            RefreshPropertyGrid();
        }
        #endregion

        #region Properties
        /// <summary>Gets or sets the selected object's whose properties will be edited.</summary>
        public ObservableCollection<object> SelectedObjects
        {
            get { return (ObservableCollection<object>)GetValue(SelectedObjectsProperty); }
            set { SetValue(SelectedObjectsProperty, value); }
        }

        /// <summary>Gets or sets the object whose properties are edited when no objects are selected.</summary>
        public object PropertyContainer
        {
            get { return GetValue(PropertyContainerProperty); }
            set { SetValue(PropertyContainerProperty, value); }
        }

        /// <summary>Gets or sets the grid that holds the rows.</summary>
        private Grid LayoutGrid { get; set; }

        /// <summary>Gets or sets whether several objects are edited and each row needs an edit button.</summary>
        private bool IsEditButtonRequired { get; set; }
        #endregion

        #region Registered Properties
        /// <summary>
        /// Called when the <see cref="SelectedObjectsProperty"/> is changed.
        /// </summary>
        /// <param name="d">The dependency object.</param>
        /// <param name="e">An instance containing the event data.</param>
        private static void SelectedObjectsChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            PropertyGrid propertyGrid = d as PropertyGrid;

            if (propertyGrid != null)
            {
                ObservableCollection<object> oldValue = e.OldValue as ObservableCollection<object>;

                if (oldValue != null)
                    oldValue.CollectionChanged -= propertyGrid.SelectedObjects_CollectionChanged;

                if (propertyGrid.SelectedObjects != null)
                    propertyGrid.SelectedObjects.CollectionChanged += propertyGrid.SelectedObjects_CollectionChanged;

                propertyGrid.RefreshPropertyGrid();
            }
        }

        /// <summary>
        /// Called when the <see cref="PropertyContainerProperty"/> is changed.
        /// </summary>
        /// <param name="d">The dependency object.</param>
        /// <param name="e">An instance containing the event data.</param>
        private static void PropertyContainerChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is PropertyGrid)
                (d as PropertyGrid).RefreshPropertyGrid();
        }
        #endregion

        #region Event Handlers
        private void SelectedObjects_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            RefreshPropertyGrid();
        }
        #endregion

        #region Methods
        /// <summary>
        /// Refreshes the property grid.
        /// </summary>
        private void RefreshPropertyGrid()
        {
            if (LayoutGrid == null)
                return;

            if (DesignerProperties.IsInDesignTool)
                return;

            RecreateLayout();

            List<object> objects = new List<object>();

            if (SelectedObjects != null)
            {
                if (SelectedObjects.Any())
                    objects.AddRange(SelectedObjects);
            }

            if (!objects.Any())
            {
                if (PropertyContainer != null)
                    objects.Add(PropertyContainer);
            }

            if(!objects.Any())
                return;

            object firstObject = objects.First();

            if (firstObject == null)
                return;

            IEnumerable<RemanentBase> properties = firstObject.GetRemanentProperties().Where(x => x.Editable);
            
            foreach (RemanentBase property in properties)
            {
                List<RemanentBase> listProperties = new List<RemanentBase>();
                
                listProperties.Add(property);

                bool isAvailable = true;

                foreach (var obj in objects)
                {
                    var remanentProperties = obj.GetRemanentProperties();
                    bool hasProperty = false;

                    foreach (var listProperty in remanentProperties)
                    {
                        if (property.GetType() == listProperty.GetType() && property.PropertyName == listProperty.PropertyName)
                        {
                            hasProperty = true;

                            if (property != listProperty)
                                listProperties.Add(listProperty);

                            break;
                        }
                    }

                    if (!hasProperty)
                    {
                        isAvailable = false;
                        break;
                    }
                }

                if (!isAvailable)
                    continue;

                AddPropertyRow(listProperties);
            }
        }

        /// <summary>
        /// Adds a row editing the given properties; the first one is shown and edited, the others follow its value.
        /// </summary>
        /// <param name="properties">The matching properties of all edited objects.</param>
        private void AddPropertyRow(IEnumerable<RemanentBase> properties)
        {
            if (properties == null)
                return;

            if (!properties.Any())
                return;

            IsEditButtonRequired = properties.Count() > 1;

            RemanentBase property = properties.First();

            bool allValuesEqual = true;
            dynamic firstProperty = property;

            IEnumerable<RemanentBase> otherProperties = properties.Where(x => x != property);

            foreach (RemanentBase otherProperty in otherProperties)
            {
                dynamic other = otherProperty;

                if (!Equals(firstProperty.Value, other.Value))
                {
                    allValuesEqual = false;
                    break;
                }
            }

            AddNewRow();

            int lastrowindex = LayoutGrid.RowDefinitions.Count() - 1;

            // Add property label
            PropertyLabel pl = new PropertyLabel();
            pl.Text = property.PropertyName;
            pl.BorderThickness = new System.Windows.Thickness(1);
            pl.BorderBrush = ThemeSystemBrushes.ControlLightBrush;

            Grid.SetColumn(pl, 0);
            Grid.SetRow(pl, lastrowindex);

            LayoutGrid.Children.Add(pl);

            var editor = property.GetInplacePropertyEditor(this);

            property.Changed += OnPropertyChanged;

            RowToRemanentPropertiesMap.Add(property, new List<RemanentBase>(otherProperties));

            editor.Margin = new System.Windows.Thickness(1);

            PropertyValue pv = new PropertyValue();

            pv.BorderThickness = new System.Windows.Thickness(1);
            pv.BorderBrush = ThemeSystemBrushes.ControlLightBrush;
            pv.Content = editor;

            FrameworkElement valueElement;

            if (IsEditButtonRequired)
            {
                var pGrid = new Grid();
                pGrid.ColumnDefinitions.Add(new ColumnDefinition());
                
                pGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(25) });
                pGrid.Children.Add(pv);
                Grid.SetColumn(pv, 0);

                Button editButton = new Button();

                editButton.Content = "...";

                editButton.Click += editButton_Click;
                editButton.IsEnabled = !allValuesEqual;

                editButton.Tag = property;
                pGrid.Children.Add(editButton);
                Grid.SetColumn(editButton, 1);

                RowToEditButtonMap.Add(property, editButton);

                valueElement = pGrid;
            }
            else
            {
                valueElement = pv;
            }

            Grid.SetColumn(valueElement, 2);
            Grid.SetRow(valueElement, lastrowindex);

            LayoutGrid.Children.Add(valueElement);
        }

        /// <summary>
        /// Recreates the dynamic layout for the grid.
        /// </summary>
        private void RecreateLayout()
        {
            foreach (RemanentBase property in RowToRemanentPropertiesMap.Keys)
                property.Changed -= OnPropertyChanged;

            RowToRemanentPropertiesMap.Clear();
            RowToEditButtonMap.Clear();
            LayoutGrid.Children.Clear();
            LayoutGrid.RowDefinitions.Clear();
            FillGrid();
        }

        /// <summary>
        /// Fills the grid.
        /// </summary>
        private void FillGrid()
        {
            int row = 0;

            // Row 0 is the header row
            AddNewRow();

            row = LayoutGrid.RowDefinitions.Count() - 1;

            TextBlock pl = new TextBlock();
            pl.Text = ConstantHolder.PropertyLabelText;
            pl.HorizontalAlignment = System.Windows.HorizontalAlignment.Center;
            pl.VerticalAlignment = System.Windows.VerticalAlignment.Bottom;

            pl.FontWeight = FontWeights.Bold;

            Grid.SetColumn(pl, 0);
            Grid.SetRow(pl, row);

            LayoutGrid.Children.Add(pl);

            TextBlock pv = new TextBlock();
            
            pv.Text = ConstantHolder.PropertyValueText;
            pv.HorizontalAlignment = System.Windows.HorizontalAlignment.Center;
            pv.VerticalAlignment = System.Windows.VerticalAlignment.Bottom;

            pv.FontWeight = FontWeights.Bold;

            Grid.SetColumn(pv, 1);
            Grid.SetRow(pv, row);
            
            LayoutGrid.Children.Add(pv);
        }

        /// <summary>
        /// Called when a remanent property changes.
        /// </summary>
        /// <param name="obj">The object.</param>
        private void OnPropertyChanged(RemanentBase obj)
        {
            ApplyValueToOtherProperties(obj);
        }

        /// <summary>
        /// Adds a new row.
        /// </summary>
        private void AddNewRow()
        {
            // Add a new row
            RowDefinition newRow = new RowDefinition();
            
            newRow.Height = new GridLength(25);
            LayoutGrid.RowDefinitions.Add(newRow);
        }

        /// <summary>
        /// Handles the Click event of the editButton control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.Windows.RoutedEventArgs"/> instance containing the event data.</param>
        private void editButton_Click(object sender, RoutedEventArgs e)
        {
            Button editButton = sender as Button;

            if (editButton == null)
                return;

            var property = editButton.Tag as RemanentBase;

            if (property == null)
                return;

            ApplyValueToOtherProperties(property);
        }

        /// <summary>
        /// Copies the value of the given property to the matching properties of the other edited objects.
        /// </summary>
        /// <param name="startBase">The property whose value is copied.</param>
        private void ApplyValueToOtherProperties(RemanentBase startBase)
        {
            if (startBase == null)
                return;

            dynamic remBase = startBase;

            foreach (var item in RowToRemanentPropertiesMap[startBase])
            {
                dynamic target = item;
                target.Value = remBase.Value;
            }

            if (IsEditButtonRequired)
                RowToEditButtonMap[startBase].IsEnabled = false;
        }
        #endregion

        #region Internal Properties
        /// <summary>
        /// Returns the map for a row's property to the matching properties of the other objects.
        /// </summary>
        Dictionary<RemanentBase, List<RemanentBase>> RowToRemanentPropertiesMap
        {
            get
            {
                if (RowToRemanentPropertiesMap_ == null)
                    this.RowToRemanentPropertiesMap_ = new Dictionary<RemanentBase, List<RemanentBase>>();

                return RowToRemanentPropertiesMap_;
            }
        }

        /// <summary>
        /// Returns the map for a row's property to its edit button.
        /// </summary>
        Dictionary<RemanentBase, Button> RowToEditButtonMap
        {
            get
            {
                if (RowToEditButtonMap_ == null)
                    this.RowToEditButtonMap_ = new Dictionary<RemanentBase, Button>();

                return RowToEditButtonMap_;
            }
        }
        #endregion
    }
}
