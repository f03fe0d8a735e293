/*
 * Checks that AESEncryptor.Encrypt changes the text, Decrypt with the same key restores it, and
 * non-Base64 input decrypts to an empty string.
 */
using Xunit;

public class SaveFileTests
{
  [Fact]
  public void AesEncryptorRoundTripsTextAndRefusesNonBase64()
  {
    var cipher = AESEncryptor.Encrypt("<Progress level=\"1\" />", "SavedGame");
    Assert.NotEqual("<Progress level=\"1\" />", cipher);
    Assert.Equal("<Progress level=\"1\" />", AESEncryptor.Decrypt(cipher, "SavedGame"));
    Assert.Equal(string.Empty, AESEncryptor.Decrypt("not base64!", "SavedGame"));
  }
}
