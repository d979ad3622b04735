/*
 * Immediate product action for a quick-start link. It keeps the link text and path given at
 * construction, exposes the text through LinkText, and passes the path to Process.Start when it is
 * executed.
 */
using System.Diagnostics;
using Telerik.CommonInstaller.Application.DataModel;
using Telerik.CommonInstaller.Application.DataModel.Fields;
using Telerik.CommonInstaller.Application.Helpers;
using Telerik.CommonInstaller.Application.Services;

namespace Telerik.CommonInstaller.Application.Actions.ProductActions
{
    public class ProductQuickStartLinkAction : ImmediateProductAction
    {
        private readonly string linkPath;
        private readonly string linkText;

        public ProductQuickStartLinkAction(ProductVersion product, string linkText, string linkPath)
            : base(product)
        {
            this.linkPath = linkPath;
            this.linkText = linkText;
        }

        public virtual string LinkText
        {
            get 
            { 
                return this.linkText; 
            }
        }

        public override void Execute()
        {
            // The path goes to Process.Start unchanged. What opens depends on whether it names a
            // program, a document or a URL.
            Process.Start(this.linkPath);
        }
    }
}
