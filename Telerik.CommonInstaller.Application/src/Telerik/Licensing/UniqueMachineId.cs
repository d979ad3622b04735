using System;
using System.Management;

namespace Telerik.Licensing
{
    internal class UniqueMachineId
    {
        private const string DefaultId = "ZGVmYXVsdF9pZA=="; // "default_id" 

        private readonly IHashingService _hashService;

        /// <summary>
        /// Id is computed once, here. Each construction queries the hardware again.
        /// </summary>
        public UniqueMachineId(IHashingService service)
        {
            this._hashService = service;
            this.Id = this.ReadKey();
        }

        #region Properties

        public string Id { get; private set; }

        #endregion

        #region Public methods

        /// <summary>
        /// Creates a hash of the machine's key using the standard hash service.
        /// </summary>
        /// <returns>The hash from the key of the machine.</returns>
        public static string GetIdWithDefaultHash()
        {
            // Every call builds a new instance and queries the hardware again.
            return new UniqueMachineId(HashService.GetInstance()).Id;
        }

        public override string ToString()
        {
            return this.Id;
        }

        #endregion

        #region Private methods
        
        /// <summary>
        /// Gets a hashed value that uniquely identifies a machine.
        /// </summary>
        /// <returns>A hashed value that should be unique per machine.</returns>
        private string ReadKey()
        {
            try
            {
                // The three IDs are joined in a fixed order, and changing that order changes the
                // hash. Any exception gives DefaultId, so every machine where this fails shares
                // one Id.
                return this._hashService.Sha256(Bios.GetId() + Hdd.GetId() + Processor.GetId());
            }
            catch (Exception)
            {
                // Something didn't work out, but we still want an id. Fill it with a default value.
                return DefaultId;
            }
        }

        #endregion
    }
}
