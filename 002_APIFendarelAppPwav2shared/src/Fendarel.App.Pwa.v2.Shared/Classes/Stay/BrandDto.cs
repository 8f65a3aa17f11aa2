/*
 * Gathers everything one brand needs into a single object: identity and flags, address and
 * contact, logos and colours, concierge and payment settings, check-in and check-out defaults,
 * places search limits, daily opening hours, button styling, tax settings and the welcome page
 * button. The MudBlazor using supplies Variant, Color, Size and IconPosition for the button
 * fields.
 */
using MudBlazor;
using Fendarel.App.Pwa.v2.Shared.Classes.Base;
using Fendarel.App.Pwa.v2.Shared.Collections;

namespace Fendarel.App.Pwa.v2.Shared.Classes.Stay
{
    public class BrandDto : BaseDto
    {
        public string Name { get; set; }
        public bool Active { get; set; }
        public bool ShowBrand { get; set; }
        public bool Default { get; set; }
        public bool IsInTestMode { get; set; }

        public bool ThumbnailCreated { get; set; }

        /// <summary>
        /// The address is held twice, as a JSON string and as a typed object, and nothing in this
        /// class keeps the two in step.
        /// </summary>
        public string AddressJson { get; set; }
        public AzureMapAddressDto Address { get; set; }

        // for base contact info
        public ContactBaseDto Contact { get; set; }
        /// <summary>
        /// Declared nullable, so callers must check for null before reading its dates.
        /// </summary>
        public EffectiveDateBaseDto? EffectiveDate { get; set; }

        public bool IsPropertyManagerBrand { get; set; }
        public string BrandLogoImageUri { get; set; }
        public string BrandMainImageUri { get; set; }
        public string BrandVideoUrl { get; set; }
        public string BrandBookingWebsite { get; set; }
        public string BrandInfomationWebsite { get; set; }
        public string BrandShortUri { get; set; }
        public string BrandBackgroundColor { get; set; }
        public string BrandMenuBarColor { get; set; }
        public string BrandIconBarColor { get; set; }
        public string BrandGuideIconColor { get; set; }

        // used for templated email to guest
        public string ImagePath { get; set; }

        public string Description { get; set; }

        // APPLE
        public string BrandingLogo57x57 { get; set; }
        public string BrandingLogo60x60 { get; set; }
        public string BrandingLogo72x72 { get; set; }
        public string BrandingLogo76x76 { get; set; }
        public string BrandingLogo114x114 { get; set; }
        public string BrandingLogo120x120 { get; set; }
        public string BrandingLogo144x144 { get; set; }
        public string BrandingLogo152x152 { get; set; }
        public string BrandingLogo180x180 { get; set; }
        //ANDROID
        public string BrandingLogo36x36 { get; set; }
        /// <summary>
        /// This Android set is 36, 48 and 196, while Icons uses 36, 48, 72, 96, 144 and 192, so
        /// values cannot be copied across size for size.
        /// </summary>
        public string BrandingLogo48x48 { get; set; }
        public string BrandingLogo196x196 { get; set; }

        //Defauls set per Brand
        public ConciergeService ConciergeService { get; set; }
        public string ConciergeButtonText { get; set; }
        public string ConciergeTelephone { get; set; }
        /// <summary>
        /// Starts as an empty string rather than null, so on a new instance the search icon and its
        /// colour can be read without a null check.
        /// </summary>
        public string BrandSearchIcon { get; set; } = string.Empty;
        public string BrandSearchIconColor { get; set; } = string.Empty;



        // stripe setup
        public string StripeConnectedAccountId { get; set; }
        public bool StripeChargesEnabled { get; set; }

        // FENDAREL "Apis"
        public bool FendarelMessaging { get; set; }
        public bool FendarelChat { get; set; }

        public string TimeZoneInUse { get; set; }
        /// <summary>
        /// Check-in and check-out defaults are full DateTime values, each nullable. TimeZoneInUse
        /// is a separate string, so these values carry no offset of their own.
        /// </summary>
        public DateTime? DefaultCheckInTime { get; set; }
        public DateTime? DefaultCheckInEndTime { get; set; }
        public DateTime? DefaultCheckOutStartTime { get; set; }
        public DateTime? DefaultCheckOutTime { get; set; }
        public MileageSetting MileageSetting { get; set; }
        public PlacesOption PlacesOption { get; set; }
        /// <summary>
        /// The places threshold and limits carry no unit in their type, and a zero limit is stored
        /// as is with no check here.
        /// </summary>
        public double AutoDistanceThreshold { get; set; }
        public int PlacesResultLimit { get; set; }
        public double PlacesRadiusLimit { get; set; }
        public bool AllowGuestGPSLocation { get; set; }

        //Operation times
        // Mon
        public bool IsOpenMon { get; set; }
        /// <summary>
        /// Each day uses the same three fields: an open flag plus nullable open and close times.
        /// Nothing here checks that close follows open, or that times are set when the flag is
        /// true.
        /// </summary>
        public DateTime? OpenMon { get; set; }
        public DateTime? CloseMon { get; set; }
        // tues
        public bool IsOpenTue { get; set; }
        public DateTime? OpenTue { get; set; }
        public DateTime? CloseTue { get; set; }
        // wed
        public bool IsOpenWed { get; set; }
        public DateTime? OpenWed { get; set; }
        public DateTime? CloseWed { get; set; }
        // thurs
        public bool IsOpenThu { get; set; }
        public DateTime? OpenThu { get; set; }
        public DateTime? CloseThu { get; set; }
        //fri
        public bool IsOpenFri { get; set; }
        public DateTime? OpenFri { get; set; }
        public DateTime? CloseFri { get; set; }
        //sat
        public bool IsOpenSat { get; set; }
        public DateTime? OpenSat { get; set; }
        public DateTime? CloseSat { get; set; }

        //sun
        public bool IsOpenSun { get; set; }
        public DateTime? OpenSun { get; set; }
        public DateTime? CloseSun { get; set; }

        // button settings
        public Variant ButtonVariat { get; set; }
        public Color ButtonColor { get; set; }
        public Size ButtonSize { get; set; }
        public bool ButtonFullWidth { get; set; }
        public IconPosition ButtonIconPosition { get; set; }
        public string ButtonIcon { get; set; }

        public bool UpsellInUse { get; set; }
        public TaxOption TaxOption { get; set; }
        public string TaxName { get; set; }

        // brand welcome page has button to display - maintains persistance
        public bool GuideHomeShowButton { get; set; }
        public string GuideHomeShowButtonText { get; set; }
        public string GuideHomeShowButtonIcon { get; set; }
        public string GuideHomeShowButtonUri { get; set; }
        public Variant GuideHomeShowButtonVariant { get; set; }
        public Color GuideHomeShowButtonColor { get; set; }
        public Size GuideHomeShowButtonSize { get; set; }
        public bool GuideHomeShowButtonFullWidth { get; set; }
        /// <summary>
        /// The name is kept as it stands; it belongs to the welcome page button group above.
        /// </summary>
        public IconPosition BGuideHomeShowButtonIconPosition { get; set; }

        public bool IsIPracCertified { get; set; }
        /// <summary>
        /// Starts as an empty string rather than null, independent of IsIPracCertified.
        /// </summary>
        public string IPracCertificationNumber { get; set; } = string.Empty;


    }
}
