// Stand-in for the Fendarel API's encryption service: AES-256 (CBC, PKCS7) with the key of the stub's settings
// (Encryption:Key, 32 bytes in base 64). Ciphertext = base 64 of a fresh 16-byte IV followed by the encrypted UTF-8 text.
using System.Security.Cryptography;
using System.Text;

namespace Fendarel.Api;

public class EncryptionService
{
    private readonly byte[] key;

    public EncryptionService(IConfiguration configuration)
    {
        key = Convert.FromBase64String(configuration["Encryption:Key"]);
    }

    public string Encrypt(string plainText)
    {
        using var aes = Aes.Create();
        aes.Key = key;
        aes.GenerateIV();
        var cipher = aes.EncryptCbc(Encoding.UTF8.GetBytes(plainText ?? string.Empty), aes.IV);
        return Convert.ToBase64String([.. aes.IV, .. cipher]);
    }

    /// <summary>The plain text, or null when the text is not a ciphertext of this key.</summary>
    public string Decrypt(string cipherText)
    {
        try
        {
            var bytes = Convert.FromBase64String(cipherText ?? string.Empty);
            if (bytes.Length < 32)
            {
                return null;
            }

            using var aes = Aes.Create();
            aes.Key = key;
            return Encoding.UTF8.GetString(aes.DecryptCbc(bytes.AsSpan(16), bytes.AsSpan(0, 16)));
        }
        catch (Exception ex) when (ex is FormatException || ex is CryptographicException)
        {
            return null;
        }
    }
}
