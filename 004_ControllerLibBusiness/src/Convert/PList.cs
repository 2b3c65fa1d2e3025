using System;
using System.Collections.ObjectModel;

namespace ControllerLib.Business.Convert
{
    /// <summary>The item that a PList inserted or deleted.</summary>
    public class NListEventArgs<T> : EventArgs
    {
        public NListEventArgs(T Item)
        {
            this.Item = Item;
        }

        public T Item { get; }
    }

    /// <summary>
    /// A list that tells of its changes: OnInsert after an item is added or inserted, OnDelete
    /// after one is removed, OnDeleteALL after Clear.
    /// </summary>
    public class PList<T> : Collection<T>
    {
        public event EventHandler<NListEventArgs<T>> OnInsert;

        public event EventHandler<NListEventArgs<T>> OnDelete;

        public event EventHandler OnDeleteALL;

        protected override void InsertItem(int index, T item)
        {
            base.InsertItem(index, item);
            OnInsert?.Invoke(this, new NListEventArgs<T>(item));
        }

        protected override void RemoveItem(int index)
        {
            T item = this[index];
            base.RemoveItem(index);
            OnDelete?.Invoke(this, new NListEventArgs<T>(item));
        }

        protected override void ClearItems()
        {
            base.ClearItems();
            OnDeleteALL?.Invoke(this, EventArgs.Empty);
        }
    }
}
