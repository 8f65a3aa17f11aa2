/*
 * Gathers the client's mutable state into one AppData object: branding, document, language,
 * connectivity, category filters, shopping cart, booking and guest-form data. NavData holds the
 * list of published document pages and the current navigation target. The remaining lowercase
 * classes hold restaurant listing data only and carry no logic. Many setters raise OnChange, or
 * OnNavigation for NavData, only when the new value differs from the stored one. Plain
 * auto-properties change silently, so after setting them a caller must invoke NotifyStateChanged
 * if subscribers should react.
 */
using Fendarel.App.Pwa.v2.Shared.Classes.Form;
using PSC.Blazor.Components.BrowserDetect;

namespace Fendarel.App.Pwa.v2.Client.Services
{
    using Fendarel.App.Pwa.v2.Shared.Classes.ODocs;
    using Fendarel.App.Pwa.v2.Shared.Classes.ODocs.EventLogs;
    using Fendarel.App.Pwa.v2.Shared.Classes.ODocs.Guide;
    using Fendarel.App.Pwa.v2.Shared.Classes.ODocs.Map;
    using Fendarel.App.Pwa.v2.Shared.Classes.Stay;
    using Fendarel.App.Pwa.v2.Shared.Classes;
    using Fendarel.App.Pwa.v2.Shared.Classes.Language;
    using Fendarel.App.Pwa.v2.Shared.Collections;
    using System.Net.Http.Json;

    public class AppData
    {
        /// <summary>
        /// Invoked synchronously inside each guarded setter, so handlers run before the assignment
        /// statement returns; a handler that assigns a new value to another guarded property raises
        /// the event again from within itself.
        /// </summary>
        public event Action OnChange;

        /// <summary>
        /// Lets a caller raise OnChange after changing plain auto-properties such as BrandDto,
        /// FilterString or PublicDocumentDto, which raise nothing on their own.
        /// </summary>
        public void NotifyStateChanged()
        {
            OnChange?.Invoke();
        }

        public string BackgroundColor { get; set; } = "#FFFFFF";

        public string BrandId { get; set; } = "stay";

        public bool SecurityVerified { get; set; }

        public bool ChallengeVerified { get; set; }

        public string? IconColor { get; set; }

        public string? IconHoverColor { get; set; }

        public string? FooterBackgroundColor { get; set; }

        /// <summary>
        /// The default is a whole CSS declaration rather than a bare colour like the other colour
        /// properties, so whatever consumes it must accept a "property: value;" string.
        /// </summary>
        public string? FooterIconColor { get; set; } = "color: whitesmoke;";

        public BrowserInfo? BrowserInfo { get; set; }

        /// <summary>
        /// Backing values are private auto-properties; the public wrapper compares before storing,
        /// so assigning true while already true raises no event.
        /// </summary>
        private bool _isOnline { get; set; } = true;

        /// <summary>
        /// Starts true, and OnChange fires only on a transition between online and offline.
        /// </summary>
        public bool IsOnline
        {
            get
            {
                return _isOnline;
            }
            set
            {
                if (_isOnline != value)
                {
                    _isOnline = value;
                    OnChange?.Invoke();
                }
            }
        }

        public bool IsDocumentLoaded { get; set; }

        public Guid DocumentId { get; set; }

        public PublicDocumentDto? PublicDocumentDto { get; set; }

        public DateTimeOffset? LastReadTime { get; set; }

        public AzureAvailableLanguage AvailableLanguage { get; set; }

        /// <summary>
        /// Defaults to "en"; string != is ordinal and case-sensitive, so changing "en" to "EN"
        /// counts as a change and raises OnChange.
        /// </summary>
        private string _userLanguage { get; set; } = "en";

        public string UserLanguage
        {
            get
            {
                return _userLanguage;
            }
            set
            {
                if (_userLanguage != value)
                {
                    _userLanguage = value;
                    OnChange?.Invoke();
                }
            }
        }

