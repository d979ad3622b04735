/*
 * Holds the title, text and link describing a cross-promoted application. The values are set once
 * in the constructor and are read-only from outside.
 */
namespace Telerik.CommonInstaller.Application.DataModel
{
    public class CrossPromotionalDescription
    {
        public CrossPromotionalDescription(string title, string text, Link link)
        {
            this.Title = title;
            this.Text = text;
            this.Link = link;
        }

        public string Title { get; private set; }

        public string Text { get; private set; }

        public Link Link { get; private set; }
    }
}
