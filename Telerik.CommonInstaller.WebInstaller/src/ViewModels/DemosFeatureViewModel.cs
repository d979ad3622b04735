/*
 * Feature view model for a product's demos that also carries SQL Server settings when the
 * product's install fields include at least one SqlServerField. In that case a
 * SqlServerFieldViewModel is built from those fields, and its configuration-required flag follows
 * the feature's selection. Otherwise SqlServerFieldViewModel stays null.
 */
namespace Telerik.CommonInstaller.WebInstaller.ViewModels
{
    using System.Linq;

    using Telerik.CommonInstaller.Application.DataModel;
    using Telerik.CommonInstaller.Application.DataModel.Features;
    using Telerik.CommonInstaller.Application.DataModel.Fields;
    using Telerik.CommonInstaller.InstallerUIBase.ViewModels;

    public class DemosFeatureViewModel : FeatureViewModel
    {
        public DemosFeatureViewModel(ProductVersion product, VisibleFeature feature)
            : base(feature)
        {
            // This must be set before the initializer below runs, because the initializer reads it
            // to decide whether to build the SQL Server view model.
            this.RequiresSqlServer = product.InstallFields.Any(x => x is SqlServerField);
            this.InitializeSqlServerFieldViewModel(product);
        }

        public bool RequiresSqlServer { get; private set; }

        public SqlServerFieldViewModel SqlServerFieldViewModel { get; private set; }

        private void InitializeSqlServerFieldViewModel(ProductVersion product)
        {
            if (this.RequiresSqlServer)
            {
                var sqlFields = product.InstallFields.Where(x => x is SqlServerField).Select(x => x as SqlServerField);
                this.SqlServerFieldViewModel = new SqlServerFieldViewModel(sqlFields);
                this.SqlServerFieldViewModel.IsSqlServerConfigurationRequired = this.IsSelected;

                this.SelectionChanged += (o, p) =>
                {
                    this.SqlServerFieldViewModel.IsSqlServerConfigurationRequired = this.IsSelected;
                };
            }
        }
    }
}
