using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

public static class Encryptor
{
    private const int Keysize = 256;
    /// <summary>
    /// Every Encrypt and Decrypt call uses this same IV, so the two must stay in step.
    /// </summary>
    private static readonly byte[] InitVectorBytes = Encoding.ASCII.GetBytes("tu89geji340t89u2");

    public static string Encrypt(string text, string key)
    {
        var plainTextBytes = Encoding.UTF8.GetBytes(text);

        // With no salt the key depends only on the key string; 256 / 8 gives 32 bytes.
        var password = new PasswordDeriveBytes(key, null);
        // here we generate a key based on our key string.
        var keyBytes = password.GetBytes(Keysize / 8);

        // create an instance of Rijndael encryption algorithm.
        using (var encryptor = new RijndaelManaged { Mode = CipherMode.CBC })
        {
            // generate encryptor object.
            using (var cryptoTransform = encryptor.CreateEncryptor(keyBytes, InitVectorBytes))
            {
                // memory stream to do encryption process.
                using (var memoryStream = new MemoryStream())
                {
                    // use cryptographic transformation (encryption in this case).
                    using (var cryptoStream = new CryptoStream(memoryStream, cryptoTransform, CryptoStreamMode.Write))
                    {
                        // plain text to byte array.
                        cryptoStream.Write(plainTextBytes, 0, plainTextBytes.Length);
                        // Writes the padded final block; without it the last block would be
                        // missing from memoryStream.
                        cryptoStream.FlushFinalBlock();

                        var cipherTextBytes = memoryStream.ToArray();

                        // get cypher text as a string.
                        var cypherText = Convert.ToBase64String(cipherTextBytes);

                        return cypherText;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Input that is not Base64 makes FromBase64String throw a FormatException.
    /// </summary>
    public static string Decrypt(string text, string key)
    {
        // Get cypher text as a byte array.
        var cipherTextBytes = Convert.FromBase64String(text);

        var password = new PasswordDeriveBytes(key, null);
        // here we generate a key based on our key string.
        var keyBytes = password.GetBytes(Keysize / 8);

        // create an instance of Rijndael encryption algorithm.
        using (var encryptor = new RijndaelManaged { Mode = CipherMode.CBC })
        {
            // generate decryptor object.
            using (var cryptoTransform = encryptor.CreateDecryptor(keyBytes, InitVectorBytes))
            {
                // memory stream to do decryption process.
                using (var memoryStream = new MemoryStream(cipherTextBytes))
                {
                    // use cryptographic transformation (decryption in this case).
                    using (var cryptoStream = new CryptoStream(memoryStream, cryptoTransform, CryptoStreamMode.Read))
                    {
                        // decrypted bytes to plain text.
                        var plainTextBytes = new byte[cipherTextBytes.Length];
                        // The buffer is as long as the ciphertext, which is enough because padding
                        // is stripped; only decryptedByteCount bytes are decoded.
                        var decryptedByteCount = cryptoStream.Read(plainTextBytes, 0, plainTextBytes.Length);

                        var plainText = Encoding.UTF8.GetString(plainTextBytes, 0, decryptedByteCount);

                        return plainText;
                    }
                }
            }
        }
    }
}
