/*
 * Uninstall request for one product code. Its arguments start with DISABLE_FINISH_URL=TRUE and
 * SHOWMESSAGES=TRUE, followed by any arguments the caller supplies.
 */
namespace Telerik.CommonInstaller.Installation.Msi
{
    using System;

    public class MsiUninstallationInfo : MsiOperationInfo
    {
        private const string DisableFinishUrlArgumentString = "DISABLE_FINISH_URL=TRUE";
        private const string ShowMessagesArgumentString = "SHOWMESSAGES=TRUE";

        /// <summary>
        /// Passes an empty string as the caller's arguments.
        /// </summary>
        public MsiUninstallationInfo(Guid productCode)
            : this(productCode, string.Empty)
        {
        }

        public MsiUninstallationInfo(Guid productCode, string arguments)
        {
            this.ProductCode = productCode;

            this.AppendArgument(DisableFinishUrlArgumentString);
            this.AppendArgument(ShowMessagesArgumentString);
            this.AppendArgument(arguments);
        }

        public Guid ProductCode { get; private set; }
    }
}
