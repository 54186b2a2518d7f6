using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;

namespace AutoScale.CommonClass
{
    /// <summary>
    /// This list raises its change events on the WPF UI thread, so it can be modified from worker
    /// threads while bound. Application.Current must exist. Events are queued, so a handler may run
    /// after later changes are already applied.
    /// </summary>
    public class ViewModelTest<T> : Collection<T>, INotifyCollectionChanged
    {
        public event NotifyCollectionChangedEventHandler CollectionChanged;

        protected override void InsertItem(int index, T item)
        {
            base.InsertItem(index, item);

            // The index is captured at insert time. Queued events keep their order on the
            // dispatcher.
            System.Windows.Application.Current.Dispatcher.InvokeAsync(() =>
            {
                CollectionChanged?.Invoke(this, new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Add, item, index));
            });
        }

        protected override void ClearItems()
        {
            base.ClearItems();

            System.Windows.Application.Current.Dispatcher.InvokeAsync(() =>
            {
                CollectionChanged?.Invoke(this, new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
            });
        }

        protected override void RemoveItem(int index)
        {
            // The item is read before removal so the Remove event can carry it.
            var item = this[index];
            base.RemoveItem(index);

            System.Windows.Application.Current.Dispatcher.InvokeAsync(() =>
            {
                CollectionChanged?.Invoke(this, new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Remove, item, index));
            });
        }

        protected override void SetItem(int index, T item)
        {
            // The old item is kept so the Replace event can report both values.
            var oldItem = this[index];
            base.SetItem(index, item);
            System.Windows.Application.Current.Dispatcher.InvokeAsync(() =>
            {
                CollectionChanged?.Invoke(this, new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Replace, item, oldItem, index));
            });
        }
    }
}
