/*
 * Plain title and URL pair used for product note and flyout links.
 */
namespace Telerik.CommonInstaller.Application.DataModel.ControlPanel
{
    public class Link
    {
        public string Title { get; set; }

        public string Url { get; set; }
    }
}
