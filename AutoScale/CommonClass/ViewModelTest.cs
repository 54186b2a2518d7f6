using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;

namespace AutoScale.CommonClass
{
    /// <summary>
    /// This list makes each change and raises its event on the WPF UI thread, so it can be
    /// modified from worker threads while bound. Application.Current must exist. The caller waits
    /// for each change, so the view reads the list only between changes and every event's index
    /// matches the list it sees.
    /// </summary>
    public class ViewModelTest<T> : Collection<T>, INotifyCollectionChanged
    {
        public event NotifyCollectionChangedEventHandler CollectionChanged;

        protected override void InsertItem(int index, T item)
        {
            System.Windows.Application.Current.Dispatcher.Invoke(() =>
            {
                base.InsertItem(index, item);
                CollectionChanged?.Invoke(this, new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Add, item, index));
            });
        }

        protected override void ClearItems()
        {
            System.Windows.Application.Current.Dispatcher.Invoke(() =>
            {
                base.ClearItems();
                CollectionChanged?.Invoke(this, new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
            });
        }

        protected override void RemoveItem(int index)
        {
            System.Windows.Application.Current.Dispatcher.Invoke(() =>
            {
                // The item is read before removal so the Remove event can carry it.
                var item = this[index];
                base.RemoveItem(index);
                CollectionChanged?.Invoke(this, new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Remove, item, index));
            });
        }

        protected override void SetItem(int index, T item)
        {
            System.Windows.Application.Current.Dispatcher.Invoke(() =>
            {
                // The old item is kept so the Replace event can report both values.
                var oldItem = this[index];
                base.SetItem(index, item);
                CollectionChanged?.Invoke(this, new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Replace, item, oldItem, index));
            });
        }
    }
}
