/*
 * Base for remanent properties that also carry a command. The constructor wraps the subclass's
 * Execute and CanExecute in a DelegateCommand with display text and image, and a value change asks
 * the owner to refresh its commands.
 */
using System;
using weldavia.Core;
using weldavia.SL.Core;

namespace weldavia.SL.Controls
{
    public abstract class RemanentPropertyWithDelegateCommand<T> : RemanentProperty<T>
    {
        protected RemanentPropertyWithDelegateCommand(NotifiableObject owner, string propertyName, T defaultValue, string text, string imagename = null, bool resetOnLoadFailure = true, int loadPosition = 0, bool encrypted = false, Func<T, T, T> validate = null, Action<T, T> changed = null)
            : base(owner, propertyName, defaultValue, resetOnLoadFailure, loadPosition, encrypted, validate, changed, true)
        {
            DelegateCommand = new DelegateCommand(Execute, CanExecute, text, imagename);
        }

        protected abstract bool CanExecute(object arg);

        protected abstract void Execute(object obj);

        protected override void ValueChanged(T oldValue, T newValue)
        {
            // Base handling runs first, then the owner refreshes command state, so CanExecute
            // checks can see the new value.
            base.ValueChanged(oldValue, newValue);

            // A property without an owner skips the refresh.
            if (Owner != null)
                Owner.UpdateDelegateCommands();
        }
    }
}
