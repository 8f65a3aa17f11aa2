// Stand-in for the Fendarel API's public site manifest service: the web app manifest of a guide, gallery or document.
using Fendarel.App.Pwa.v2.Shared.Classes.Stay;
using Microsoft.AspNetCore.Mvc;
using Newtonsoft.Json;

namespace Fendarel.Api.Endpoints;

public static class PublicEndpoints
{
    public static void MapPublicEndpoints(this WebApplication app)
    {
        // Body: the SiteManifestInfoDto JSON as a JSON string. Answer: the manifest JSON text.
        app.MapPost("api/Public/SiteManifest", ([FromBody] string infoJson) =>
        {
            var info = JsonConvert.DeserializeObject<SiteManifestInfoDto>(infoJson ?? string.Empty);
            if (info == null)
            {
                return Results.BadRequest();
            }

            var icons = new[]
                {
                    (info.BrandingLogo32x32, "32x32"), (info.BrandingLogo48x48, "48x48"), (info.BrandingLogo72x72, "72x72"),
                    (info.BrandingLogo96x96, "96x96"), (info.BrandingLogo144x144, "144x144"), (info.BrandingLogo192x192, "192x192"),
                    (info.BrandLogo, "any")
                }
                .Where(icon => !string.IsNullOrEmpty(icon.Item1))
                .Select(icon => new { src = icon.Item1, sizes = icon.Item2, type = ImageType(icon.Item1) });

            // The app's scope is the site the start URL is on.
            var scope = Uri.TryCreate(info.StartUrl, UriKind.Absolute, out var start) ? start.GetLeftPart(UriPartial.Authority) + "/" : "./";

            var manifest = new
            {
                id = string.IsNullOrEmpty(info.Id) ? info.StartUrl : info.Id,
                name = info.SiteName,
                short_name = string.IsNullOrEmpty(info.ShortName) ? info.SiteName : info.ShortName,
                description = info.Description,
                start_url = info.StartUrl,
                scope,
                display = "standalone",
                icons
            };
            return Results.Text(JsonConvert.SerializeObject(manifest, new JsonSerializerSettings { NullValueHandling = NullValueHandling.Ignore }), "application/json");
        });
    }

    private static string ImageType(string url)
    {
        var path = Uri.TryCreate(url, UriKind.Absolute, out var uri) ? uri.AbsolutePath : url.Split('?')[0];
        return Path.GetExtension(path).ToLowerInvariant() switch
        {
            ".jpg" or ".jpeg" => "image/jpeg",
            ".webp" => "image/webp",
            ".svg" => "image/svg+xml",
            ".ico" => "image/x-icon",
            _ => "image/png"
        };
    }
}
