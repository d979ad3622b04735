namespace Telerik.CommonInstaller.Application.Encryption
{
    /// <summary>
    /// Encrypts and decrypts text for the current user.
    /// </summary>
    public interface IStringEncryptor
    {
        string Encrypt(string userData, byte[] entropy = null);

        string Decrypt(string encryptedData, byte[] entropy = null);
    }
}
