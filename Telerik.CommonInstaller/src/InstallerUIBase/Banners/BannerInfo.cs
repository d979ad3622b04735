/*
 * Read-only pair of banner image source strings and an interval, built by BannerRetriever. The
 * list is stored and returned as the same reference, so every holder of this object shares it.
 */
using System.Collections.Generic;

namespace Telerik.CommonInstaller.InstallerUIBase.Banners
{
    public class BannerInfo
    {
        private IList<string> banners;
        private int iterationInterval;

        public BannerInfo(IList<string> banners, int iterationInterval)
        {
            this.banners = banners;
            this.iterationInterval = iterationInterval;
        }

        public int IterationInterval
        {
            get
            {
                return this.iterationInterval;
            }
        }

        public IList<string> BannerImageSources
        {
            get
            {
                return this.banners;
            }
        }

    }
}
