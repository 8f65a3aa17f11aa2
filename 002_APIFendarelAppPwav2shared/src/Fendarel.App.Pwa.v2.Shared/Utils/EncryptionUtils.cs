using System.Text;

namespace Fendarel.App.Pwa.v2.Shared.Utils;

public static class EncryptionUtils
{
    /// <summary>
    /// Decodes text that was sent as the hex digits of its bytes in the given encoding.
    /// </summary>
    public static string ConvertHexToString(string hexInput, Encoding encoding)
    {
        return encoding.GetString(Convert.FromHexString(hexInput));
    }
}
