using System;
using System.Management;
using System.Text;

namespace Telerik.Licensing
{
    /// <summary>
    /// A hardware part of this machine read through WMI; its id joins the values of its WMI
    /// properties over every instance of its WMI class.
    /// </summary>
    internal abstract class Device
    {
        private readonly string wmiClass;

        protected Device(string wmiClass)
        {
            this.wmiClass = wmiClass;
        }

        public abstract string[] GetWmiProperties();

        public static string GetId(Type deviceType)
        {
            var device = (Device)Activator.CreateInstance(deviceType);
            var properties = device.GetWmiProperties();
            var id = new StringBuilder();

            var query = string.Format("SELECT {0} FROM {1}", string.Join(", ", properties), device.wmiClass);
            using (var searcher = new ManagementObjectSearcher(query))
            {
                foreach (ManagementBaseObject instance in searcher.Get())
                {
                    foreach (var property in properties)
                    {
                        id.Append(instance[property]);
                    }
                }
            }

            return id.ToString();
        }
    }
}
