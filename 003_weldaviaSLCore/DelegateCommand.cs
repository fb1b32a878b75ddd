using System;
using System.Security;
using System.Windows.Input;
using System.Windows.Media;

namespace weldavia.SL.Core
{
    /// <summary>
    /// A command that runs a delegate, with the text and image that a menu or button shows.
    /// </summary>
    public class DelegateCommand : ICommand
    {
        private readonly Action<object> executeAction;
        private readonly Func<object, bool> canExecute;
        private readonly string imagename;
        private bool? lastCanExecute;

        public DelegateCommand(Action<object> executeAction, Func<object, bool> canExecute)
            : this(executeAction, canExecute, null)
        {
        }

        public DelegateCommand(Action<object> executeAction, Func<object, bool> canExecute, string text, string imagename = null)
        {
            this.executeAction = executeAction;
            this.canExecute = canExecute;
            Text = text;
            this.imagename = imagename;
        }

        public event EventHandler CanExecuteChanged;

        public string Text { get; set; }

        public ImageSource Image
        {
            get { return imagename == null ? null : ResourceImageCache.GetImage(imagename); }
        }

        /// <summary>
        /// Whether the command can run now; tells CanExecuteChanged when that differs from the last answer.
        /// </summary>
        public bool CanExecute(object parameter)
        {
            bool result = canExecute == null || canExecute(parameter);
            if (lastCanExecute != result)
            {
                bool first = lastCanExecute == null;
                lastCanExecute = result;
                EventHandler handler = CanExecuteChanged;
                if (!first && handler != null)
                {
                    handler(this, EventArgs.Empty);
                }
            }
            return result;
        }

        public void Execute(object parameter)
        {
            executeAction(parameter);
        }

        /// <summary>
        /// Runs the command when it can run now.
        /// </summary>
        public void ExecuteIfCan(object parameter)
        {
            if (CanExecute(parameter))
            {
                Execute(parameter);
            }
        }

        internal static string DecodeString(int key, int seed, object state, int id)
        {
            return Internal.StringTable.Lookup("DelegateCommand.DecodeString", id ^ key);
        }

        [SecuritySafeCritical]
        internal static string Concat<T0, T1>(T0 first, T1 second, int key1, char key2)
        {
            return (key1 ^ key2) == 103 ? string.Concat(first, second) : null;
        }
    }
}
