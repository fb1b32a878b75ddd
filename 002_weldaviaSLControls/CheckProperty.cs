/*
 * A boolean remanent property exposed as a clickable command: running the command flips the stored
 * value.
 */
using System;
using weldavia.Core;

namespace weldavia.SL.Controls
{
    public sealed class CheckProperty : RemanentPropertyWithDelegateCommand<bool>
    {
        public CheckProperty(NotifiableObject owner, string propertyName, bool defaultValue, string text, string imagename = null, bool resetOnLoadFailure = true, int loadPosition = 0, bool encrypted = false, Func<bool, bool, bool> validate = null, Action<bool, bool> changed = null)
            : base(owner, propertyName, defaultValue, text, imagename, resetOnLoadFailure, loadPosition, encrypted, validate, changed)
        {
        }

        protected override bool CanExecute(object arg)
        {
            // Returning true keeps the toggle enabled whatever the current value is.
            return true;
        }

        protected override void Execute(object obj)
        {
            // Each execution inverts the stored value, so true becomes false and false becomes
            // true.
            Value = !Value;
        }
    }
}
