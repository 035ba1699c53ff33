/*
 * Extends ObservableCollection so that many items can be added or removed with one change
 * notification, and adds a keyed subclass used for the grouped document lists. Items change
 * through the inner Items list, which raises nothing; Raise then sends Count, the indexer and the
 * collection change once each.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;

namespace Acquisition.Modules.Common
{
    /// <summary>An observable collection that adds or removes many items with one notification.</summary>
    public class ObservableRangeCollection<T> : ObservableCollection<T>
    {
        public ObservableRangeCollection() { }

        public ObservableRangeCollection(IEnumerable<T> items) : base(items) { }

        public void AddRange(IEnumerable<T> items, NotifyCollectionChangedAction action = NotifyCollectionChangedAction.Add)
        {
            // The items are materialised once, so a lazy source is enumerated a single time;
            // nothing is raised when the list is empty.
            var added = items.ToList();
            if (added.Count == 0)
                return;
            var start = Count;
            added.ForEach(Items.Add);
            // An Add event carries the new items and their start index, so 3 items added to a
            // collection of 5 start at index 5. Any other action is reported as Reset.
            Raise(action == NotifyCollectionChangedAction.Add
                ? new NotifyCollectionChangedEventArgs(action, added, start)
                : new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
        }

        public void RemoveRange(IEnumerable<T> items)
        {
            // The items are copied first, so removing from a source that is this same collection
            // does not break enumeration. Items not present are skipped, and Reset is raised even
            // if nothing changed.
            foreach (var item in items.ToList())
                Items.Remove(item);
            InvokeChanged();
        }

        /// <summary>Tells the views to read the whole collection again.</summary>
        public void InvokeChanged() => Raise(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));

        void Raise(NotifyCollectionChangedEventArgs args)
        {
            OnPropertyChanged(new PropertyChangedEventArgs(nameof(Count)));
            // "Item[]" is the indexer's name, so bindings to indexed items refresh.
            OnPropertyChanged(new PropertyChangedEventArgs("Item[]"));
            OnCollectionChanged(args);
        }
    }

    /// <summary>A group of a grouped list, with its key.</summary>
    public class Grouping<TKey, TItem> : ObservableRangeCollection<TItem>
    {
        public Grouping(TKey key, IEnumerable<TItem> items) : base(items)
        {
            Key = key;
        }

        public TKey Key { get; }
    }
}
