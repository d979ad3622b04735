using System.Collections.Generic;

namespace Telerik.CommonInstaller.DataModels
{
    /// <summary>
    /// A banner image file and the codes of the products it is shown for.
    /// </summary>
    public class Banner
    {
        public Banner(string fileName, IEnumerable<string> products)
        {
            this.FileName = fileName;
            this.Products = new List<string>(products);
        }

        public string FileName { get; private set; }

        public IList<string> Products { get; private set; }
    }
}
