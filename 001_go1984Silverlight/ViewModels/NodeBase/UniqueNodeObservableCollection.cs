/*
 * Keeps a list of nodes whose Ids must be distinct: inserting or replacing with an Id already
 * present throws, and removing or clearing calls Deleted on each item that leaves. Next and
 * Previous give an item's neighbours in list order.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;

namespace go1984Silverlight.ViewModels.NodeBase
{
    public sealed class UniqueNodeObservableCollection<T> : ObservableCollection<T> where T : NodeBase
    {
        protected override void SetItem(int index, T item)
        {
            // The slot being replaced is skipped, so an item can be put back at its own index.
            // Example: with Ids [1,2], SetItem(0, Id 1) passes and SetItem(0, Id 2) throws.
            if (Items.Where((e, i) => i != index && e.Id == item.Id).FirstOrDefault() != null) throw new Exception("SetItem => Id " + item.Id + " is not unique !!!");
            base.SetItem(index, item);
        }

        protected override void InsertItem(int index, T item)
        {
            if (Items.Where(e => e.Id == item.Id).FirstOrDefault() != null) throw new Exception("InsertItem => Id " + item.Id + " is not unique !!!");
            base.InsertItem(index, item);
        }

        protected override void RemoveItem(int index)
        {
            // The item is read before removal so that Deleted runs only after the base removal and
            // its change notification.
            var localItem = Items[index];
            base.RemoveItem(index);
            localItem.Deleted();
        }

        protected override void ClearItems()
        {
            // The items are copied first because base.ClearItems empties Items.
            var old = Items.ToArray();
            base.ClearItems();
            foreach (var item in old)
                item.Deleted();
        }
        
        public T Next(T value)
        {
            int index = IndexOf(value);
            // Both neighbour lookups return default(T) when the value is not in the list or has no
            // neighbour. Example: with Count 3, Next of the item at index 2 returns default.
            if (index == -1) return default(T);
            if (index < Count - 1) return Items[index + 1];
            return default(T);
        }

        public T Previous(T value)
        {
            int index = IndexOf(value);
            if (index == -1) return default(T);
            if (index > 0) return Items[index - 1];
            return default(T);
        }
    }
}
