/*
 * Keeps a set of AdornableControl items on a design surface, tracks which ones are adorned
 * (selected), and exposes the editing actions on them as lazily created DelegateCommands that are
 * bound to menus. Selection changes go through IsAdornedChanged, which rebuilds SelectedObjects,
 * picks SelectedObject and refreshes command states. The arrange, z-order, delete, copy and paste
 * commands act on the adorned subset of Container. Each change calls CreateUndoPoint, which
 * restarts a 100 ms timer so that a burst of changes produces one XML snapshot. On the timer tick
 * the previous snapshot is pushed onto UndoStack; Undo pops it and reloads it through LoadFrom,
 * while UndoLoadingActive stops new undo points from being created.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Threading;
using System.Xml.Linq;
using weldavia.SL.Core;

namespace weldavia.SL.Controls
{
	/// <summary>
	/// Derives from NotifiableObject so that SelectedObject and PropertyControlName can raise
	/// change notifications through NotifyPropertyChanged, and implements ILoadSave so the whole
	/// surface round-trips through an XElement.
	/// </summary>
	public class AdornableContainer : weldavia.Core.NotifiableObject, ILoadSave
	{
		/// <summary>
		/// Backing list for Container. Its order is the order that BringToFront and SendToBack
		/// rearrange, and it is the list that undo clears and refills.
		/// </summary>
		readonly ObservableCollection<AdornableControl> _container = new ObservableCollection<AdornableControl>();
		/// <summary>
		/// Optional callback passed to the constructor. CreateUndoPoint invokes it on every call,
		/// even when the undo snapshot itself is debounced.
		/// </summary>
		private Action ModifiedAction { get; set; }
		object _selectedObject;
		public ObservableCollection<MenuItem> ContextMenuItems { get; set; }
		public ObservableCollection<MenuItem> ControlContextMenuItems { get; set; }
		/// <summary>
		/// Exposed through MenuItems. No code in this class adds anything to it.
		/// </summary>
		readonly ObservableCollection<Control> _menuItems = new ObservableCollection<Control>();

		public AdornableContainer(Action modifiedAction = null)
		{
			ModifiedAction = modifiedAction;
			ContextMenuItems = new ObservableCollection<MenuItem>();
			// Both properties refer to one collection, so control commands and Paste all end up in
			// the same menu.
			ControlContextMenuItems = ContextMenuItems;

			// Reading each command property here creates that command through its lazy getter, so
			// every menu command exists once the constructor returns.
			AddCommandToPopupMenu(ArrangeLeftCommand, ControlContextMenuItems);
			AddCommandToPopupMenu(ArrangeRightCommand, ControlContextMenuItems);
			AddCommandToPopupMenu(ArrangeTopCommand, ControlContextMenuItems);
			AddCommandToPopupMenu(ArrangeBottomCommand, ControlContextMenuItems);
			AddCommandToPopupMenu(ArrangeCenterHorizontalCommand, ControlContextMenuItems);
			AddCommandToPopupMenu(ArrangeCenterVerticalCommand, ControlContextMenuItems);
			AddCommandToPopupMenu(ArrangeWidthMaxCommand, ControlContextMenuItems);
			AddCommandToPopupMenu(ArrangeHeightMaxCommand, ControlContextMenuItems);
			AddCommandToPopupMenu(ArrangeWidthMinCommand, ControlContextMenuItems);
			AddCommandToPopupMenu(ArrangeHeightMinCommand, ControlContextMenuItems);
			AddCommandToPopupMenu(ArrangeDistanceHorizontalCommand, ControlContextMenuItems);
			AddCommandToPopupMenu(ArrangeDistanceVerticalCommand, ControlContextMenuItems);
			AddCommandToPopupMenu(BringToFrontCommand, ControlContextMenuItems);
			AddCommandToPopupMenu(SendToBackCommand, ControlContextMenuItems);
			AddCommandToPopupMenu(DeleteCommand, ControlContextMenuItems);
			AddCommandToPopupMenu(CopyCommand, ControlContextMenuItems);
			AddCommandToPopupMenu(CutCommand, ControlContextMenuItems);
			// Paste is added last, after Cut, and goes into the same shared collection as the
			// control commands.
			AddCommandToPopupMenu(PasteCommand, ContextMenuItems);
		}
		
		/// <summary>
		/// Restores properties and child items from element; a null element is ignored. Undo also
		/// calls this method, after clearing Container.
		/// </summary>
		public void LoadFrom(XElement element)
		{
			if (element == null)
				return;

			this.LoadProperties(element);
			// The callback gives every created item a back reference to this container, so the
			// item can report selection changes and undo points.
			this.LoadItems(element, Container, AdornableControl_ItemCreatedAction);

			// Skipped during undo so that reloading a snapshot does not immediately schedule a new
			// snapshot of itself.
			if (!UndoLoadingActive)
				CreateUndoPoint();

			// Rebuilds the selection from the loaded items' IsAdorned flags and refreshes command
			// states.
			IsAdornedChanged(null);
		}

		void AdornableControl_ItemCreatedAction(AdornableControl newItem)
		{
			newItem.AdornableContainer = this;
		}

		/// <summary>
		/// Writes the container's properties and all items in Container order. The undo timer uses
		/// this method to take snapshots.
		/// </summary>
		public void SaveTo(XElement element)
		{
			if (element == null)
				return;

			this.SaveProperties(element);
			this.SaveItems(element, Container);
		}

		/// <summary>
		/// Central selection refresh. SelectedObjects is cleared and refilled with the Content of
		/// each adorned control in Container order, so the first adorned control becomes
		/// SelectedObject. The argument is not read.
		/// </summary>
		internal void IsAdornedChanged(AdornableControl adornableControl)
		{
			SelectedObjects.Clear();

			foreach (var adornedControl in AdornedControls)
				SelectedObjects.Add(adornedControl.Content);

			// Selection changes count as undo points, except while an undo snapshot is being
			// loaded.
			if (!UndoLoadingActive)
				CreateUndoPoint();

			SelectedObject = SelectedObjects.FirstOrDefault();
			// Re-evaluates CanExecute on the commands, because most of them depend on
			// SelectedObjects.Count.
			Extensions.UpdateDelegateCommands(this);
		}

		public object SelectedObject
		{
			get { return _selectedObject; }
			set
			{
				// Reference comparison of objects; setting the same instance again raises no
				// notification.
				if (value == SelectedObject)
					return;

				_selectedObject = value;

				if (SelectedObject != null)
				{
					// Passing false reads only attributes declared on the object's own type, not
					// inherited ones.
					var attributes = SelectedObject.GetType().GetCustomAttributes(false);

					// Takes the Description of the first DescriptionAttribute found, or null when
					// the type has none, and stores it in PropertyControlName.
					var description = attributes.Where(customAttribute => customAttribute is DescriptionAttribute).Select(customAttribute => new { CustomAttribute = customAttribute, DescriptionAttribute = customAttribute as DescriptionAttribute }).Select(a => a.DescriptionAttribute.Description).FirstOrDefault();

					PropertyControlName = description;
				}
				else
					PropertyControlName = null;

				NotifyPropertyChanged(() => SelectedObject);
			}
		}

		string _propertyControlName;
		public string PropertyControlName
		{
			get { return _propertyControlName; }
			set
			{
				if (value == PropertyControlName)
					return;

				_propertyControlName = value;
				NotifyPropertyChanged(() => PropertyControlName);
			}
		}

		public ObservableCollection<object> SelectedObjects
		{
			// Created on first access and then reused, so bindings keep the same collection
			// instance while IsAdornedChanged clears and refills it.
			get { return _selectedObjects ?? (_selectedObjects = new ObservableCollection<object>()); }
		}
		ObservableCollection<object> _selectedObjects;

		/// <summary>
		/// The command object itself is used as the header, and its Image is shown as a 16 by 16
		/// icon.
		/// </summary>
		public void AddCommandToPopupMenu(DelegateCommand command, ObservableCollection<MenuItem> menuItems)
		{
			menuItems.Add(new MenuItem
			              {
							  Command = command,
							  Header = command,
							  Icon = new Image
							         {
										 Source = command.Image,
										 Height = 16d,
										 Width = 16d
							         }
			              });
		}

		public ObservableCollection<AdornableControl> Container
		{
			get
			{
				return _container;
			}
		}

		/// <summary>
		/// Sets the back reference before adding, then always schedules an undo point, whatever the
		/// state of UndoLoadingActive.
		/// </summary>
		public void AddAdornerControl(AdornableControl adornableControl)
		{
			adornableControl.AdornableContainer = this;
			Container.Add(adornableControl);
			CreateUndoPoint();
		}

		public IEnumerable<AdornableControl> AdornableControls
		{
			get
			{
				// Lazy projection of Container. Every enumeration reflects the current contents.
				return Container.Select(adornableControl => adornableControl);
			}
		}

		public IEnumerable<AdornableControl> AdornedControls
		{
			get
			{
				// Lazy filter. Each Count() or foreach re-runs it against the current IsAdorned
				// flags.
				return AdornableControls.Where(adornedControl => adornedControl.IsAdorned);
			}
		}

		/// <summary>
		/// Aligns or resizes the adorned controls relative to each other. With fewer than two
		/// adorned controls it does nothing; an unknown kind throws.
		/// </summary>
		void ArrangeAdornedControls(ArrangeKind arrangeKind)
		{
			if (AdornedControls.Count() < 2)
				return;

			switch (arrangeKind)
			{
				case ArrangeKind.Left:
					{
						// Every control takes the smallest Left; for example, Lefts 30 and 10 both
						// become 10. Right, Top and Bottom work the same way, with Max for Right
						// and Bottom.
						var left = AdornedControls.Select(adornedControl => adornedControl.Left).Min();
						foreach (var adornedControl in AdornedControls)
							adornedControl.Left = left;
					}
					break;

				case ArrangeKind.Right:
					{
						var right = AdornedControls.Select(adornedControl => adornedControl.Right).Max();
						foreach (var adornedControl in AdornedControls)
							adornedControl.Right = right;
					}
					break;

				case ArrangeKind.Top:
					{
						var top = AdornedControls.Select(adornedControl => adornedControl.Top).Min();
						foreach (var adornedControl in AdornedControls)
							adornedControl.Top = top;
					}
					break;

				case ArrangeKind.Bottom:
					{
						var bottom = AdornedControls.Select(adornedControl => adornedControl.Bottom).Max();
						foreach (var adornedControl in AdornedControls)
							adornedControl.Bottom = bottom;
					}
					break;

				case ArrangeKind.CenterHorz:
					{
						// Center of the span from the smallest Left to the largest Right. For a
						// smallest Left of 0 and a largest Right of 100, center is 50, and a
						// control 20 wide gets Left 40.
						var center = (AdornedControls.Select(adornedControl => adornedControl.Left).Min() + AdornedControls.Select(adornedControl => adornedControl.Right).Max()) / 2d;
						foreach (var adornedControl in AdornedControls)
							adornedControl.Left = center - adornedControl.ActualWidth / 2d;
					}
					break;

				case ArrangeKind.CenterVert:
					{
						var center = (AdornedControls.Select(adornedControl => adornedControl.Top).Min() + AdornedControls.Select(adornedControl => adornedControl.Bottom).Max()) / 2d;
						foreach (var adornedControl in AdornedControls)
							adornedControl.Top = center - adornedControl.ActualHeight / 2d;
					}
					break;

				case ArrangeKind.WidthMax:
					{
						// The target is the largest ActualWidth, assigned to Width. The Min cases
						// use the smallest value instead.
						var actualWidth = AdornedControls.Select(adornedControl => adornedControl.ActualWidth).Max();
						foreach (var adornedControl in AdornedControls)
							adornedControl.Width = actualWidth;
					}
					break;

				case ArrangeKind.HeightMax:
					{
						var actualHeight = AdornedControls.Select(adornedControl => adornedControl.ActualHeight).Max();
						foreach (var adornedControl in AdornedControls)
							adornedControl.Height = actualHeight;
					}
					break;

				case ArrangeKind.WidthMin:
					{
						var actualWidth = AdornedControls.Select(adornedControl => adornedControl.ActualWidth).Min();
						foreach (var adornedControl in AdornedControls)
							adornedControl.Width = actualWidth;
					}
					break;

				case ArrangeKind.HeightMin:
					{
						var actualHeight = AdornedControls.Select(adornedControl => adornedControl.ActualHeight).Min();
						foreach (var adornedControl in AdornedControls)
							adornedControl.Height = actualHeight;
					}
					break;


				case ArrangeKind.DistanceHorz:
					{
						// Equal gaps. Take Lefts 0, 30 and 100 with widths 10, 20 and 10, and
						// largest Right 110: the range is 110, the widths sum to 40, and the gap
						// is (110-40)/2 = 35. The new Lefts are 0, 45 and 100.
						var sumActualWidth = AdornedControls.Select(adornedControl => adornedControl.ActualWidth).Sum();
						var maxRight = AdornedControls.Select(adornedControl => adornedControl.Right).Max();
						var minLeft = AdornedControls.Select(adornedControl => adornedControl.Left).Min();
						var shadowRange = maxRight - minLeft;
						// Sorting by Left keeps the left-to-right order, and the leftmost control
						// stays where it is.
						var adornedControls = AdornedControls.OrderBy(adornedControl => adornedControl.Left).ToArray();
						var firstElement = adornedControls[0];

						var left = firstElement.Left;

						foreach (var adornedControl in adornedControls)
						{
							adornedControl.Left = left;
							// The next Left is the current Left plus this control's width plus one
							// gap. Count() re-queries AdornedControls, which still yields the same
							// controls here.
							left += adornedControl.ActualWidth + (shadowRange - sumActualWidth) / (AdornedControls.Count() - 1);
						}
					}
					break;

				case ArrangeKind.DistanceVert:
					{
						var sumActualHeight = AdornedControls.Select(adornedControl => adornedControl.ActualHeight).Sum();
						var maxBottom = AdornedControls.Select(adornedControl => adornedControl.Bottom).Max();
						var minTop = AdornedControls.Select(adornedControl => adornedControl.Top).Min();
						var shadowRange = maxBottom - minTop;
						// Vertical version of the spacing above, sorted by Top and using
						// ActualHeight.
						var adornedControls = AdornedControls.OrderBy(adornedControl => adornedControl.Top).ToArray();
						var firstElement = adornedControls[0];

						var top = firstElement.Top;

						foreach (var adornedControl in adornedControls)
						{
							adornedControl.Top = top;
							top += adornedControl.ActualHeight + (shadowRange - sumActualHeight) / (AdornedControls.Count() - 1);
						}
					}
					break;

				default:
					throw new ArgumentOutOfRangeException("arrangeKind");
			}
		}

		/// <summary>
		/// Moves the adorned controls by dx through their CompositeTransform. Controls with any
		/// other RenderTransform are skipped, and no undo point is created here.
		/// </summary>
		internal void TranslateX(double dx)
		{
			foreach (var adornedControl in AdornedControls)
			{
				var translateTransform = adornedControl.RenderTransform as CompositeTransform;

				if (translateTransform == null)
					continue;

				translateTransform.TranslateX = translateTransform.TranslateX + dx;
			}
		}

		internal void TranslateY(double dy)
		{
			foreach (var adornedControl in AdornedControls)
			{
				var translateTransform = adornedControl.RenderTransform as CompositeTransform;

				if (translateTransform == null)
					continue;

				translateTransform.TranslateY = translateTransform.TranslateY + dy;
			}
		}


		public ObservableCollection<Control> MenuItems
		{
			get { return _menuItems; }
		}

		DelegateCommand _selectAllCommand;
		public DelegateCommand SelectAllCommand
		{
			get
			{
				// Like every command property below, this one is created on first access with its
				// execute and can-execute methods, a name string and an image string, and is
				// reused afterwards.
				return _selectAllCommand ?? (_selectAllCommand = new DelegateCommand(SelectAllExecute,
					SelectAllCanExecute,
					"SelectAllCommand",
					"pack://application:,,,/weldavia.SL.Core;component/Resources/Select-All-icon24x24.png"));
			}
		}

		/// <summary>
		/// Enabled while fewer objects are selected than Container holds.
		/// </summary>
		bool SelectAllCanExecute(object parameter)
		{
			return SelectedObjects.Count < Container.Count;
		}

		void SelectAllExecute(object parameter)
		{
			// Only sets the flags. This method itself does not touch SelectedObjects.
			foreach (var adornableControl in AdornableControls)
				adornableControl.IsAdorned = true;
		}

		DelegateCommand _unselectAllCommand;
		public DelegateCommand UnselectAllCommand
		{
			get
			{
				return _unselectAllCommand ?? (_unselectAllCommand = new DelegateCommand(UnselectAllExecute,
					UnselectAllCanExecute,
					"UnselectAllCommand",
					"pack://application:,,,/weldavia.SL.Core;component/Resources/UnSelect-All-icon24x24.png"));
			}
		}

		bool UnselectAllCanExecute(object parameter)
		{
			return SelectedObjects.Count > 0;
		}

		void UnselectAllExecute(object parameter)
		{
			foreach (var adornableControl in AdornableControls)
				adornableControl.IsAdorned = false;
		}

		DelegateCommand _arrangeLeftCommand;
		public DelegateCommand ArrangeLeftCommand
		{
			get
			{
				return _arrangeLeftCommand ?? (_arrangeLeftCommand = new DelegateCommand(ArrangeLeftExecute,
					ArrangeLeftCanExecute,
					"ArrangeLeftCommand",
					"pack://application:,,,/weldavia.SL.Core;component/Resources/Arrange-Left-icon24x24.png"));
			}
		}

		/// <summary>
		/// Alignment needs at least two selected objects, which matches the guard in
		/// ArrangeAdornedControls.
		/// </summary>
		bool ArrangeLeftCanExecute(object parameter)
		{
			return SelectedObjects.Count > 1;
		}

		void ArrangeLeftExecute(object parameter)
		{
			ArrangeAdornedControls(ArrangeKind.Left);
		}

		DelegateCommand _arrangeRightCommand;
		public DelegateCommand ArrangeRightCommand
		{
			get
			{
				return _arrangeRightCommand ?? (_arrangeRightCommand = new DelegateCommand(ArrangeRightExecute,
					ArrangeRightCanExecute,
					"ArrangeRightCommand",
					"pack://application:,,,/weldavia.SL.Core;component/Resources/Arrange-Right-icon24x24.png"));
			}
		}

		bool ArrangeRightCanExecute(object parameter)
		{
			return SelectedObjects.Count > 1;
		}

		void ArrangeRightExecute(object parameter)
		{
			ArrangeAdornedControls(ArrangeKind.Right);
		}

		DelegateCommand _arrangeTopCommand;
		public DelegateCommand ArrangeTopCommand
		{
			get
			{
				return _arrangeTopCommand ?? (_arrangeTopCommand = new DelegateCommand(ArrangeTopExecute,
					ArrangeTopCanExecute,
					"ArrangeTopCommand",
					"pack://application:,,,/weldavia.SL.Core;component/Resources/Arrange-Top-icon24x24.png"));
			}
		}

		bool ArrangeTopCanExecute(object parameter)
		{
			return SelectedObjects.Count > 1;
		}

		void ArrangeTopExecute(object parameter)
		{
			ArrangeAdornedControls(ArrangeKind.Top);
		}

		DelegateCommand _arrangeBottomCommand;
		public DelegateCommand ArrangeBottomCommand
		{
			get
			{
				return _arrangeBottomCommand ?? (_arrangeBottomCommand = new DelegateCommand(ArrangeBottomExecute,
					ArrangeBottomCanExecute,
					"ArrangeBottomCommand",
					"pack://application:,,,/weldavia.SL.Core;component/Resources/Arrange-Bottom-icon24x24.png"));
			}
		}

		bool ArrangeBottomCanExecute(object parameter)
		{
			return SelectedObjects.Count > 1;
		}

		void ArrangeBottomExecute(object parameter)
		{
			ArrangeAdornedControls(ArrangeKind.Bottom);
		}

		DelegateCommand _arrangeCenterHorizontalCommand;
		public DelegateCommand ArrangeCenterHorizontalCommand
		{
			get
			{
				return _arrangeCenterHorizontalCommand ?? (_arrangeCenterHorizontalCommand = new DelegateCommand(ArrangeCenterHorizontalExecute,
					ArrangeCenterHorizontalCanExecute,
					"ArrangeCenterHorizontalCommand",
					"pack://application:,,,/weldavia.SL.Core;component/Resources/Arrange-Center-Horizontal-icon24x24.png"));
			}
		}

		bool ArrangeCenterHorizontalCanExecute(object parameter)
		{
			return SelectedObjects.Count > 1;
		}

		void ArrangeCenterHorizontalExecute(object parameter)
		{
			ArrangeAdornedControls(ArrangeKind.CenterHorz);
		}

		DelegateCommand _arrangeCenterVerticalCommand;
		public DelegateCommand ArrangeCenterVerticalCommand
		{
			get
			{
				return _arrangeCenterVerticalCommand ?? (_arrangeCenterVerticalCommand = new DelegateCommand(ArrangeCenterVerticalExecute,
					ArrangeCenterVerticalCanExecute,
					"ArrangeCenterVerticalCommand",
					"pack://application:,,,/weldavia.SL.Core;component/Resources/Arrange-Center-Vertical-icon24x24.png"));
			}
		}

		bool ArrangeCenterVerticalCanExecute(object parameter)
		{
			return SelectedObjects.Count > 1;
		}

		void ArrangeCenterVerticalExecute(object parameter)
		{
			ArrangeAdornedControls(ArrangeKind.CenterVert);
		}

		DelegateCommand _arrangeWidthMaxCommand;
		public DelegateCommand ArrangeWidthMaxCommand
		{
			get
			{
				return _arrangeWidthMaxCommand ?? (_arrangeWidthMaxCommand = new DelegateCommand(ArrangeWidthMaxExecute,
					ArrangeWidthMaxCanExecute,
					"ArrangeWidthMaxCommand",
					"pack://application:,,,/weldavia.SL.Core;component/Resources/Arrange-Width-Maximize-icon24x24.png"));
			}
		}

		bool ArrangeWidthMaxCanExecute(object parameter)
		{
			return SelectedObjects.Count > 1;
		}

		void ArrangeWidthMaxExecute(object parameter)
		{
			ArrangeAdornedControls(ArrangeKind.WidthMax);
		}

		DelegateCommand _arrangeHeightMaxCommand;
		public DelegateCommand ArrangeHeightMaxCommand
		{
			get
			{
				return _arrangeHeightMaxCommand ?? (_arrangeHeightMaxCommand = new DelegateCommand(ArrangeHeightMaxExecute,
					ArrangeHeightMaxCanExecute,
					"ArrangeHeightMaxCommand",
					"ArrangeWidthMaxCommand"));
			}
		}

		bool ArrangeHeightMaxCanExecute(object parameter)
		{
			return SelectedObjects.Count > 1;
		}

		void ArrangeHeightMaxExecute(object parameter)
		{
			ArrangeAdornedControls(ArrangeKind.HeightMax);
		}

		DelegateCommand _arrangeWidthMinCommand;
		public DelegateCommand ArrangeWidthMinCommand
		{
			get
			{
				return _arrangeWidthMinCommand ?? (_arrangeWidthMinCommand = new DelegateCommand(ArrangeWidthMinExecute,
					ArrangeWidthMinCanExecute,
					"ArrangeWidthMinCommand",
					"ArrangeWidthMaxCommand"));
			}
		}

		bool ArrangeWidthMinCanExecute(object parameter)
		{
			return SelectedObjects.Count > 1;
		}

		void ArrangeWidthMinExecute(object parameter)
		{
			ArrangeAdornedControls(ArrangeKind.WidthMin);
		}

		DelegateCommand _arrangeHeightMinCommand;
		public DelegateCommand ArrangeHeightMinCommand
		{
			get
			{
				return _arrangeHeightMinCommand ?? (_arrangeHeightMinCommand = new DelegateCommand(ArrangeHeightMinExecute,
					ArrangeHeightMinCanExecute,
					"ArrangeHeightMinCommand",
					"ArrangeWidthMaxCommand"));
			}
		}

		bool ArrangeHeightMinCanExecute(object parameter)
		{
			return SelectedObjects.Count > 1;
		}

		void ArrangeHeightMinExecute(object parameter)
		{
			ArrangeAdornedControls(ArrangeKind.HeightMin);
		}

		DelegateCommand _arrangeDistanceHorizontalCommand;
		public DelegateCommand ArrangeDistanceHorizontalCommand
		{
			get
			{
				return _arrangeDistanceHorizontalCommand ?? (_arrangeDistanceHorizontalCommand = new DelegateCommand(ArrangeDistanceHorizontalExecute,
					ArrangeDistanceHorizontalCanExecute,
					"ArrangeDistanceHorizontalCommand",
					"ArrangeWidthMaxCommand"));
			}
		}

		/// <summary>
		/// Spacing is enabled only for three or more selected objects.
		/// </summary>
		bool ArrangeDistanceHorizontalCanExecute(object parameter)
		{
			return SelectedObjects.Count > 2;
		}

		void ArrangeDistanceHorizontalExecute(object parameter)
		{
			ArrangeAdornedControls(ArrangeKind.DistanceHorz);
		}

		DelegateCommand _arrangeDistanceVerticalCommand;
		public DelegateCommand ArrangeDistanceVerticalCommand
		{
			get
			{
				return _arrangeDistanceVerticalCommand ?? (_arrangeDistanceVerticalCommand = new DelegateCommand(ArrangeDistanceVerticalExecute,
					ArrangeDistanceVerticalCanExecute,
					"ArrangeDistanceVerticalCommand",
					"ArrangeHeightMaxCommand"));
			}
		}

		bool ArrangeDistanceVerticalCanExecute(object parameter)
		{
			return SelectedObjects.Count > 2;
		}

		void ArrangeDistanceVerticalExecute(object parameter)
		{
			ArrangeAdornedControls(ArrangeKind.DistanceVert);
		}

		DelegateCommand _bringToFrontCommand;
		public DelegateCommand BringToFrontCommand
		{
			get
			{
				return _bringToFrontCommand ?? (_bringToFrontCommand = new DelegateCommand(BringToFrontExecute,
					BringToFrontCanExecute,
					"BringToFrontCommand",
					"pack://application:,,,/weldavia.SL.Core;component/Resources/MoveUp_5462.png"));
			}
		}

		bool BringToFrontCanExecute(object parameter)
		{
			return SelectedObjects.Count > 0;
		}

		/// <summary>
		/// Moves the adorned controls to the end of Container and keeps their relative order.
		/// </summary>
		void BringToFrontExecute(object parameter)
		{
			if (!AdornedControls.Any())
				return;

			// Copied to an array because the lazy query reads Container, and removing items while
			// enumerating it would modify the collection during the enumeration.
			var adornedControls = AdornedControls.ToArray();

			foreach (var adornedControl in adornedControls)
				Container.Remove(adornedControl);

			foreach (var adornedControl in adornedControls)
				Container.Add(adornedControl);
		}

		DelegateCommand _sendToBackCommand;
		public DelegateCommand SendToBackCommand
		{
			get
			{
				return _sendToBackCommand ?? (_sendToBackCommand = new DelegateCommand(SendToBackExecute,
					SendToBackCanExecute,
					"SendToBackCommand",
					"pack://application:,,,/weldavia.SL.Core;component/Resources/MoveDown_5462.png"));
			}
		}

		bool SendToBackCanExecute(object parameter)
		{
			return SelectedObjects.Count > 0;
		}

		/// <summary>
		/// Moves every non-adorned control to the end of Container, which leaves the adorned ones
		/// first.
		/// </summary>
		void SendToBackExecute(object parameter)
		{
			if (!AdornedControls.Any())
				return;

			// Captures the non-adorned controls, not the adorned ones. Reordering them achieves
			// the send-to-back effect.
			var adornedControls = AdornableControls.Where(adornableControl => !adornableControl.IsAdorned).ToArray();

			foreach (var adornedControl in adornedControls)
				Container.Remove(adornedControl);

			foreach (var adornedControl in adornedControls)
				Container.Add(adornedControl);
		}

		DelegateCommand _deleteCommand;
		public DelegateCommand DeleteCommand
		{
			get
			{
				return _deleteCommand ?? (_deleteCommand = new DelegateCommand(DeleteExecute,
					DeleteCanExecute,
					"DeleteCommand",
					"pack://application:,,,/weldavia.SL.Core;component/Resources/Eraser-2-icon24x24.png"));
			}
		}

		bool DeleteCanExecute(object parameter)
		{
			return SelectedObjects.Count > 0;
		}

		/// <summary>
		/// Removes all adorned controls from Container.
		/// </summary>
		void DeleteExecute(object parameter)
		{
			if (!AdornedControls.Any())
				return;

			var adornedControls = AdornedControls.ToArray();

			foreach (var adornedControl in adornedControls)
				Container.Remove(adornedControl);

			// The removed controls no longer count as selected. This call empties SelectedObjects
			// accordingly and schedules an undo point.
			IsAdornedChanged(null);
		}

		DelegateCommand _copyCommand;
		public DelegateCommand CopyCommand
		{
			get
			{
				return _copyCommand ?? (_copyCommand = new DelegateCommand(CopyExecute,
					CopyCanExecute,
					"CopyCommand",
					"pack://application:,,,/weldavia.SL.Core;component/Resources/Copy-icon24x24.png"));
			}
		}

		bool CopyCanExecute(object parameter)
		{
			return SelectedObjects.Count > 0;
		}

		void CopyExecute(object parameter)
		{
			// The clipboard payload is a Controls element tagged with the current
			// Global.Instance.Version, so that PasteExecute can reject data from a different
			// version.
			var element = new XElement("Controls", new XAttribute("TargetVersion", Global.Instance.Version));
			this.SaveItems(element, AdornedControls);
			System.Windows.Clipboard.SetText(element.ToString());
		}

		DelegateCommand _cutCommand;
		public DelegateCommand CutCommand
		{
			get
			{
				return _cutCommand ?? (_cutCommand = new DelegateCommand(CutExecute,
					CutCanExecute,
					"CutCommand",
					"pack://application:,,,/weldavia.SL.Core;component/Resources/Cut-icon24x24.png"));
			}
		}

		bool CutCanExecute(object parameter)
		{
			return SelectedObjects.Count > 0;
		}

		/// <summary>
		/// Runs Copy and then Delete through their command objects, so the clipboard is filled
		/// before the controls are removed.
		/// </summary>
		void CutExecute(object parameter)
		{
			CopyCommand.Execute(null);
			DeleteCommand.Execute(null);
		}

		DelegateCommand _pasteCommand;
		public DelegateCommand PasteCommand
		{
			get
			{
				return _pasteCommand ?? (_pasteCommand = new DelegateCommand(PasteExecute,
					PasteCanExecute,
					"PasteCommand",
					"pack://application:,,,/weldavia.SL.Core;component/Resources/Paste-icon24x24.png"));
			}
		}

		bool PasteCanExecute(object parameter)
		{
			return Clipboard.ContainsText();
		}

		void PasteExecute(object parameter)
		{
			try
			{
				// A parse failure or a missing TargetVersion attribute (null Attribute, then a
				// null dereference) raises an exception that the catch below turns into a message.
				var element = XElement.Parse(Clipboard.GetText());
				var targetVersion = element.Attribute("TargetVersion");

				// Pasting is refused unless the version strings are identical.
				if (targetVersion.Value != Global.Instance.Version)
				{
					MessageBox.Show("Die Versionsnummer des Fensterdesigners [" + Global.Instance.Version + "] ist nicht identisch mit der Versionsnummer der Kopiervorlage: " + targetVersion.Value);
					return;
				}

				// Clears the existing selection so that only the pasted items end up adorned.
				UnselectAllExecute(null);

				// Items are appended to Container, attached to this container and marked adorned.
				// IsAdornedChanged then makes them the selection and records an undo point.
				this.LoadItems(element, Container, newItem =>
		                                                   {
		                                                       newItem.AdornableContainer = this;
		                                                       newItem.IsAdorned = true;
		                                                   });
				IsAdornedChanged(null);
			}
			catch (Exception)
			{
				// Any exception during paste only shows a message; Container may already hold
				// items that were loaded before the failure.
				MessageBox.Show("Kopiervorlage kann nicht in diesem Fenster eingefügt werden.");
			}
		}

		DelegateCommand _undoCommand;
		public DelegateCommand UndoCommand
		{
			get
			{
				return _undoCommand ?? (_undoCommand = new DelegateCommand(UndoExecute,
					UndoCanExecute,
					"UndoCommand",
					"pack://application:,,,/weldavia.SL.Core;component/Resources/Undo-2-icon24x24.png"));
			}
		}

		/// <summary>
		/// Enabled while older snapshots remain on the stack. The latest snapshot sits in
		/// UndoLatch, not on the stack.
		/// </summary>
		bool UndoCanExecute(object parameter)
		{
			return UndoStack.Count > 0;
		}

		/// <summary>
		/// True only inside UndoExecute while a snapshot is loading. LoadFrom and IsAdornedChanged
		/// check it to avoid creating undo points.
		/// </summary>
		bool UndoLoadingActive { get; set; }

		/// <summary>
		/// Restores the previous snapshot: it clears Container, makes the popped snapshot the new
		/// latch, and loads it with undo points suppressed.
		/// </summary>
		void UndoExecute(object parameter)
		{
			Container.Clear();

			// The popped state becomes the latch, so the next timer tick pushes it back before it
			// saves the newer state.
			UndoLatch = UndoStack.Pop();
			UndoLoadingActive = true;

			try
			{
				LoadFrom(UndoLatch);
			}
			finally
			{
				// Reset in finally so that a failing load cannot leave undo points disabled.
				UndoLoadingActive = false;
			}

			UndoCommand.CanExecute(null);
		}

		DelegateCommand _enterEditModeCommand;
		public DelegateCommand EnterEditModeCommand
		{
			get
			{
				return _enterEditModeCommand ?? (_enterEditModeCommand = new DelegateCommand(EnterEditModeExecute,
					EnterEditModeCanExecute,
					"EnterEditModeCommand",
					"pack://application:,,,/weldavia.SL.Core;component/Resources/Edit-icon24x24.png"));
			}
		}

		/// <summary>
		/// The enter and leave commands are mutually exclusive, because both read the EditMode
		/// flag.
		/// </summary>
		bool EnterEditModeCanExecute(object parameter)
		{
			return !EditMode;
		}

		void EnterEditModeExecute(object parameter)
		{
			EditMode = true;
		}

		DelegateCommand _leaveEditModeCommand;
		public DelegateCommand LeaveEditModeCommand
		{
			get
			{
				return _leaveEditModeCommand ?? (_leaveEditModeCommand = new DelegateCommand(LeaveEditModeExecute,
					LeaveEditModeCanExecute,
					"LeaveEditModeCommand",
					"pack://application:,,,/weldavia.SL.Core;component/Resources/ZoomTotal.32.png"));
			}
		}

		bool LeaveEditModeCanExecute(object parameter)
		{
			return EditMode;
		}

		void LeaveEditModeExecute(object parameter)
		{
			EditMode = false;
		}

		DelegateCommand _increaseRasterSizeCommand;
		public DelegateCommand IncreaseRasterSizeCommand
		{
			get
			{
				return _increaseRasterSizeCommand ?? (_increaseRasterSizeCommand = new DelegateCommand(IncreaseRasterSizeExecute,
					IncreaseRasterSizeCanExecute,
					"IncreaseRasterSizeCommand",
					"ArrangeWidthMaxCommand"));
			}
		}

		bool IncreaseRasterSizeCanExecute(object parameter)
		{
			return true;
		}

		void IncreaseRasterSizeExecute(object parameter)
		{
			// Doubles the grid spacing, for example 20 to 40. There is no upper or lower bound.
			RasterSize *= 2;
		}

		DelegateCommand _decreaseRasterSizeCommand;
		public DelegateCommand DecreaseRasterSizeCommand
		{
			get
			{
				return _decreaseRasterSizeCommand ?? (_decreaseRasterSizeCommand = new DelegateCommand(DecreaseRasterSizeExecute,
					DecreaseRasterSizeCanExecute,
					"DecreaseRasterSizeCommand",
					"ArrangeWidthMaxCommand"));
			}
		}

		bool DecreaseRasterSizeCanExecute(object parameter)
		{
			return true;
		}

		void DecreaseRasterSizeExecute(object parameter)
		{
			// Halves the grid spacing, for example 20 to 10.
			RasterSize /= 2;
		}

		/// <summary>
		/// Lazily created CheckProperty that stores EditMode, with a default of false.
		/// </summary>
		CheckProperty _editMode;
		public CheckProperty EditModeCheckProperty
		{
			get
			{
				if (_editMode == null)
					_editMode = new CheckProperty(this, "EditMode", false, "Bearbeiten der Daten.", "Anzeigen der Daten.");

				return _editMode;
			}
		}

		public bool EditMode
		{
			get { return EditModeCheckProperty.Value; }
			set { EditModeCheckProperty.Value = value; }
		}

		RemanentProperty<double> _rasterSize;
		public RemanentProperty<double> RasterSizeRemanentProperty
		{
			get
			{
				// Created on first access with the name RasterSize and a default of 20.
				return _rasterSize ?? (_rasterSize = new RemanentProperty<double>(this, "RasterSize", 20d));
			}
		}

		public double RasterSize
		{
			get { return RasterSizeRemanentProperty.Value; }
			set { RasterSizeRemanentProperty.Value = value; }
		}

		/// <summary>
		/// Lazily created CheckProperty that stores SnapToRaster, with a default of false.
		/// </summary>
		CheckProperty _snapToRaster;
		public CheckProperty SnapToRasterCheckProperty
		{
			get
			{
				if (_snapToRaster == null)
					_snapToRaster = new CheckProperty(this, "SnapToRaster", false, "Rasterpunkfunktion ist aktiv.", "Rasterpunktfunktion ist nicht aktiv.");

				return _snapToRaster;
			}
		}

		public bool SnapToRaster
		{
			get
			{
				return SnapToRasterCheckProperty.Value;
			}
			set
			{
				SnapToRasterCheckProperty.Value = value;
			}
		}

		/// <summary>
		/// Debounce timer for undo snapshots. It is created on first use with a 100 ms interval and
		/// is wired to UndoTimerTick.
		/// </summary>
		DispatcherTimer _undoTimer;
		private DispatcherTimer UndoTimer
		{
			get
			{
				if (_undoTimer == null)
				{
					_undoTimer = new DispatcherTimer
					             {
						             Interval = TimeSpan.FromMilliseconds(100)
					             };
					_undoTimer.Tick += UndoTimerTick;
				}

				return _undoTimer;
			}
		}

		/// <summary>
		/// Takes one snapshot per burst of changes: the timer is stopped, the previous latch is
		/// pushed onto UndoStack, and the current state is saved into a new latch.
		/// </summary>
		void UndoTimerTick(object sender, EventArgs e)
		{
			_undoTimer.Stop();

			// On the first tick the latch is null, so nothing is pushed and only the current state
			// is recorded.
			if (UndoLatch != null)
				UndoStack.Push(UndoLatch);

			UndoLatch = new XElement("Undo");

			SaveTo(UndoLatch);

			UndoCommand.CanExecute(null);
		}

		/// <summary>
		/// The most recent saved state of the container, kept separate from UndoStack.
		/// </summary>
		XElement _undoLatch;
		XElement UndoLatch
		{
			get
			{
				return _undoLatch;
			}
			set
			{
				_undoLatch = value;
			}
		}

		/// <summary>
		/// Older snapshots, with the newest on top, created on first access.
		/// </summary>
		Stack<XElement> _undoStack;
		Stack<XElement> UndoStack
		{
			get
			{
				return _undoStack ?? (_undoStack = new Stack<XElement>());
			}
		}

		/// <summary>
		/// Restarts the timer so that the snapshot is taken 100 ms after the last change. Three
		/// changes 30 ms apart produce one snapshot about 100 ms after the third.
		/// </summary>
		internal void CreateUndoPoint()
		{
			UndoTimer.Stop();
			UndoTimer.Start();

			// The optional modification callback runs immediately on every call, not only when a
			// snapshot is taken.
			if (ModifiedAction != null)
				ModifiedAction();
		}
	

		/// <summary>
		/// The two keys are combined with XOR and offset by 57 to select a SystemColors value. Any
		/// result without a matching case returns default(Color), boxed as object.
		/// </summary>
		[System.Security.SecuritySafeCritical]
		internal static object GetSystemColor(int key1, int key2)
		{
			switch ((key1 ^ key2) - 57)
			{
				case 0: return SystemColors.ActiveCaptionColor;
				case 1: return SystemColors.AppWorkspaceColor;
				case 3: return SystemColors.ControlColor;
				case 4: return SystemColors.ControlDarkDarkColor;
				case 6: return SystemColors.ControlLightLightColor;
				case 7: return SystemColors.GrayTextColor;
				case 8: return SystemColors.HighlightColor;
				case 9: return SystemColors.HighlightTextColor;
				case 10: return SystemColors.InactiveCaptionTextColor;
				case 11: return SystemColors.InfoColor;
				case 12: return SystemColors.WindowFrameColor;
				case 13: return SystemColors.WindowTextColor;
				default: return default(Color);
			}
		}
}
}
