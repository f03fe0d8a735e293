/*
 * Encrypts and decrypts strings with Rijndael, using a key and IV derived from one fixed
 * passphrase and a caller-supplied salt. Each salt's algorithm object is cached, so encrypting and
 * decrypting with the same salt use the same key and IV. Encrypt returns the ciphertext as Base64,
 * and Decrypt checks the Base64 shape before decoding.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Security.Cryptography;
using System.IO;
using System.Text.RegularExpressions;

public static class AESEncryptor
{
  private const string InputKey = "YOUR_ENCRYPTION_KEY";
  /// <summary>
  /// Holds one algorithm object per salt string; it is created on first use and reused by every
  /// later call with that salt.
  /// </summary>
  private static Dictionary<string, RijndaelManaged> _aesAlgs = new Dictionary<string, RijndaelManaged>();

  private static RijndaelManaged NewRijndaelManaged(string salt)
  {
    // A null or empty salt yields null, so Encrypt and Decrypt both need a non-empty salt.
    if (string.IsNullOrEmpty(salt))
    {
      return null;
    }
    RijndaelManaged aesAlg;
    if (!_aesAlgs.TryGetValue(salt, out aesAlg))
    {
      var saltBytes = Encoding.ASCII.GetBytes(salt);
      var key = new Rfc2898DeriveBytes(InputKey, saltBytes);
      _aesAlgs[salt] = aesAlg = new RijndaelManaged();
      // Rfc2898DeriveBytes keeps advancing its output, so with the default 256-bit key and 128-bit
      // block the key takes the first 32 derived bytes and the IV the next 16.
      aesAlg.Key = key.GetBytes(aesAlg.KeySize / 8);
      aesAlg.IV = key.GetBytes(aesAlg.BlockSize / 8);
    }
    return aesAlg;
  }

  public static string Encrypt(string text, string salt)
  {
    if (string.IsNullOrEmpty(text))
    {
      return string.Empty;
    }

    var aesAlg = NewRijndaelManaged(salt);

    // Create a encrytor to perform the stream transform.
    var encryptor = aesAlg.CreateEncryptor(aesAlg.Key, aesAlg.IV);

    // Create the streams used for encryption.
    var msEncrypt = new MemoryStream();
    using (CryptoStream csEncrypt = new CryptoStream(msEncrypt, encryptor, CryptoStreamMode.Write))
    {
      using (StreamWriter swEncrypt = new StreamWriter(csEncrypt))
      {
        //Write all data to the stream.
        swEncrypt.Write(text);
      }
    }

    // Disposing the writer closes the CryptoStream, which writes the final padded block; ToArray
    // still returns the bytes after the MemoryStream is closed.
    var output = Convert.ToBase64String(msEncrypt.ToArray());
    return output;
  }
    
  public static string Decrypt(string cipherText, string salt)
  {
    if (string.IsNullOrEmpty(cipherText))
    {
      return string.Empty;
    }
    // Text that fails the shape check returns an empty string, the same result as empty input.
    if (!IsBase64String(cipherText))
    {
      return string.Empty;
    }
    string plaintext = null;
    var aesAlg = NewRijndaelManaged(salt);

    var decryptor = aesAlg.CreateDecryptor(aesAlg.Key, aesAlg.IV);

    var bytes = Convert.FromBase64String(cipherText);

    using (var msDecrypt = new MemoryStream(bytes))
    {
      using (var csDecrypt = new CryptoStream(msDecrypt,
        decryptor, CryptoStreamMode.Read))
      {

        using (var srDecrypt = new StreamReader(csDecrypt))
        {
          // Read the decrypted bytes from the decrypting stream
          // and place them in a string.
          plaintext = srDecrypt.ReadToEnd();
        }

      }
    }
    return plaintext;
  }
  
  public static bool IsBase64String(string base64String)
  {
    base64String = base64String.Trim();
    // Example: "QUJD" has length 4 and only allowed characters, so it passes, while "QUJ" fails
    // the length test; '=' is accepted only at the end.
    return (base64String.Length % 4 == 0) && Regex.IsMatch(base64String, @"^[a-zA-Z0-9\+/]*={0,3}$", RegexOptions.None);
  }
}
