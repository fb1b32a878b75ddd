/*
 * Contract for nodes exposing a collection of children, whose type derives from NodeBase and has a
 * parameterless constructor.
 */
namespace go1984Silverlight.ViewModels.NodeBase
{
    public interface INodeWithChildren<TChild> where TChild : NodeBase, new()
    {
        UniqueNodeObservableCollection<TChild> Children { get; }
    }
}
