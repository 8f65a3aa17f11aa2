using System.Text;

namespace Fendarel.App.Pwa.v2.Shared.Utils;

public static class StringUtils
{
    /// <summary>
    /// The form in which a document's PIN is kept (PublicDocumentDto.EncryptionPassword): its UTF-8 bytes in base 64.
    /// </summary>
    public static string EncodePasswordToBase64(string password)
    {
        return Convert.ToBase64String(Encoding.UTF8.GetBytes(password));
    }
}
