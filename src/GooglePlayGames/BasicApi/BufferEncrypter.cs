namespace GooglePlayGames.BasicApi
{
    /// <summary>
    /// Callback handling buffer encryption/decryption. If given
    /// encrypt will be true if encryption. if not encrypt, then
    /// encrypt will be false and data will be the encrypted data
    /// to be decrypted.
    /// </summary>
    /// <returns>the fully encrypt or decrypted buffer</returns>
    /// <param name="encrypt">If set to <c>true</c> encrypt.</param>
    /// <param name="data">Data to be encrypted/decrypted.</param>
    public delegate byte[] BufferEncrypter(bool encrypt, byte[] data);
}
