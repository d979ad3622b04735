namespace Telerik.CommonInstaller.Application.DataModel.Fields
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using Telerik.CommonInstaller.DataModels.Installation;
    using Telerik.CommonInstaller.DataModels.Interfaces;
    
    /// <summary>
    /// Repository for exposing input fields. Contains additional logic so fields can have anchored UI groups for managing the visibility of the controls
    /// </summary>
    public class FieldRepository : IFieldRepository 
    {        
        /// <summary>
        /// This is a process-wide singleton, so fields are built once per installer info and shared
        /// by every caller.
        /// </summary>
        private static readonly FieldRepository FieldRepositoryInstance;

        /// <summary>
        /// The initializer and the constructor both assign this dictionary. The constructor's
        /// instance is the one that is used.
        /// </summary>
        private readonly Dictionary<IInstallerInfo, IEnumerable<IField>> fieldDictionary = new Dictionary<IInstallerInfo, IEnumerable<IField>>();

        /// <summary>
        /// Initializes static members of the FieldRepository class.
        /// </summary>
        static FieldRepository()
        {
            FieldRepositoryInstance = new FieldRepository();
        }

        /// <summary>
        /// Prevents a default instance of the FieldRepository class from being created.
        /// </summary>
        private FieldRepository()
        {
            this.fieldDictionary = new Dictionary<IInstallerInfo, IEnumerable<IField>>();
        }

        /// <summary>
        /// Gets the instance.
        /// </summary>
        /// <value>The instance.</value>
        public static FieldRepository Instance
        {
            get { return FieldRepositoryInstance; }
        }

        /// <summary>
        /// Gets all install fields.
        /// </summary>
        /// <param name="installerInfo">The installer info.</param>
        /// <returns>All install fields</returns>
        public IEnumerable<IField> GetInstallFields(IInstallerInfo installerInfo)
        {
            // Install and post-install fields come from the same cached list, split by whether a
            // field implements IPostInstallField.
            return this.GetFields(installerInfo).Where(f => !(f is IPostInstallField));
        }

        /// <summary>
        /// Gets all post install fields.
        /// </summary>
        /// <param name="installerInfo">The installer info.</param>
        /// <returns>All post install fields</returns>
        public IEnumerable<IField> GetPostInstallFields(IInstallerInfo installerInfo)
        {
            return this.GetFields(installerInfo).Where(f => f is IPostInstallField);
        }

        private IEnumerable<IField> GetFields(IInstallerInfo installerInfo)
        {
            // The first request builds and caches the fields, and later requests get the same
            // instances with any user-entered values intact. This Dictionary has no locking.
            if (!this.fieldDictionary.ContainsKey(installerInfo))
            {
                // A null installerInfo fails in ContainsKey before reaching CreateInstallerFields,
                // because Dictionary keys cannot be null.
                this.fieldDictionary.Add(installerInfo, this.CreateInstallerFields(installerInfo));
            }

            return this.fieldDictionary[installerInfo];
        }

        private IEnumerable<IField> CreateInstallerFields(IInstallerInfo installerInfo)
        {
            // Returns an empty list if the info is already cached. From GetFields this branch is
            // not reached because the cache check runs first.
            if (installerInfo == null || this.fieldDictionary.ContainsKey(installerInfo))
            {
                return new IField[0];
            }

            // MSI is checked before EXE, so an info that implements both interfaces gets MSI
            // fields.
            if (installerInfo is IMsiInstallerInfo)
            {
                return this.CreateMsiInstallerFields((IMsiInstallerInfo)installerInfo);
            }

            if (installerInfo is IExeInstallerInfo)
            {
                return this.CreateExeInstallerFields((IExeInstallerInfo)installerInfo);
            }

            throw new ArgumentOutOfRangeException("installerInfo", "installerInfo must be either msiInstallerInfo or exeInstallerInfo");
        }

        private IEnumerable<IField> CreateMsiInstallerFields(IMsiInstallerInfo msiInstallerInfo)
        {
            // ToArray forces every field to be created now. Any factory exception surfaces on the
            // first request, and the cached instances stay stable.
            return msiInstallerInfo.InputFields.Select((fi) => FieldFactory.CreateMsiField(fi, msiInstallerInfo.ProductCode, msiInstallerInfo.AdditionalParameters)).ToArray();
        }

        private IEnumerable<IField> CreateExeInstallerFields(IExeInstallerInfo exeInstallerInfo)
        {
            return exeInstallerInfo.InputFields.Select((fi) => FieldFactory.CreateExeField(fi)).ToArray();
        }
    }
}
