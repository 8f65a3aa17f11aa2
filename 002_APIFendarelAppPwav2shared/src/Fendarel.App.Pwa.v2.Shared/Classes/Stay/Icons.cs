namespace Fendarel.App.Pwa.v2.Shared.Classes.Stay
{
    /// <summary>
    /// Sizes Used for right clicking on the link and saving to desktop
    /// </summary>
    public class Icons
    {
        /// <summary>
        /// Names give width and height in pixels. The 72x72 and 144x144 sizes also appear in
        /// AppleLogos.
        /// </summary>
        public string BrandingLogo36x36 { get; set; }
        public string BrandingLogo48x48 { get; set; }
        public string BrandingLogo72x72 { get; set; }
        public string BrandingLogo96x96 { get; set; }
        public string BrandingLogo144x144 { get; set; }
        public string BrandingLogo192x192 { get; set; }
    }
}
