/*
 * Decides whether usage metrics may be sent by reading a machine-wide opt-out value from the
 * local-machine registry. Metrics count as active unless that value is present and reads as set.
 * The parameterless constructor uses a real registry operator, and the other accepts any
 * IRegistryOperator but rejects null.
 */
using System;
using Telerik.CommonInstaller.SystemWrappers.Registry;
using Telerik.CommonInstaller.SystemWrappers.Registry.Interfaces;

namespace Telerik.CommonInstaller.Application.Metrics
{
    public class MetricsServiceActiveChecker : ICheckIsMetricsServiceActive
    {
        public static readonly string RegistryKey = @"SOFTWARE\Telerik";
        public static readonly string RegistryValueName = @"DisableAnalytics";

        private readonly IRegistryOperator registryOperator;

        public MetricsServiceActiveChecker()
            : this(new RegistryOperator())
        {
        }

        public MetricsServiceActiveChecker(IRegistryOperator registryOperator)
        {
            if (registryOperator == null)
            {
                throw new ArgumentException("Registry operator argument can't be null.");
            }

            this.registryOperator = registryOperator;
        }

        public bool CheckIsMetricsServiceActive()
        {
            return !CheckIsDisabledAnalyticsRegistrySet();
        }

        private bool CheckIsDisabledAnalyticsRegistrySet()
        {
            // Only the 32-bit registry view is consulted, and a missing key means metrics stay
            // active.
            var key = registryOperator.OpenRegistryKey(RegistryRoot.LocalMachine, RegistryPlatform.Registry32, RegistryKey);
            if (key == null)
            {
                return false;
            }

            var value = key.GetValue(RegistryValueName);
            if (value == null)
            {
                return false;
            }

            // A string counts as set only when it parses as a nonzero integer: "1" disables
            // metrics, while "0", "" or "yes" do not.
            var s = value as string;
            if (s != null)
            {
                int i;
                return int.TryParse(s, out i) && i != 0;
            }

            // A boxed int or long disables metrics when nonzero, so 1 turns them off and 0 leaves
            // them on.
            var @int = value as int?;
            if (@int is int)
            {
                return @int != 0;
            }

            var @long = value as long?;
            if (@long is long)
            {
                return @long != 0;
            }

            // Any other non-null value, such as a string array or byte array, is treated as set,
            // so metrics are turned off.
            return true;
        }
    }
}
