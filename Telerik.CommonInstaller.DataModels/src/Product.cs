using System.Collections.Generic;

namespace Telerik.CommonInstaller.DataModels
{
    /// <summary>
    /// A product of a collection, as the downloads service sends it. Tags marks products served by
    /// the new download system; AdditionalInfo carries the texts, links and policy shown for it.
    /// </summary>
    public class Product
    {
        public int ProductId { get; set; }

        public string ProductCode { get; set; }

        public string Name { get; set; }

        public string Type { get; set; }

        public bool Selected { get; set; }

        public string[] Tags { get; set; }

        public Dictionary<string, string> AdditionalInfo { get; set; }
    }
}
