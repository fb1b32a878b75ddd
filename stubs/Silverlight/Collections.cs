// Stand-in for Silverlight 5's collection views (System.Windows.Data, System.ComponentModel):
// a view over a source's items, and a paged view with its page index that tells of its source's changes.
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;

namespace System.ComponentModel
{
    public interface ICollectionView : IEnumerable
    {
    }

    public sealed class PageChangingEventArgs : CancelEventArgs
    {
        public PageChangingEventArgs(int newPageIndex)
        {
            NewPageIndex = newPageIndex;
        }

        public int NewPageIndex { get; private set; }
    }
}

namespace System.Windows.Data
{
    using System.ComponentModel;

    public sealed class CollectionViewSource : DependencyObject
    {
        private sealed class View_ : ICollectionView
        {
            internal IEnumerable Source;
            public IEnumerator GetEnumerator() => (Source ?? Enumerable.Empty<object>()).GetEnumerator();
        }

        private readonly View_ view = new View_();

        public object Source { get { return view.Source; } set { view.Source = value as IEnumerable; } }

        public ICollectionView View => view;
    }

    /// <summary>The items of the current page of a source (all of them while PageSize is 0).</summary>
    public sealed class PagedCollectionView : ICollectionView, INotifyCollectionChanged
    {
        private readonly IEnumerable source;
        private int pageIndex;

        public PagedCollectionView(IEnumerable source)
        {
            this.source = source;
            var changing = source as INotifyCollectionChanged;
            if (changing != null)
                changing.CollectionChanged += (s, e) => CollectionChanged?.Invoke(this, new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
        }

        public event NotifyCollectionChangedEventHandler CollectionChanged;

        public int PageSize { get; set; }

        public int ItemCount => source.Cast<object>().Count();

        /// <summary>The items of the current page.</summary>
        public int Count => this.Cast<object>().Count();

        public int PageCount => PageSize <= 0 ? 1 : Math.Max(1, (ItemCount + PageSize - 1) / PageSize);

        public int PageIndex => pageIndex;

        public int CurrentPosition => PageSize <= 0 ? 0 : pageIndex * PageSize;

        public event EventHandler<PageChangingEventArgs> PageChanging;

        public bool MoveToPage(int index)
        {
            if (index < 0 || index >= PageCount)
                return false;
            var args = new PageChangingEventArgs(index);
            PageChanging?.Invoke(this, args);
            if (args.Cancel)
                return false;
            pageIndex = index;
            return true;
        }

        public IEnumerator GetEnumerator()
            => (PageSize <= 0 ? source.Cast<object>() : source.Cast<object>().Skip(pageIndex * PageSize).Take(PageSize)).GetEnumerator();
    }
}
