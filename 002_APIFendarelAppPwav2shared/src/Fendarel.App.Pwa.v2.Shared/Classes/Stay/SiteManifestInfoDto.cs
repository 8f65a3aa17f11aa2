/*
 * Site name, short name, description, start and base URLs, an id, and a logo set for a web app
 * manifest ranging from 32x32 up to 192x192.
 */
namespace Fendarel.App.Pwa.v2.Shared.Classes.Stay
{
    public class SiteManifestInfoDto
    {
        public string SiteName { get; set; }
        public string ShortName { get; set; }
        public string Description { get; set; }
        public string StartUrl { get; set; }
        public string BrandLogo { get; set; }
        public string BrandingLogo32x32 { get; set; }
        public string BrandingLogo48x48 { get; set; }
        public string BrandingLogo72x72 { get; set; }
        public string BrandingLogo96x96 { get; set; }
        public string BrandingLogo144x144 { get; set; }
        public string BrandingLogo192x192 { get; set; }
        public string BaseUrl { get; set; }
        /// <summary>
        /// Id is a string here, not a Guid as in the other DTOs.
        /// </summary>
        public string Id { get; set; }
    }
}
