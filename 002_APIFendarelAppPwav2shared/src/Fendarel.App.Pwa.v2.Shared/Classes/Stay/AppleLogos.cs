/*
 * Holds one image string per square touch-icon size, from 57x57 to 180x180. BrandDto has
 * properties with the same nine names, but nothing here copies between them.
 */
namespace Fendarel.App.Pwa.v2.Shared.Classes.Stay
{
    /// <summary>
    /// Sizes used for touch screens
    /// </summary>
    public class AppleLogos
    {
        public string BrandingLogo57x57 { get; set; }
        public string BrandingLogo60x60 { get; set; }
        public string BrandingLogo72x72 { get; set; }
        public string BrandingLogo76x76 { get; set; }
        public string BrandingLogo114x114 { get; set; }
        public string BrandingLogo120x120 { get; set; }
        public string BrandingLogo144x144 { get; set; }
        public string BrandingLogo152x152 { get; set; }
        public string BrandingLogo180x180 { get; set; }
    }
}
