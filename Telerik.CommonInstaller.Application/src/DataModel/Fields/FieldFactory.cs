namespace Telerik.CommonInstaller.Application.DataModel.Fields
{
    using System;
    using System.Collections.Generic;
    using Telerik.CommonInstaller.DataModels.Installation;
    using Telerik.CommonInstaller.DataModels.Installation.Features;    
    using Telerik.CommonInstaller.DataModels.PostInstallerActions;
    
    /// <summary>
    /// Provides methods for creating product input fields
    /// </summary>
    public class FieldFactory
    {
        /// <summary>
        /// Creates new MSI input field by specified field information
        /// </summary>
        /// <param name="fieldInfo">The field information</param>
        /// <param name="productCode">The product code</param>
        /// <param name="additionalParameteres">Currently used only for TeamPulse. Provides additional parameters that are not part of the install package but are needed when creating the field</param>
        /// <returns>New Msi input field</returns>
        public static Field CreateMsiField(InputFieldInfo fieldInfo, Guid productCode, IDictionary<string, string> additionalParameteres)
        {
            // Each info type maps to exactly one field class, checked in this order. If a new info
            // type derives from one of these, its check has to go above the base type's check, or
            // the base check will claim it first.
            if (fieldInfo is SqlServerInputFieldInfo)
            {
                return new SqlServerField((SqlServerInputFieldInfo)fieldInfo);
            }

            if (fieldInfo is InstallLocationFieldInfo)
            {
                return new InstallLocationField((InstallLocationFieldInfo)fieldInfo);
            }            

            if (fieldInfo is FeatureSetFieldInfo)
            {
                // The feature set field is the only one here that receives the product code.
                return new FeatureSetField((FeatureSetFieldInfo)fieldInfo, productCode);
            }

            if (fieldInfo is LoadTestFieldInfo)
            {
                return new LoadTestField((LoadTestFieldInfo)fieldInfo);
            }

            if (fieldInfo is CredentialFieldInfo)
            {
                return new CredentialField((CredentialFieldInfo)fieldInfo);
            }

            if (fieldInfo is TeamPulseInputFieldInfo)
            {
                // Only the TeamPulse field uses additionalParameteres. Its constructor throws if
                // the dictionary is null or has no "ProductVersion" key.
                return new TeamPulseInputField((TeamPulseInputFieldInfo)fieldInfo, additionalParameteres);
            }

            if (fieldInfo is RunSitefinityInputFieldInfo)
            {
                return new RunSitefinityInputField((RunSitefinityInputFieldInfo)fieldInfo);
            }

            // An info type with no branch here is an error rather than being skipped. This stops
            // the field repository from building a partial field list.
            throw new InvalidOperationException();
        }

        /// <summary>
        /// Creates new EXE input field by specified field information
        /// </summary>
        /// <param name="fieldInfo">The field information</param>
        /// <returns>New EXE input field</returns>
        public static Field CreateExeField(InputFieldInfo fieldInfo)
        {
            // EXE installers support only the SQL Server installation field. Any other info type
            // throws.
            if (fieldInfo is SqlServerInstallationInputFieldInfo)
            {
                return new SqlServerInstallationField((SqlServerInstallationInputFieldInfo)fieldInfo);
            }

            throw new InvalidOperationException();
        }
    }
}
