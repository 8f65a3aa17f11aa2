// Stand-in for the Fendarel API's encryption endpoints (bookings, form matrices and guest links travel as ciphertext).
using System.Text;
using Fendarel.App.Pwa.v2.Shared.Utils;
using Microsoft.AspNetCore.Mvc;

namespace Fendarel.Api.Endpoints;

public static class EncryptionEndpoints
{
    public static void MapEncryptionEndpoints(this WebApplication app)
    {
        // Body: the plain text as a JSON string. Answer: the ciphertext as text.
        app.MapPost("api/Encryption/encrypt", ([FromBody] string text, EncryptionService encryption) => Results.Text(encryption.Encrypt(text)));

        // Body: the ciphertext as a JSON string. Answer: the plain text, empty when it does not decrypt.
        app.MapPost("api/Encryption/decrypt", ([FromBody] string text, EncryptionService encryption) => Results.Text(encryption.Decrypt(text) ?? string.Empty));

        // Body: the hex digits of UTF-8 text (the ?guest= link) as a JSON string. Answer: that text, empty when it is no hex.
        app.MapPost("api/Encryption/hextostring_utf8", ([FromBody] string hex) =>
        {
            try
            {
                return Results.Text(EncryptionUtils.ConvertHexToString(hex ?? string.Empty, Encoding.UTF8));
            }
            catch (FormatException)
            {
                return Results.Text(string.Empty);
            }
        });
    }
}
