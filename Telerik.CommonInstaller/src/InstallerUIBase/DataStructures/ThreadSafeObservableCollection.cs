/*
 * An ObservableCollection whose writes and change notifications all run through Dispatcher.Invoke
 * on the dispatcher given at construction. Bound WPF views therefore receive their notifications
 * on that dispatcher's thread even when items are changed from a worker thread. Invoke is
 * synchronous, so the caller waits until the change is applied, and a call made on the dispatcher
 * thread itself runs inline.
 */
namespace Telerik.CommonInstaller.InstallerUIBase.DataStructures
{
  using System.Collections.ObjectModel;
  using System.Collections.Specialized;
  using System.ComponentModel;
  using System.Windows.Threading;

  public class ThreadSafeObservableCollection<T> : ObservableCollection<T>
  {
    private readonly Dispatcher dispatcher;

    public ThreadSafeObservableCollection(Dispatcher dispatcher)
    {
      this.dispatcher = dispatcher;
    }

    protected override void ClearItems()
    {
      this.dispatcher.Invoke(() => base.ClearItems());
    }

    protected override void InsertItem(int index, T item)
    {
      this.dispatcher.Invoke(() => base.InsertItem(index, item));
    }

    protected override void MoveItem(int oldIndex, int newIndex)
    {
      this.dispatcher.Invoke(() => base.MoveItem(oldIndex, newIndex));
    }

    protected override void OnCollectionChanged(NotifyCollectionChangedEventArgs e)
    {
      // The base writers raise this notification from inside their own Invoke, where the nested
      // Invoke is already on the dispatcher thread and runs directly.
      this.dispatcher.Invoke(() => base.OnCollectionChanged(e));
    }

    protected override void OnPropertyChanged(PropertyChangedEventArgs e)
    {
      this.dispatcher.Invoke(() => base.OnPropertyChanged(e));
    }

    protected override void RemoveItem(int index)
    {
      this.dispatcher.Invoke(() => base.RemoveItem(index));
    }

    protected override void SetItem(int index, T item)
    {
      this.dispatcher.Invoke(() => base.SetItem(index, item));
    }
  }
}
