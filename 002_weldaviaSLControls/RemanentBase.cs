using System;
using System.Threading.Tasks;
using System.Windows;
using System.Xml.Linq;
using weldavia.Core;
using weldavia.SL.Core;

namespace weldavia.SL.Controls
{
    /// <summary>
    /// A property of an owner that is saved to and loaded from XML, edited in the property grid
    /// and in dialogs.
    /// </summary>
    public abstract class RemanentBase : NotifiableObject, ILoadSave
    {
        protected RemanentBase(object owner, string propertyName, int loadPosition, bool editable)
        {
            Owner = owner;
            PropertyName = propertyName;
            LoadPosition = loadPosition;
            Editable = editable;
        }

        public object Owner { get; private set; }

        /// <summary>
        /// The owner, told when the value changes.
        /// </summary>
        protected INotifiable Notifier
        {
            get { return (INotifiable)Owner; }
        }

        public string PropertyName { get; private set; }

        public int LoadPosition { get; private set; }

        public bool Editable { get; private set; }

        public DelegateCommand DelegateCommand { get; protected set; }

        /// <summary>
        /// Called after the value has changed.
        /// </summary>
        public Action<RemanentBase> Changed;

        public Func<FrameworkElement> GetCustomInplacePropertyEditor { get; set; }

        public Func<Task<bool>> PropertyDialog { get; set; }

        public Func<PropertyEditorButton, object> CallPropertyEditor { get; set; }

        public abstract void DialogStart();

        public abstract void DialogOK();

        public abstract void DialogCancel();

        public abstract void SaveTo(XElement element);

        public abstract void LoadFrom(XElement element);

        internal abstract FrameworkElement GetInplacePropertyEditor(PropertyGrid propertyGrid);
    }
}
