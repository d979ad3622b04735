/*
 * Immediate product action that configures a Sitefinity project. It looks up the product's
 * RunSitefinityInputField through an injectable field retriever, builds a SitefinityProjectManager
 * from that field, and asks the manager to configure the project. The field and the manager are
 * both created lazily and cached. CanExecute needs the field to exist and its credentials to be
 * initialized. Execute itself only checks that a manager could be built.
 */
using Telerik.CommonInstaller.Application.DataModel;
using Telerik.CommonInstaller.Application.DataModel.Fields;
using Telerik.CommonInstaller.Application.Helpers;

namespace Telerik.CommonInstaller.Application.Actions.ProductActions
{
    public class SitefinityProjectManagerStartAction : ImmediateProductAction
    {
        /// <summary>
        /// The field retriever can be injected through the second constructor. The first
        /// constructor creates a default FieldRetriever.
        /// </summary>
        private readonly IFieldRetriever<RunSitefinityInputField> fieldRetriever;

        private ISitefinityProjectManager sitefinityProjectManager;
        private RunSitefinityInputField runSitefinityInputField;

        /// <summary>
        /// Initializes a new instance of the <see cref="SitefinityProjectManagerStartAction"/> class.
        /// </summary>
        public SitefinityProjectManagerStartAction(ProductVersion product) : this(product, new FieldRetriever<RunSitefinityInputField>())
        {
        }

        public SitefinityProjectManagerStartAction(ProductVersion product, IFieldRetriever<RunSitefinityInputField> fieldRetriever) : base(product)
        {
            this.fieldRetriever = fieldRetriever;
        }

        public override bool CanExecute
        {
            get
            {
                // The field is fetched on this first read. If it is missing, the action reports
                // that it cannot run.
                return this.RunSitefinityInputField != null && this.RunSitefinityInputField.AreCredentialsInitialized;
            }
        }

        private ISitefinityProjectManager SitefinityProjectManager 
        {
            get
            {
                // No manager is created while the field is missing, so the property returns null
                // in that case.
                if (this.sitefinityProjectManager == null && this.RunSitefinityInputField != null)
                {
                    this.sitefinityProjectManager = new SitefinityProjectManager(this.RunSitefinityInputField);
                }

                return this.sitefinityProjectManager;
            }
        }


        private RunSitefinityInputField RunSitefinityInputField
        {
            get
            {
                // A null result is not cached, so the retriever is asked again on each later
                // access until it returns a field.
                if (this.runSitefinityInputField == null)
                {
                    this.runSitefinityInputField = this.GetRunSitefinityInputField();
                }

                return this.runSitefinityInputField;
            }
        }

        /// <summary>
        /// Configures the Sitefinity project, if a project manager is available.
        /// </summary>
        public override void Execute()
        {
            // When no field exists, the manager is null and Execute does nothing.
            if (this.SitefinityProjectManager != null)
            {

                this.SitefinityProjectManager.ConfigureSitefinityProject();
            }
        }

        private RunSitefinityInputField GetRunSitefinityInputField()
        {
            var field = this.fieldRetriever.GetFieldOrDefault(this.Product);
            return field;
        }
    }
}