        public IPInfoDto IPInfo { get; set; }

        public string CurrentURI { get; set; }

        public string PreviousURI { get; set; }

        public GuideInfoDto GuideInfoDto { get; set; }

        public bool RedirectToPage { get; set; }

        public StayMenu? StayMenu { get; set; }

        public string NavigationURI { get; set; }


        private bool _showingContent { get; set; }

        public bool ShowingContent
        {
            get
            {
                return _showingContent;
            }
            set
            {
                if (_showingContent != value)
                {
                    _showingContent = value;
                    OnChange?.Invoke();
                }
            }
        }


        private bool _openDrawer { get; set; }

        public bool OpenDrawer
        {
            get
            {
                return _openDrawer;
            }
            set
            {
                if (_openDrawer != value)
                {
                    _openDrawer = value;
                    OnChange?.Invoke();
                }
            }
        }

        private bool _guideIsFiltered { get; set; }
        public bool GuideIsFiltered
        {
            get
            {
                return _guideIsFiltered;
            }
            set
            {
                if (_guideIsFiltered != value)
                {
                    _guideIsFiltered = value;
                    OnChange?.Invoke();
                }
            }
        }

        private bool _restaurantIsFiltered { get; set; }

        public bool RestaurantIsFiltered
        {
            get
            {
                return _restaurantIsFiltered;
            }
            set
            {
                if (_restaurantIsFiltered != value)
                {
                    _restaurantIsFiltered = value;
                    OnChange?.Invoke();
                }
            }
        }

        /// <summary>
        /// Unlike the category filter strings below, FilterString is a plain property and assigning
        /// it raises no event.
        /// </summary>
        public string FilterString { get; set; } = string.Empty;

        /// <summary>
        /// Each category filter pairs a guarded bool flag with a guarded string whose default here
        /// applies until set; setting both the flag and the string raises OnChange twice.
        /// </summary>
        private string _restaurantFilterString { get; set; } = "Restaurants";

        public string RestaurantFilterString
        {
            get
            {
                return _restaurantFilterString;
            }
            set
            {
                if (_restaurantFilterString != value)
                {
                    _restaurantFilterString = value;
                    OnChange?.Invoke();
                }
            }
        }

        private bool _areaIsFiltered { get; set; }

        public bool AreaIsFiltered
        {
            get
            {
                return _areaIsFiltered;
            }
            set
            {
                if (_areaIsFiltered != value)
                {
                    _areaIsFiltered = value;
                    OnChange?.Invoke();
                }
            }
        }

        private string _areaFilterString { get; set; } = "Tours";

        public string AreaFilterString
        {
            get
            {
                return _areaFilterString;
            }
            set
            {
                if (_areaFilterString != value)
                {
                    _areaFilterString = value;
                    OnChange?.Invoke();
                }
            }
        }

        private bool _eventIsFiltered { get; set; }

        public bool EventIsFiltered
        {
            get
            {
                return _eventIsFiltered;
            }
            set
            {
                if (_eventIsFiltered != value)
                {
                    _eventIsFiltered = value;
                    OnChange?.Invoke();
                }
            }
        }

        private string _eventFilterString { get; set; } = "music";

        public string EventFilterString
        {
            get
            {
                return _eventFilterString;
            }
            set
            {
                if (_eventFilterString != value)
                {
                    _eventFilterString = value;
                    OnChange?.Invoke();
                }
            }
        }

        /// <summary>
        /// Starts as an empty list, not null; adding or removing items mutates it without any
        /// event, and ShoppingCardCount is a separate value that nothing here derives from this
        /// list.
        /// </summary>
        public List<ShoppingItem> ShoppingItems { get; set; } = new List<ShoppingItem>();

        public bool LoadManifest { get; set; } = true;

        public TripAdvisorRestaurantClass? RestuarantList { get; set; }

        public List<RestaurantData> ?FilteredRestaurantList { get; set; }

