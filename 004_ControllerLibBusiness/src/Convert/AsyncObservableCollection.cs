using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Threading;

namespace ControllerLib.Business.Convert
{
    /// <summary>
    /// An ObservableCollection that the engine's worker threads may change: its change events are
    /// raised on the synchronization context it was created on (the display's thread), when it
    /// was created on one.
    /// </summary>
    public class AsyncObservableCollection<T> : ObservableCollection<T>
    {
        private readonly SynchronizationContext context = SynchronizationContext.Current;

        protected override void OnCollectionChanged(NotifyCollectionChangedEventArgs e)
        {
            if (context == null || SynchronizationContext.Current == context)
                base.OnCollectionChanged(e);
            else
                context.Send(state => base.OnCollectionChanged(e), null);
        }

        protected override void OnPropertyChanged(PropertyChangedEventArgs e)
        {
            if (context == null || SynchronizationContext.Current == context)
                base.OnPropertyChanged(e);
            else
                context.Send(state => base.OnPropertyChanged(e), null);
        }
    }
}
