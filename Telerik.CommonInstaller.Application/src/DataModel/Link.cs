namespace Telerik.CommonInstaller.Application.DataModel
{
    /// <summary>
    /// Represents a link to additional product resources
    /// </summary>
    public class Link
    {
        /// <summary>
        /// Gets or sets the link title.
        /// </summary>
        /// <value>The title.</value>
        public string Title { get; set; }

        /// <summary>
        /// Gets or sets the link URL.
        /// </summary>
        /// <value>The URL.</value>
        public string Url { get; set; }
    }
}
