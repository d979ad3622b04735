using System.Management;

namespace Telerik.Licensing
{
    /// <summary>
    /// Passes the Win32_Processor class name to Device and supplies the properties used for the
    /// machine identifier.
    /// </summary>
    internal class Processor : Device
    {
        #region Constants

        private const string WmiClass = "Win32_Processor";

        #endregion

        #region Fields

        /// <summary>
        /// Defines what WMI properties to use for hashing.
        /// </summary>
        private readonly string[] _wmiProperties = {
            "UniqueId",
            "ProcessorId",
            "Name",
            "Manufacturer"};

        #endregion


        public Processor()
            : base(Processor.WmiClass)
        {
        }

        #region Public methods

        /// <summary>
        /// Gets the properties used to get a hashed value that identifies the machine uniquely.
        /// </summary>
        /// <returns>An array of WMI properties used to uniquely identity the machine.</returns>
        public override string[] GetWmiProperties()
        {
            return this._wmiProperties;
        }

        // Gets the ID of the WMI class that is definitely present on the device.
        public static string GetId()
        {
            // The ID comes from the shared Device.GetId, selected by this type.
            return Device.GetId(typeof(Processor));
        }
        #endregion
    }
}
