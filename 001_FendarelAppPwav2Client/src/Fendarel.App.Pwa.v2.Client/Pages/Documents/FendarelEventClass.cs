/*
 * Loads one published event document for display and prepares the page around it: reading the
 * document from the server cache when online or from a browser-side copy when offline, then
 * registering a web app manifest and Apple icons, filling the footer links and handing shared
 * state to AppData. OnInitializedAsync drives the whole sequence. It first asks JavaScript for the
 * online state, because that flag picks the load path. The two server loaders also turn the
 * document's colours into CSS fragments. A document that is null or has an empty Id marks the page
 * as failed, and JavaScript can later flip the online flag through ChangeOnlineStatusAsync.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.JSInterop;
using MudBlazor;
using Newtonsoft.Json;
using Fendarel.App.Pwa.v2.Shared.Classes.Base;
using Fendarel.App.Pwa.v2.Shared.Classes.ODocs;
using Fendarel.App.Pwa.v2.Shared.Classes.ODocs.EventLogs;
using System.Net.Http.Json;
 
namespace Fendarel.App.Pwa.v2.Client.Pages.Documents
{
    /// <summary>
    /// Base class for the FendarelEvent page; the markup reads the protected state below to choose
    /// between the loading, failed and loaded views.
    /// </summary>
    public class FendarelEventClass : ComponentBase
    {
        #region Inject Properties
        [Inject]
        private HttpClient _httpClient { get; set; }

        [Inject]
        private IJSRuntime _jsRuntime { get; set; }

        [Inject]
        private NavigationManager _navManager { get; set; }

        [Inject]
        protected Services.AppData AppData { get; set; }
        #endregion
        #region Parameter Properties
        [Parameter]
        public string BrandId { get; set; }

        [Parameter]
        public string DocumentId { get; set; }

        [Parameter]
        public string PreviewCode { get; set; }

        [Parameter]
        public string ViewerName { get; set; }

        [Parameter]
        public string ViewerEmail { get; set; }

        [Parameter]
        public string ChapterId { get; set; }

        [Parameter]
        public string PageId { get; set; }
        #endregion

        /// <summary>
        /// Set by exactly one of the three loaders, or replaced by an empty instance when nothing
        /// could be read, so later steps can still read its members.
        /// </summary>
        protected PublicDocumentDto Document { get; set; }
         
        /// <summary>
        /// Filled by GetClientAddressAsync as the last loading step.
        /// </summary>
        IPInfoDto IPInfo { get; set; }

        #region Footer Properties
        /// <summary>
        /// Stay null unless GuideInfoUtils returns a result for this document.
        /// </summary>
        protected string DocumentProfileUrl { get; private set; }
        protected string InfoProfileUrl { get; private set; }
        protected string MapProfileUrl { get; private set; }
        protected string PlacesProfileUrl { get; private set; }
        protected string WeatherProfileUrl { get; private set; }
        #endregion
        #region Map Properties
        protected Fendarel.App.Pwa.v2.Shared.Classes.Base.AzureMapAddressDto AddressDto { get; set; }
        /// <summary>
        /// Holds a geo URI built only when the stored address has a non-zero latitude and
        /// longitude; otherwise it stays null.
        /// </summary>
        protected string MapRef { get; set; }
        #endregion

        protected bool IsLoading { get; set; }
        protected bool FailedToLoad { get; set; }
        protected bool IsOnline { get; set; }

        protected override async Task OnInitializedAsync()
        {
            // IsLoading starts true and is re-rendered at once, so the loading view shows while
            // JavaScript and the network are awaited.
            IsLoading = true;
            FailedToLoad = false;
            // Must run before the branch below, since IsOnline is false until the JavaScript
            // helper reports otherwise.
            await DefineFendarelHelperAsync();
            await InvokeAsync(() => StateHasChanged());
            if (string.IsNullOrEmpty(DocumentId))
            {
                FailedToLoad = true;
                IsLoading = false;
                await InvokeAsync(() => StateHasChanged());
                return;

            }
            // Online, the document comes from the server cache and is then copied locally;
            // offline, only the local copy is read.
            if (IsOnline)
            {
                if (string.IsNullOrEmpty(PreviewCode))
                {
                    await GetPublishedDocumentAsync();
                }
                else
                {
                    await GetPublishedPreviewDocumentAsync();
                }
                // When the server returned nothing, this replaces the null Document with an empty
                // instance and stores nothing.
                await StorePublishedDocumentLocallyAsync();
            }
            else
            {
                await GetPublishedDocumentLocallyAsync();
            }
            // Runs before the Id check, so a manifest is attempted for any non-null document,
            // including an empty instance.
            await GenerateDynamicManifestAsync();
             
             // A loader's catch block may already have set FailedToLoad; execution still arrives
             // here, and the null or empty-Id check is what ends initialization.
             if (Document == null || Document.Id == Guid.Empty)
            {
                FailedToLoad = true;
                IsLoading = false;
                await InvokeAsync(() => StateHasChanged());
                return;
            } 
            // The guide URLs are built from the route DocumentId together with the loaded
            // document's preview code and preview flag.
            var info = Utils.GuideInfoUtils.GetGuideInfoUrls(_navManager.BaseUri, DocumentId, Document.PreviewCode, Document.InPreview, "event");
            if (info != null)
            {
                DocumentProfileUrl = info.DocumentProfileUrl;
                InfoProfileUrl = info.InfoProfileUrl;
                MapProfileUrl = info.MapProfileUrl;
                PlacesProfileUrl = info.PlacesProfileUrl;
                WeatherProfileUrl = info.WeatherProfileUrl;
            }
            // WelcomeFooter reads the document, its colours and the online state from AppData
            AppData.PublicDocumentDto = Document;
            AppData.BrandId = BrandId;
            AppData.DocumentId = Document.Id;
            AppData.FooterIconColor = FooterIconColor;
            AppData.FooterBackgroundColor = FooterBackgroundColor;
            AppData.IsOnline = IsOnline;
            if (!string.IsNullOrEmpty(Document.AddressJson))
            {
                try
                {
                    // A malformed AddressJson only leaves AddressDto and MapRef unset; the page
                    // still finishes loading.
                    AddressDto = JsonConvert.DeserializeObject<Fendarel.App.Pwa.v2.Shared.Classes.Base.AzureMapAddressDto>(Document.AddressJson);
                    if (AddressDto != null && AddressDto.Lat != 0 && AddressDto.Lon != 0)
                    {
                        // Invariant culture keeps a dot as the decimal separator, so Lat 51.5 and
                        // Lon -0.12 become "geo:51.5,-0.12" even under a culture that writes
                        // commas.
                        MapRef = $"geo:{AddressDto.Lat.ToString(System.Globalization.CultureInfo.InvariantCulture)},{AddressDto.Lon.ToString(System.Globalization.CultureInfo.InvariantCulture)}";
                    }
                }
                catch (Exception ex)
                {
                     
                }
            }
            // Runs after the document is in place; its result goes only into IPInfo.
            await GetClientAddressAsync();
            IsLoading = false;
            await InvokeAsync(() => StateHasChanged());
        }

        private async Task GenerateDynamicManifestAsync()
        {
            if (Document == null)
            {
                return;
            }
            // Preview documents start at their preview route, so an installed app reopens the same
            // preview code.
            var startUrl = Document.InPreview ? $"{_navManager.BaseUri}stay/{Document.Id}/welcome/preview/{Document.PreviewCode}" : $"{_navManager.BaseUri}stay/{Document.Id}/welcome";
          
            try
            {

                var manifestJson = new Fendarel.App.Pwa.v2.Shared.Classes.Stay.SiteManifestInfoDto()
                {
                    SiteName = Document.Name,
                    ShortName = Document.Name,
                    StartUrl = startUrl,
                    BrandLogo = Document.BrandingLogo,
                     
                    BrandingLogo32x32 = Document.BrandingLogo32x32,
                    BrandingLogo48x48 = Document.BrandingLogo48x48,
                    BrandingLogo72x72 = Document.BrandingLogo72x72,
                    BrandingLogo96x96 = Document.BrandingLogo96x96,
                    BrandingLogo192x192 = Document.BrandingLogo192x192,
                    BrandingLogo144x144 = Document.BrandingLogo144x144,
                    BaseUrl = _navManager.BaseUri.Replace("/", "")
                };
                // The manifest DTO is serialized to a string first, so the request body is that
                // JSON wrapped as a single JSON string value.
                var response = await _httpClient.PostAsJsonAsync("api/Public/SiteManifest", JsonConvert.SerializeObject(manifestJson));
                if (response == null || response.Content == null)
                {
                    return;
                }
                // The response body is passed to JavaScript unchanged; an empty body stops here,
                // before any Apple icons are set.
                var manifest = await response.Content.ReadAsStringAsync();
                if (string.IsNullOrEmpty(manifest))
                {
                    return;
                }
                await _jsRuntime.InvokeVoidAsync("RegisterManifest", manifest);
                // Each Apple icon size falls back to a bundled file name when the document has no
                // logo of that size.
                var appleLogos = new Fendarel.App.Pwa.v2.Shared.Classes.Stay.AppleLogos()
                {
                    BrandingLogo57x57 = string.IsNullOrEmpty(Document.BrandingLogo57x57) ? "apple-icon-57x57.png" : Document.BrandingLogo57x57,
                    BrandingLogo60x60 = string.IsNullOrEmpty(Document.BrandingLogo60x60) ? "apple-icon-60x60.png" : Document.BrandingLogo60x60,
                    BrandingLogo72x72 = string.IsNullOrEmpty(Document.BrandingLogo72x72) ? "apple-icon-72x72.png" : Document.BrandingLogo72x72,
                    BrandingLogo76x76 = string.IsNullOrEmpty(Document.BrandingLogo76x76) ? "apple-icon-76x76.png" : Document.BrandingLogo76x76,
                    BrandingLogo114x114 = string.IsNullOrEmpty(Document.BrandingLogo114x114) ? "apple-icon-114x114.png" : Document.BrandingLogo114x114,
                    BrandingLogo120x120 = string.IsNullOrEmpty(Document.BrandingLogo120x120) ? "apple-icon-120x120.png" : Document.BrandingLogo120x120,
                    BrandingLogo144x144 = string.IsNullOrEmpty(Document.BrandingLogo144x144) ? "apple-icon-144x144.png" : Document.BrandingLogo144x144,
                    BrandingLogo152x152 = string.IsNullOrEmpty(Document.BrandingLogo152x152) ? "apple-icon-152x152.png" : Document.BrandingLogo152x152,
                    BrandingLogo180x180 = string.IsNullOrEmpty(Document.BrandingLogo180x180) ? "apple-icon-180x180.png" : Document.BrandingLogo180x180,
                };
                await _jsRuntime.InvokeVoidAsync("UpdateAppleLogos", appleLogos);
            }
            catch (Exception ex)
            {
            }
        }

        private async Task GetPublishedDocumentAsync()
        {
            try
            {
                // The cache key is "PublishedDocument_" plus the route id; for DocumentId "abc"
                // the key is "PublishedDocument_abc".
                var documentResponse = await _httpClient.PostAsJsonAsync("api/SqlCache/ById", $"PublishedDocument_{DocumentId}");
                if (documentResponse == null)
                {
                    Document = null;
                }
                else
                {
                    var documentJson = await documentResponse.Content.ReadAsStringAsync();
                    if (string.IsNullOrEmpty(documentJson))
                    {
                        Document = null;
                    }
                    else
                    {
                        // A body that deserializes to null leaves Document null, which the caller
                        // later treats as a failed load.
                        Document = JsonConvert.DeserializeObject<PublicDocumentDto>(documentJson);
                    }
                }
                // Only colours the document actually sets replace the defaults; each value is
                // wrapped as a CSS declaration, so "#fff" becomes "color: #fff".
                if (Document != null)
                {
                    if (!string.IsNullOrEmpty(Document.IconColor))
                    {
                        IconColor = $"color: {Document.IconColor}";
                    }
                    if (!string.IsNullOrEmpty(Document.BarColor))
                    {
                        FooterBackgroundColor = $"background: {Document.BarColor}";
                    }
                    if (!string.IsNullOrEmpty(Document.BarIconColor))
                    {
                        FooterIconColor = $"color: {Document.BarIconColor}";
                    }
                }
            }
            catch (Exception ex)
            {
                // The failure is rendered at once, but OnInitializedAsync keeps going and reaches
                // its own null and empty-Id check.
                FailedToLoad = true;
                IsLoading = false;
                await InvokeAsync(() => StateHasChanged());
            }
        }

        private async Task GetPublishedPreviewDocumentAsync()
        {
            try
            {
                // The preview key adds the preview code, so "abc" with code "X1" reads
                // "PublishedDocument_abc_X1".
                var documentResponse = await _httpClient.PostAsJsonAsync("api/SqlCache/ById", $"PublishedDocument_{DocumentId}_{PreviewCode}");
                if (documentResponse == null)
                {
                    Document = null;
                }
                else
                {
                    var documentJson = await documentResponse.Content.ReadAsStringAsync();
                    if (string.IsNullOrEmpty(documentJson))
                    {
                        Document = null;
                    }
                    else
                    {
                        Document = JsonConvert.DeserializeObject<PublicDocumentDto>(documentJson);
                    }
                }
                // Applies the same colour mapping as the published loader.
                if (Document != null)
                {
                    if (!string.IsNullOrEmpty(Document.IconColor))
                    {
                        IconColor = $"color: {Document.IconColor}";
                    }
                    if (!string.IsNullOrEmpty(Document.BarColor))
                    {
                        FooterBackgroundColor = $"background: {Document.BarColor}";
                    }
                    if (!string.IsNullOrEmpty(Document.BarIconColor))
                    {
                        FooterIconColor = $"color: {Document.BarIconColor}";
                    }
                }
            }
            catch (Exception ex)
            {
                FailedToLoad = true;
                IsLoading = false;
                await InvokeAsync(() => StateHasChanged());
            }
        }

        private async Task DefineFendarelHelperAsync()
        {
            try
            {
                // The reference lets JavaScript call back into ChangeOnlineStatusAsync on this
                // instance.
                var objRef = DotNetObjectReference.Create(this);
                // The returned bool is the initial online state; if the call throws, IsOnline
                // stays false and the offline path is taken.
                var isOnline = await _jsRuntime.InvokeAsync<bool>("SetFendarelDotnetInstance", objRef);
                IsOnline = isOnline;
            }
            catch (Exception ex)
            {
            }
        }

        private async Task GetClientAddressAsync()
        {
            try
            {
                var info = await _jsRuntime.InvokeAsync<IPInfoDto>("GetClientAddress");
                IPInfo = info;
            }
            catch (Exception ex)
            {
            }
        }

        private async Task StorePublishedDocumentLocallyAsync()
        {
            try
            {
                // An empty instance here lets the later steps read Document safely, while its Id
                // still decides whether the page shows as failed.
                if (Document == null)
                {
                    Document = new();
                    return;
                }
                // Both published and preview documents are saved under the non-preview key, so
                // they share one local entry per document id.
                await _jsRuntime.InvokeVoidAsync("SavePublishedDocument", $"PublishedDocument_{DocumentId}", JsonConvert.SerializeObject(Document));
            }
            catch (Exception ex)
            {
            }
        }

        /// <summary>
        /// Reads the entry written by StorePublishedDocumentLocallyAsync; colours are not mapped
        /// here, so offline pages keep the default colours.
        /// </summary>
        private async Task GetPublishedDocumentLocallyAsync()
        {
            try
            {
                var documentJson = await _jsRuntime.InvokeAsync<string>("GetPublishedDocument", $"PublishedDocument_{DocumentId}");
                if (string.IsNullOrEmpty(documentJson))
                {
                    // With no stored copy, the empty instance makes the caller's Id check report a
                    // failed load.
                    Document = new();
                }
                else
                {
                    Document = JsonConvert.DeserializeObject<PublicDocumentDto>(documentJson);
                    if (Document == null)
                    {
                        Document = new();
                    }
                }
            }
            catch (Exception ex)
            {
            }

        }

        /// <summary>
        /// Invoked from JavaScript when connectivity changes; only this component's flag is
        /// updated, while AppData.IsOnline keeps the value copied during initialization.
        /// </summary>
        [JSInvokable]
        public async Task ChangeOnlineStatusAsync(bool status)
        {
            IsOnline = status;
            await InvokeAsync(() => StateHasChanged());
        }

        protected MudTheme Theme = new();
        /// <summary>
        /// Defaults hold full CSS declarations, so the markup can use them directly as style
        /// values.
        /// </summary>
        protected string IconColor { get; set; } = $"color: {"#594ae2ff"}";
        protected string FooterBackgroundColor { get; set; } = $"background: {"#4d4d4f"}";
        protected string FooterIconColor { get; set; } = "color: whitesmoke;";
    }
}