        public DateTimeOffset? RestaurantListSet { get; set; }

        private int _shoppingCardCount { get; set; }

        /// <summary>
        /// Raises OnChange only when the count actually changes, e.g. from 2 to 3, not when 3 is
        /// assigned again.
        /// </summary>
        public int ShoppingCardCount
        {
            get
            {
                return _shoppingCardCount;
            }
            set
            {
                if (_shoppingCardCount != value)
                {
                    _shoppingCardCount = value;
                    OnChange?.Invoke();
                }
            }
        }

        public string ShoppingCartSuccessCartId { get; set; }

        /// <summary>
        /// Start, days and end are stored independently; nothing here keeps ShoppingCartEndDateTime
        /// consistent with ShoppingCartStartDateTime plus ShoppingCartDays.
        /// </summary>
        public DateTime? ShoppingCartStartDateTime { get; set; }

        public int ShoppingCartDays { get; set; }

        public DateTime? ShoppingCartEndDateTime { get; set; }

        public bool IsBrandLoaded { get; set; }

        public BrandDto BrandDto {  get; set; }

        public BookingInfoDto BookingInfoDto { get; set; }

        public bool IsBookingLoaded { get; set; }

        private StayLayoutPageStatus _themeLayoutPageMode {  get; set; }

        /// <summary>
        /// Enum values are compared by value, so reassigning the current mode raises no event.
        /// </summary>
        public StayLayoutPageStatus ThemeLayoutPageMode
        {
            get
            {
                return _themeLayoutPageMode;
            }
            set
            {
                if (_themeLayoutPageMode != value)
                {
                    _themeLayoutPageMode = value;
                    OnChange?.Invoke();
                }
            }
        }

        public GuestBookingAutomationDto? BookingAutomationDto {  get; set; }

        public GuestType StayGuestType { get; set; }

        /// <summary>
        /// GuestForms starts empty, but GuestFormRequirements below has no initializer and is null
        /// until assigned, so enumerating it earlier throws NullReferenceException.
        /// </summary>
        public List<GuestFormTracking> GuestForms { get; set; } = new List<GuestFormTracking>();

        public IEnumerable<GuestFormRequirements> GuestFormRequirements { get; set; }

        /// <summary>
        /// The flag and GuestFingerprint are set independently; the string starts empty rather than
        /// null.
        /// </summary>
        public bool HasGuestFingerprint { get; set; }

        public string GuestFingerprint { get; set; } = string.Empty;

        /// <summary>
        /// HasBrandIcons is not derived from BrandIcons, which stays null until assigned.
        /// </summary>
        public bool HasBrandIcons { get; set; }

        public IEnumerable<BrandIconDto> BrandIcons { get; set; }

    }

    /// <summary>
    /// Page list and navigation target with their own event, OnNavigation, kept apart from
    /// AppData.OnChange.
    /// </summary>
    public class NavData
    {
        public event Action OnNavigation;

        /// <summary>
        /// Assigns through the public setters, but no handler can be attached yet, so nothing is
        /// notified; NavigateTo is already null, so its setter stores nothing.
        /// </summary>
        public NavData()
        {
            PublishedDocuments = new List<PublishedDocumentPage>();
            NavigateTo = null;
        }

        private List<PublishedDocumentPage> _publishedDocuments { get; set; }
        public List<PublishedDocumentPage> PublishedDocuments
        {
            get
            {
                return _publishedDocuments;
            }
            set
            {
                // Comparison is by reference: assigning a new list fires OnNavigation even when
                // its contents are equal, while adding to the existing list fires nothing.
                if (_publishedDocuments != value)
                {
                    _publishedDocuments = value;
                    OnNavigation?.Invoke();
                }
            }
        }

