namespace weldavia.Core
{
    /// <summary>
    /// An object that tells its bindings about a changed property.
    /// </summary>
    public interface INotifiable
    {
        void NotifyPropertyChanged(string propertyName);
    }
}
