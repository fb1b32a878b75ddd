/*
 * Holds one typed setting that persists to and from XML, with a second "dialog" copy that edit
 * dialogs work on. The Value setter runs the optional Validate, marks the owner modified unless a
 * load is in progress, and raises change notifications and callbacks only when the stored value
 * really changes. SaveTo writes an element named PropertyName through ILoadSave, the enum helpers
 * or a RemanentExtensions overload, optionally wrapping it in an encrypted attribute, and LoadFrom
 * reverses that. DialogStart copies Value into DialogValue by a save/load round trip, and DialogOK
 * copies it back only if the dialog copy was edited.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Xml.Linq;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using weldavia.SL.Core;
using weldavia.Core;
using System.Windows.Media;
using System.IO;
using System.Windows.Shapes;
using System.Windows.Data;
using System.Windows.Input;

namespace weldavia.SL.Controls
{
    public class RemanentProperty<T> : RemanentBase
    {
        T _value;
        T _dialogValue;

        /// <summary>
        /// Receives the current and the proposed value and returns the value that is actually
        /// stored.
        /// </summary>
        internal readonly Func<T, T, T> Validate;
        /// <summary>
        /// Called with the old and new value, after the property-changed notifications and after
        /// the base class's Changed event.
        /// </summary>
        internal Action<T, T> Changed;

        /// <summary>
        /// When true, a missing element or a failed load restores DefaultValue instead of throwing.
        /// </summary>
        private bool ResetOnLoadFailure { get; set; }
        private bool Encrypted { get; set; }

        /// <summary>
        /// If propertyName is not passed, the compiler supplies the calling member's name, which
        /// becomes both the XML element name and the name raised on Notifier.
        /// </summary>
        public RemanentProperty(object owner, [CallerMemberName] string propertyName = null, T defaultValue = default(T), bool resetOnLoadFailure = true, int priority = 0, bool encrypted = false, Func<T, T, T> validate = null, Action<T, T> whenChangedValueAction = null, bool editable = true)
            : base(owner, propertyName, priority, editable)
        {
            ResetOnLoadFailure = resetOnLoadFailure;
            Encrypted = encrypted;
            DefaultValue = defaultValue;
            // The field is set directly, so validation, modified marking and notifications do not
            // run during construction.
            _value = defaultValue;
            // This goes through the setter, so a defaultValue different from default(T) leaves
            // DialogValueModified true until DialogStart clears it.
            DialogValue = defaultValue;

            Validate = validate;
            Changed = whenChangedValueAction;
        }

        /// <summary>
        /// Reference types are null-checked first, so two nulls are equal and a null never calls
        /// Equals. Value types compare with their own Equals.
        /// </summary>
        static bool Equals(T a, T b)
        {
            if (typeof(T).IsClass)
            {
                if (a == null) return b == null;
                return a.Equals(b);
            }
            return a.Equals(b);
        }

        public T Value
        {
            get
            {
                return _value;
            }

            set
            {
                // The test uses the raw incoming value, before Validate runs.
                if (!Equals(Value, value))
                {
                    var old = Value;
                    var v = value;
                    // Example with a validator that clamps to 0..10 and a current value of 10:
                    // setting 15 stores Validate(10, 15) = 10, so IsModified is still set, but no
                    // notification fires because old equals the stored value.
                    if (Validate != null)
                        v = Validate(old, v);
                    _value = v;
                    // LoadFrom sets Loading, so values read from storage do not flag the owner as
                    // modified.
                    if (!Loading)
                    {
                        IsModified = true;
                        (Owner as IModified)?.Modified();
                    }

                    if (!Equals(old, v))
                    {
                        // The order is the ValueChanged hook, then PropertyName on Notifier, then
                        // "Value" on this object, then the untyped base event, then the typed
                        // callback.
                        ValueChanged(old, v);
                        try { Notifier.NotifyPropertyChanged(PropertyName); } catch (Exception) { throw; }

                        try { NotifyPropertyChanged("Value"); } catch (Exception) { throw; }

                        base.Changed?.Invoke(this);
                        Changed?.Invoke(old, v);
                    }
                }
            }
        }

        /// <summary>
        /// Override hook in derived classes. It runs before any notification is raised.
        /// </summary>
        protected virtual void ValueChanged(T oldValue, T newValue)
        {
        }


        /// <summary>
        /// If Value equals DefaultValue, nothing is written to the temporary element, and the load
        /// then takes its missing-element branch and sets DialogValue to DefaultValue. The flag is
        /// cleared last because the load's assignment sets it.
        /// </summary>
        public override void DialogStart()
        {
            XElement e;
            e = new XElement("temp");
            SaveTo(e);
            LoadFrom(e, true);
            DialogValueModified = false;
        }

        /// <summary>
        /// An unedited dialog leaves Value untouched. Otherwise the dialog copy is written
        /// unconditionally and loaded into Value through its setter, so Validate and the
        /// notifications apply.
        /// </summary>
        public override void DialogOK()
        {
            XElement element;
            if (DialogValueModified)
            {
                element = new XElement("empty");
                SaveTo(element, true);
                LoadFrom(element);
            }
        }

        /// <summary>
        /// Only the dialog copy is reset. Value and DialogValueModified are not touched here.
        /// </summary>
        public override void DialogCancel()
        {
            DialogValue = DefaultValue;
        }

        /// <summary>
        /// Set by the DialogValue setter and cleared by DialogStart. DialogOK reads it to decide
        /// whether to copy back.
        /// </summary>
        bool DialogValueModified { get; set; }

        /// <summary>
        /// The dialog value is meant mostly for Edit Dialog Box Controls.
        /// </summary>
        public T DialogValue
        {
            get
            {
                return _dialogValue;
            }

            set
            {
                // No validation is applied to the dialog copy. It only records the edit and
                // notifies.
                if (!Equals(value, _dialogValue))
                {
                    _dialogValue = value;
                    DialogValueModified = true;
                    NotifyPropertyChanged("DialogValue");
                }
            }
        }

        public T DefaultValue { get; private set; }

        /// <summary>
        /// Goes through the Value setter, so Validate, modified marking and notifications all
        /// apply.
        /// </summary>
        internal void Reset()
        {
            Value = DefaultValue;
        }

        /// <summary>
        /// True only while LoadFrom is running. The Value setter checks it.
        /// </summary>
        public bool Loading { get; private set; }
        bool IsModified { get; set; }

        /// <summary>
        /// The dialogValue flag picks which copy is written: DialogValue when true, Value when
        /// false.
        /// </summary>
        void SaveTo(XElement element, bool dialogValue)
        {
            try
            {
                bool isUnchanged;
                // The dialog copy is always written, so DialogOK can transfer a value equal to the
                // default. For Value, a default writes nothing, and on loading a missing element
                // restores the default when ResetOnLoadFailure is set.
                if (dialogValue)
                    isUnchanged = false;
                else
                    isUnchanged = Equals(Value, DefaultValue);
                if (!isUnchanged)
                {
                    XElement e = new XElement(PropertyName);
                    ILoadSave v;
                    if (dialogValue)
                        v = DialogValue as ILoadSave;
                    else
                        v = Value as ILoadSave;
                    // A value implementing ILoadSave writes its own content into the new element.
                    if (v != null)
                        v.SaveTo(e);
                    else
                    {
                        if (typeof(T).IsEnum)
                            if (dialogValue)
                                DialogValue.SaveEnumTo(e);
                            else
                                Value.SaveEnumTo(e);
                        else
                        {
                            var current = dialogValue ? DialogValue : Value;
                            // Casting to dynamic picks the RemanentExtensions.SaveTo overload from
                            // the value's runtime type.
                            RemanentExtensions.SaveTo(current as dynamic, e);
                        }
                    }
                    // The element is saved as a whole XML document, read back as text with
                    // Global.Encoding and encrypted. Only an empty PropertyName element carrying
                    // that text in an "enc" attribute is added.
                    if (Encrypted)
                    {
                        XDocument doc = new XDocument(new XDeclaration("1.0", null, null), e);
                        using (var s = new MemoryStream())
                        {
                            doc.Save(s);
                            // The stream is rewound after saving so that the reader starts at the
                            // first byte.
                            s.Seek(0L, SeekOrigin.Begin);
                            using (StreamReader sr = new StreamReader(s, Global.Encoding))
                            {
                                var str = sr.ReadToEnd().Encrypt("<encryption-key>");
                                var s1 = new XElement(PropertyName);
                                s1.SetAttributeValue("enc", str);
                                element.Add(s1);
                            }
                        }
                    }
                    else
                        element.Add(e);
                }
                // IsModified is cleared even when nothing was written because the value equals the
                // default.
                IsModified = false;
            }
            catch (Exception xe)
            {
                // The property name is added to the message to identify which setting failed. The
                // original exception is kept as the inner exception.
                throw new Exception("PropertyName:" + PropertyName, xe);
            }
        }

        public override void SaveTo(XElement element)
        {
            SaveTo(element, false);
        }

        void LoadFrom(XElement element, bool dialogValue)
        {
            try
            {
                Loading = true;
                try
                {
                    try
                    {
                        // Only the first child element named PropertyName is read.
                        var e = element.Element(PropertyName);
                        if (e == null)
                        {
                            // A missing element resets the dialog copy unconditionally. Value is
                            // reset only with ResetOnLoadFailure; otherwise it is left as it was.
                            if (dialogValue)
                                DialogValue = DefaultValue;
                            else if (ResetOnLoadFailure)
                                Reset();
                        }
                        else
                        {
                            if (Encrypted)
                            {
                                var att = e.Attribute("enc");
                                // An encrypted property without the attribute throws here, and the
                                // catch below then resets or rethrows.
                                if (att == null) throw new InvalidOperationException();
                                var enc = att.Value.Decrypt("<encryption-key>");
                                // Decrypting gives back the text of the element that SaveTo
                                // wrapped, which is parsed into an element again.
                                e = XElement.Parse(enc);
                            }
                            ILoadSave v;
                            if (dialogValue)
                                v = DialogValue as ILoadSave;
                            else
                                v = Value as ILoadSave;
                            // An ILoadSave value loads into the existing instance, so the setter
                            // and its notifications are not invoked.
                            if (v != null)
                                v.LoadFrom(e);
                            else
                            {
                                if (typeof(T).IsEnum)
                                    if (dialogValue)
                                        DialogValue = DialogValue.LoadEnumFrom<T>(e);
                                    else
                                        Value = Value.LoadEnumFrom<T>(e);
                                else
                                {
                                    try
                                    {
                                        // The current value is passed as dynamic so the overload
                                        // is chosen by runtime type. The returned value is then
                                        // assigned through the setter.
                                        var f = dialogValue ? (dynamic)DialogValue : (dynamic)Value;
                                        if (f == null && typeof(T) == typeof(string))
                                            f = string.Empty; // a null string picks no LoadFrom overload
                                        if (dialogValue)
                                            DialogValue = RemanentExtensions.LoadFrom(f, e);
                                        else
                                            Value = RemanentExtensions.LoadFrom(f, e);
                                    }
                                    catch (Exception)
                                    {
                                        throw;
                                    }
                                }
                            }
                        }
                    }
                    catch (Exception)
                    {
                        // Any failure while reading resets to the default if allowed. Otherwise it
                        // propagates and is wrapped with the property name below.
                        if (ResetOnLoadFailure)
                            Reset();
                        else
                            throw;
                    }
                    IsModified = false;
                }
                finally
                {
                    // Runs in finally, so Loading is cleared even when the load throws.
                    Loading = false;
                }
            }
            catch (Exception ex)
            {
                throw new Exception("PropertyName:" + PropertyName, ex);
            }
        }

        public override void LoadFrom(XElement element)
        {
            LoadFrom(element, false);
        }

        /// <summary>
        /// A custom editor delegate takes precedence. Otherwise enum, double, string and bool get
        /// built-in editors, and any other type gets a plain "No Editor" text box with no button.
        /// </summary>
        internal override FrameworkElement GetInplacePropertyEditor(PropertyGrid propertyGrid)
        {
            FrameworkElement fe = null;
            if (GetCustomInplacePropertyEditor != null) fe = GetCustomInplacePropertyEditor();
            else if (typeof(T).IsEnum)
            {
                // The combo items are the enum values' strings. EnumStringConverter maps between
                // these strings and T for the two-way binding.
                var values = EnumHelper.GetValuesWrapped(typeof(T));
                var comb = new ComboBox
                {
                    ItemsSource = values.Select(value => value.ToString())
                };
                comb.SelectedItem = Value.ToStringEx();
                comb.SetBinding(Selector.SelectedItemProperty, new Binding("Value") { Source = this, Mode = BindingMode.TwoWay, Converter = new EnumStringConverter<T>() });
                fe = comb;
            }
            else if (typeof(T) == typeof(double))
            {
                // The converter parses the text back to double. The KeyUp handler pushes the text
                // to Value on Enter.
                var txt = new TextBox();
                txt.Text = Value.ToString();
                txt.Foreground = WpfColorsEnum.DarkBlue.ToSolidColorBrush();
                txt.KeyUp += TextBox_KeyUp;
                txt.SetBinding(TextBox.TextProperty, new Binding("Value") { Source = this, Mode = BindingMode.TwoWay, Converter = new StructStringConverter<double>() });
                fe = txt;
            }
            else if (typeof(T) == typeof(string))
            {
                var txt = new TextBox();
                txt.Foreground = WpfColorsEnum.DarkGreen.ToSolidColorBrush();
                txt.KeyUp += TextBox_KeyUp;
                // A null string leaves the text box empty.
                var v = Value as string;
                if (v != null)
                    txt.Text = v;
                txt.SetBinding(TextBox.TextProperty, new Binding("Value") { Source = this, Mode = BindingMode.TwoWay });
                fe = txt;
            }
            else if (typeof(T) == typeof(bool))
            {
                var chk = new CheckBox { HorizontalAlignment = HorizontalAlignment.Center, VerticalAlignment = VerticalAlignment.Center };
                chk.SetBinding(ToggleButton.IsCheckedProperty, new Binding("Value") { Source = this, Mode = BindingMode.TwoWay });
                fe = chk;
            }
            // The editor fills the first column. A second column, 25 units wide, holds a "…"
            // button that opens the popup editor.
            if (fe != null)
            {
                var grid = new Grid();
                grid.ColumnDefinitions.Add(new ColumnDefinition());
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(25) });
                grid.Children.Add(fe);
                Grid.SetColumn(fe, 0);
                var pe = new PropertyEditorButton { Content = "\u2026", PropertyGrid = propertyGrid, Property = this };
                grid.Children.Add(pe);
                Grid.SetColumn(pe, 1);
                pe.Click += PropertEditorCallClick;
                return grid;
            }
            else
            {
                return new TextBox { Text = "No Editor" };
            }
        }

        /// <summary>
        /// Fetched from the application root on every access rather than cached.
        /// </summary>
        public Grid OverlayGrid { get { return DialogBase.GetApplicationRootGlobal().OverlayGrid; } }

        Rectangle OverlayRectangle { get; set; }
        ContentControl OverlayContentControl { get; set; }

        /// <summary>
        /// A button on the property grid has been clicked
        /// </summary>
        private void PropertEditorCallClick(object sender, RoutedEventArgs e)
        {
            // If the sender is not a PropertyEditorButton, no positioning is done and no overlay
            // content is shown.
            var ped = sender as PropertyEditorButton;

            if (ped != null)
            {
                // The button's position relative to the overlay grid is shifted right by the
                // button's width, so the popup appears next to it. Example: a button at (200, 40)
                // that is 25 wide puts the content at (225, 40).
                var gt = ped.TransformToVisual(OverlayGrid);
                var mt = gt as MatrixTransform;
                if (mt != null)
                {
                    var om = mt.Matrix;
                    ped.OverlayMatrix = new Matrix(om.M11, om.M12, om.M21, om.M22, om.OffsetX + ped.ActualWidth, om.OffsetY);
                    ped.ContentControl = new ContentControl();
                    mt.Matrix = ped.OverlayMatrix;
                    ped.ContentControl.RenderTransform = mt;
                }
            }

            // A PropertyDialog delegate, when set, replaces the overlay popup entirely.
            if (PropertyDialog != null)
            {
                PropertyDialog();
                return;
            }
            // A null result from CallPropertyEditor means that nothing is shown.
            var dialogContent = CallPropertyEditor?.Invoke(ped);
            if (dialogContent != null && ped != null)
            {
                ped.ContentControl.Content = dialogContent;
                OverlayContentControl = ped.ContentControl;
                // The transparent rectangle is added before the content, so it sits underneath and
                // catches clicks outside it. Such a click, or Escape, calls HidePropertyEditor.
                // Hit testing on the overlay is enabled while the popup is shown.
                OverlayRectangle = new Rectangle { Fill = new SolidColorBrush(Colors.Transparent) };
                OverlayRectangle.MouseLeftButtonDown += RectangleMouseLeftButtonDown;
                OverlayGrid.Children.Add(OverlayRectangle);
                OverlayGrid.Children.Add(OverlayContentControl);
                OverlayGrid.IsHitTestVisible = true;
                OverlayGrid.KeyDown += OverlayGridKeyDown;
            }
        }

        private void OverlayGridKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Escape)
                HidePropertyEditor();
        }

        private void RectangleMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            HidePropertyEditor();
        }

        /// <summary>
        /// Unhooks both handlers, removes the rectangle and the content, disables hit testing and
        /// clears the references, undoing what PropertEditorCallClick added.
        /// </summary>
        private void HidePropertyEditor()
        {
            if (OverlayRectangle != null)
            {
                OverlayRectangle.MouseLeftButtonDown -= RectangleMouseLeftButtonDown;
                OverlayGrid.Children.Remove(OverlayRectangle);
            }
            if (OverlayGrid != null)
            {
                OverlayGrid.Children.Remove(OverlayContentControl);
                OverlayGrid.IsHitTestVisible = false;
                OverlayGrid.KeyDown -= OverlayGridKeyDown;
            }
            OverlayRectangle = null;
            OverlayContentControl = null;
        }

        /// <summary>
        /// A TextBox's Text binding normally updates its source when focus is lost. Enter pushes
        /// the text to Value immediately.
        /// </summary>
        static void TextBox_KeyUp(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Enter)
            {
                var textBox = sender as TextBox;
                if (textBox != null)
                {
                    var bind = textBox.GetBindingExpression(TextBox.TextProperty);
                    if (bind != null) bind.UpdateSource();
                }
            }
        }
    }
}
