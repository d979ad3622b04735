/*
 * Telemetry event that wraps an array of per-product selections, stored by reference as it is
 * passed in.
 */
namespace Telerik.CommonInstaller.DataAccess.Events
{
    public class UserSelection : ILogEvent
    {
        public UserSelection(ProductSelection[] productSelections)
        {
            ProductSelections = productSelections;
        }

        public ProductSelection[] ProductSelections { get; private set; }

        public string GetLogType()
        {
            return "UserSelection";
        }
    }
}
