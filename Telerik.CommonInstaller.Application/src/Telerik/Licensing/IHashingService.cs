namespace Telerik.Licensing
{
    /// <summary>
    /// Internal hashing contract with a single method, Sha256, that takes and returns a string.
    /// </summary>
    internal interface IHashingService
    {
        string Sha256(string input);
    }
}
