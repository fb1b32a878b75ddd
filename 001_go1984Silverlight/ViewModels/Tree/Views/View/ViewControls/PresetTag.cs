using System;

namespace go1984Silverlight.ViewModels.Tree.Views.View.ViewControls
{
    /// <summary>
    /// Marks a view control type with the name that the view's add-control command offers.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false, Inherited = false)]
    public class PresetTag : Attribute
    {
        public string Name { get; set; }

        public string GetName()
        {
            return Name;
        }
    }
}
