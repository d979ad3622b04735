/*
 * Rotates through a fixed list of banner sources on a DispatcherTimer, raising a change
 * notification for CurrentBannerSource on every tick so that bound views swap the image. Rotation
 * begins only after Start and pauses at Stop.
 */
namespace Telerik.CommonInstaller.InstallerUIBase.Banners
{
  using System;
  using System.Collections.Generic;
  using System.Windows.Threading;
  using Telerik.CommonInstaller.InstallerUIBase.ViewModels;

  public class BannerIterator : ViewModelBase
  {
    private readonly DispatcherTimer timer;
    private readonly IList<string> banners;
    private readonly int iterationInterval;

    private int counter;

    public BannerIterator(IEnumerable<string> banners, int iterationInterval, Dispatcher mainDispatcher)
    {
      // The sequence is copied, so later changes to the caller's sequence neither alter the
      // rotation nor its count.
      this.banners = new List<string>(banners);
      this.iterationInterval = iterationInterval;

      // Ticks run on mainDispatcher's thread, so PropertyChanged is raised there;
      // iterationInterval is taken as milliseconds.
      this.timer = new DispatcherTimer(DispatcherPriority.Normal, mainDispatcher);
      this.timer.Interval = new TimeSpan(0, 0, 0, 0, this.iterationInterval);
      this.timer.Tick += this.IterateBanners;
    }

    public string CurrentBannerSource
    {
      get
      {
        // With no banners there is no source, and the property yields null.
        if (this.banners.Count > 0)
        {
          return this.banners[this.counter];
        }

        return null;
      }
    }

    public void Start()
    {
      this.timer.Start();
    }

    public void Stop()
    {
      this.timer.Stop();
    }

    private void IterateBanners(object sender, EventArgs args)
    {
      if (this.banners.Count == 0)
      {
        return;
      }

      // The counter wraps to the first banner: with three banners it goes 0, 1, 2, 0.
      this.counter = (this.counter + 1) % this.banners.Count;
      this.RaisePropertyChanged("CurrentBannerSource");
    }
  }
}
