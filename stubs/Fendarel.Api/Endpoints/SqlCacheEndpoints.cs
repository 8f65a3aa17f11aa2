// Stand-in for the Fendarel API's SqlCache endpoints: read a key, write a key until an expiry date.
using System.Globalization;
using Microsoft.AspNetCore.Mvc;

namespace Fendarel.Api.Endpoints;

public static class SqlCacheEndpoints
{
    public static void MapSqlCacheEndpoints(this WebApplication app)
    {
        // Body: the key as a JSON string. Answer: the value as text, empty when the key is missing or expired.
        app.MapPost("api/SqlCache/ById", ([FromBody] string key, SqlCacheStore store) => Results.Text(store.Get(key) ?? string.Empty));

        // Body: the value as a JSON string. The key lives until the end of the expiry day.
        app.MapPost("api/SqlCache/SetById/{key}/{expiry}", (string key, string expiry, [FromBody] string value, SqlCacheStore store) =>
        {
            DateTime? until = DateTime.TryParse(expiry, CultureInfo.InvariantCulture, DateTimeStyles.AdjustToUniversal, out var date) ? date.Date.AddDays(1) : null;
            store.Set(key, value, until);
            return Results.Ok();
        });
    }
}