        private PublishedDocumentPage _navigateTo { get; set; }
        public PublishedDocumentPage NavigateTo
        {
            get
            {
                return _navigateTo;
            }
            set
            {
                // Uses the != of PublishedDocumentPage, which is a reference comparison unless
                // that type overloads the operator.
                if (_navigateTo != value)
                {
                    _navigateTo = value;
                    OnNavigation?.Invoke();
                }
            }
        }

    }

    /// <summary>
    /// Top-level envelope for a restaurant listing response: a status flag, a message, a numeric
    /// timestamp and the paged data in RecordCount.
    /// </summary>
    public class TripAdvisorRestaurantClass
    {
        public bool status { get; set; }

        public string message { get; set; }

        public long timestamp { get; set; }

        public RecordCount data { get; set; }

    }


    /// <summary>
    /// totalRecords is a string while totalPages is an int, so numeric use of the record count
    /// needs parsing.
    /// </summary>
    public class RecordCount
    {
        public string totalRecords { get; set; }

        public int totalPages { get; set; }

        /// <summary>
        /// Marked Obsolete with no message, so code that reads or writes this list compiles with a
        /// warning rather than an error; restaurants below holds the location entries.
        /// </summary>
        [Obsolete]
        public List<RestaurantData>? data { get; set; }

        public List<TripAdvisorLocationData>? restaurants { get; set; }

    }

    /// <summary>
    /// Holds exactly two offer slots as named properties rather than a list.
    /// </summary>
    public class OfferData
    {
        public OfferSlotData slot1Offer { get; set; }

        public OfferSlotData slot2Offer {  get; set; }

    }

    public class OfferSlotData
    {
        public string providerNameInCommerceTool { get; set; }

        public bool bookable { get; set; }

        public string providerLogo { get; set; }

        public string providerName { get; set; }

        public string url { get; set; }

        public string name { get; set; }

        public string logo { get; set; }

        public string headerText { get; set; }

    }

    public class SnippetData
    {
        public List<Snippets> reviewSnippetsList { get; set; }

    }

    public class Snippets
    {
        public string reviewText { get; set; }

        public string reviewUrl { get; set; }

    }

    public class TripAdvisorRestaurantRankingData
    {
        public string geo_location_id { get; set; }

        public string ranking_string { get; set; }

        public string geo_location_name { get; set; }

        public string ranking_out_of { get; set; }

        public string ranking { get; set; }

    }

    public class TripAdvisorRestaurantOperatingHours
    {
        public List<TripAdvisorRestaurantOperatingPeriod> periods { get; set; }

        public string[] weekday_text { get; set; }

    }

    public class TripAdvisorRestaurantOperatingPeriod
    {
        /// <summary>
        /// close is annotated nullable, so an operating period may arrive with an open entry but no
        /// closing entry.
        /// </summary>
        public TripAdvisorPeriod open { get; set; }

        public TripAdvisorPeriod? close { get; set; }
    }

    public class TripAdvisorPeriod
    {
        public int day { get; set; }

        public string time { get; set; }

    }

    public class TripAdvisorRestaurantCuisine
    {
        public string name { get; set; }

        public string localized_name { get; set; }
    }

    public class TripAdvisorPhotos
    {
        public string id { get; set; }

        public bool is_blessed { get; set; }

        public string album { get; set; }

        public string caption { get; set; }

        public string published_date { get; set; }

        public TripAdvisorImage images {  get; set; }
    }

    /// <summary>
    /// Five size variants of one photo; each TripAdvisorImageType below keeps width and height as
    /// strings, so numeric layout needs parsing.
    /// </summary>
    public class TripAdvisorImage
    {
        public TripAdvisorImageType small { get; set; }

        public TripAdvisorImageType thumbnail { get; set; }

        public TripAdvisorImageType original { get; set; }

        public TripAdvisorImageType large { get; set; }

        public TripAdvisorImageType medium { get; set; }

    }

    public class TripAdvisorImageType
    {
        public string width { get; set; }

        public string url { get; set; }

        public string height { get; set; }

    }

}
