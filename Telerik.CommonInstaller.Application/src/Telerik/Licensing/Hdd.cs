/*
 * Names the disk-drive WMI class and the three properties whose values, drive after drive, make up
 * the disk part of the machine id.
 */
namespace Telerik.Licensing
{
    /// <summary>
    /// The disk drives of this machine.
    /// </summary>
    internal class Hdd : Device
    {
        private const string WmiClass = "Win32_DiskDrive";

        private readonly string[] wmiProperties = { "Model", "SerialNumber", "Signature" };

        public Hdd()
            : base(Hdd.WmiClass)
        {
        }

        public override string[] GetWmiProperties()
        {
            return this.wmiProperties;
        }

        /// <summary>
        /// Device.GetId creates the Hdd through Activator, so a public parameterless constructor is
        /// needed.
        /// </summary>
        public static string GetId()
        {
            return Device.GetId(typeof(Hdd));
        }
    }
}
