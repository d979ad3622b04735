/*
 * Plain data record describing one product's selection state, carried in arrays by the
 * UserSelection event; it does not implement ILogEvent itself.
 */
using System;

namespace Telerik.CommonInstaller.DataAccess.Events
{
    public class ProductSelection
    {
        public int ProductId { get; set; }
        public string ProductCode { get; set;}
        public Guid ReleaseId { get; set; }
        public bool InitiallySelected { get; set; }
        public string Type { get; set; }
        public string Selection { get; set; }
    }
}
