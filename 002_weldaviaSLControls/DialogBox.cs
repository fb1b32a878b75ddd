/*
 * Shows a modal dialog and hands back its result as a task. ShowAsync builds the host grid, adds
 * it to the overlay and returns a task that stays pending until a button's Click calls Close.
 * Close removes the host, applies or resets the parameter's dialog values and then completes the
 * task. The parameter's dialog values are started before the control gets it as its data context.
 */
using System;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using weldavia.SL.Core;

namespace weldavia.SL.Controls
{
    /// <summary>
    /// A modal dialog over the application's overlay grid: a caption, the dialog's control and
    /// the buttons of the button set. A parameter's remanent properties are edited through their
    /// dialog values: taken at the start, applied on OK or Yes, reset on Cancel or No.
    /// </summary>
    public class DialogBox<T> : DialogBase where T : FrameworkElement, new()
    {
        /// <summary>
        /// Completed once by Close; ShowAsync returns this task, so awaiting it waits for the first
        /// button press.
        /// </summary>
        private readonly TaskCompletionSource<DialogButtonResult> result = new TaskCompletionSource<DialogButtonResult>();
        private readonly DialogButton buttonSet;
        private readonly object parameter;
        private Grid host;

        /// <summary>
        /// With no arguments beyond the text, the dialog has only an Ok button and no parameter to
        /// edit.
        /// </summary>
        public DialogBox(string Text, DialogButton ButtonSet = DialogButton.Ok, object Parameter = null)
        {
            Caption = Text;
            buttonSet = ButtonSet;
            parameter = Parameter;
            DialogControl = new T();
        }

        /// <summary>
        /// Passing a parameter without a button set gives Ok and Cancel buttons.
        /// </summary>
        public DialogBox(string text, object parameter)
            : this(text, DialogButton.OkCancel, parameter)
        {
        }

        public string Caption { get; private set; }

        public T DialogControl { get; private set; }

        public Task<DialogButtonResult> ShowAsync()
        {
            host = new Grid();
            host.Children.Add(new TextBlock { Text = Caption });
            host.Children.Add(DialogControl);
            var buttons = new StackPanel { Orientation = Orientation.Horizontal };
            // Buttons are added in Yes, No, Ok, Cancel order. A result gets a button only if the
            // DialogButton member of the same name is set in buttonSet, so each of these four
            // names must exist in DialogButton or Enum.Parse throws.
            foreach (DialogButtonResult button in new[] { DialogButtonResult.Yes, DialogButtonResult.No, DialogButtonResult.Ok, DialogButtonResult.Cancel })
            {
                if ((buttonSet & (DialogButton)Enum.Parse(typeof(DialogButton), button.ToString())) == 0)
                    continue;
                // Each click handler captures its own result value, so every button reports the
                // result it was made for.
                var pressed = button;
                var control = new Button { Name = button.ToString(), Content = button.ToString() };
                control.Click += (sender, e) => Close(pressed);
                buttons.Children.Add(control);
            }
            host.Children.Add(buttons);
            if (parameter != null)
            {
                // The parameter takes its dialog values before it becomes the data context, so the
                // control binds to values that already exist.
                parameter.DialogStart();
                DialogControl.DataContext = parameter;
            }
            var overlay = GetApplicationRootGlobal().OverlayGrid;
            if (overlay != null)
                overlay.Children.Add(host);
            // Focus is set only after the host is in the overlay, and only when the control
            // implements IDialogBoxFocus.
            var focus = DialogControl as IDialogBoxFocus;
            if (focus != null)
                focus.FocusInit();
            return result.Task;
        }

        private void Close(DialogButtonResult button)
        {
            var overlay = GetApplicationRootGlobal().OverlayGrid;
            if (overlay != null)
                overlay.Children.Remove(host);
            // Ok and Yes keep the edited values; No and Cancel both reset them.
            if (parameter != null && (button == DialogButtonResult.Ok || button == DialogButtonResult.Yes))
                parameter.DialogOK();
            else if (parameter != null)
                parameter.DialogCancel();
            // TrySetResult does not throw when the task is already complete; the first result
            // stays.
            result.TrySetResult(button);
        }
    }
}
