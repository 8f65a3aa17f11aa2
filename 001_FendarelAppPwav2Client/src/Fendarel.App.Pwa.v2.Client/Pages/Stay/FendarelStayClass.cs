using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Json;
using System.Text.Json;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Components;
using Microsoft.JSInterop;
using MudBlazor;
using Newtonsoft;
using Newtonsoft.Json;
using Fendarel.App.Pwa.v2.Client.Pages.Stay.Dialog;
using Fendarel.App.Pwa.v2.Client.Services;
using Fendarel.App.Pwa.v2.Client.Utils;
using Fendarel.App.Pwa.v2.Shared.Classes;
using Fendarel.App.Pwa.v2.Shared.Classes.Form;
using Fendarel.App.Pwa.v2.Shared.Classes.Stay;
using Fendarel.App.Pwa.v2.Shared.Classes.ODocs;
using Fendarel.App.Pwa.v2.Shared.Classes.ODocs.Guide;
using Fendarel.App.Pwa.v2.Shared.Classes.ODocs.EventLogs;
using Fendarel.App.Pwa.v2.Shared.Collections;
using Fendarel.App.Pwa.v2.Shared.Classes.Language;
using Fendarel.App.Pwa.v2.Shared.Classes.ServiceBus;
using JsonSerializer = System.Text.Json.JsonSerializer;
using Icons = Fendarel.App.Pwa.v2.Shared.Classes.Stay.Icons;
namespace Fendarel.App.Pwa.v2.Client.Pages.Stay
{
    public class FendarelStayClass : ComponentBase
    {
        #region Inject
        [Inject]
        HttpClient _httpClient { get; set; }
        [Inject]
        IJSRuntime _jsRuntime { get; set; }
        [Inject]
        public NavigationManager NavigationManager { get; set; }
        [Inject]
        IDialogService DialogService { get; set; }
        [Inject]
        protected AppData AppData { get; set; }
        #endregion
        #region Parameters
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
        #region properties
        protected string ClientBrowser { get; set; }
        protected StayMenu StayMenuToDisplay { get; set; }
        protected bool FailedToLoad { get; set; }
        protected bool ChallengeVisible { get; set; }
        protected bool EmailRequestSend { get; set; }
        protected string ChallengeCodeLabel { get; set; }
        protected Guid AuthorizedViewerId { get; set; } = Guid.Empty;
        #endregion
        #region Actions
        protected override async Task OnInitializedAsync()
        {
            AuthorizedViewerId = Guid.Empty;
            AppData.ShowingContent = false;

            await DefineFendarelHelperAsync();
            await GetClientAddressAsync();
            await GetClientBrowserAsync();
            await InvokeAsync(StateHasChanged);
            if (string.IsNullOrEmpty(ChapterId))
            {
                StayMenuToDisplay = StayMenu.Reception;
            }
            else
            {
                StayMenuToDisplay = StayMenu.Guide;
            }
        }

        protected override async Task OnParametersSetAsync()
        {
            if (string.IsNullOrEmpty(DocumentId))
            {
                FailedToLoad = true;
                IsLoading = false;
                await InvokeAsync(StateHasChanged);
                return;
            }
            AppData.ThemeLayoutPageMode = StayLayoutPageStatus.Overlay;
            AppData.DocumentId = Guid.Parse(DocumentId);
            AppData.BrandId = BrandId;

            if (AppData.IsOnline)
            {
                var uuid = _jsRuntime.InvokeAsync<string>("GetPublishedDocument", "StayFingerprint");

                string id = await uuid;
                if (string.IsNullOrEmpty(id))
                {
                    var uuidValue = _jsRuntime.InvokeAsync<object>("GetClientFingerprint", BrandId);

                    id = Convert.ToString(await uuidValue);
                    AppData.HasGuestFingerprint = true;
                    AppData.GuestFingerprint = id;
                }
                else
                {
                    AppData.HasGuestFingerprint = true;
                    AppData.GuestFingerprint = id;
                }
                if (string.IsNullOrEmpty(PreviewCode))
                {
                    await GetPublishedDocumentAsync();
                }
                else
                {
                    await GetPublishedPreviewDocumentAsync();
                }
                await StorePublishedDocumentLocallyAsync();
                await GetBrandingInfoAsync();
                //load UserandAvaillable Language
                if (AppData.PublicDocumentDto.AllowTranslation)
                {
                    await GetAvailableLanguages().ConfigureAwait(false);
                }
                if (AppData.IsBrandLoaded)
                {
                    await GetBrandingIconAsync();
                }
            }
            else
            {
                await GetPublishedDocumentLocallyAsync();
            }
            if (AppData.LoadManifest)
        {
                await GenerateDynamicManifestAsync();
            }
            // since we load the languages from local storage and also from azure we do that here
            if (AppData.PublicDocumentDto.AllowTranslation)
            {
                await GetUserSelectedLanguage();
            }


            if (AppData.PublicDocumentDto is null || AppData.PublicDocumentDto.Id == Guid.Empty)
            {
                FailedToLoad = true;
                AppData.SecurityVerified = false;
                AppData.IsDocumentLoaded = false;
                IsLoading = false;
                await InvokeAsync(StateHasChanged);
                return;
            }
            AppData.GuideInfoDto = GuideInfoUtils.GetGuideInfoUrls(NavigationManager.BaseUri, DocumentId, AppData.PublicDocumentDto.PreviewCode, AppData.PublicDocumentDto.InPreview, AppData.BrandId);
            // display securityType
            SecurityType securityType = AppData.PublicDocumentDto.SecurityType;
            switch (securityType)
            {
                case SecurityType.Free:
                    AppData.SecurityVerified = true;
                    AppData.ChallengeVerified = true;
                    break;
                case SecurityType.Public:
                    WindowHeight = "200px";
                    AppData.ChallengeVerified = true;
                    ChallengeVisible = !AppData.SecurityVerified;
                    break;
                case SecurityType.EmailRequestCode:
                    WindowHeight = "400px";
                    if (AppData.SecurityVerified && AppData.ChallengeVerified)
                    {
                        ChallengeVisible = false;
                    }
                    else
                    {
                        ChallengeVisible = true;
                    }
                    ChallengeCodeLabel = "You will shortly receive an email. This email contains a challenge code which you need to enter exactly as shown below.";
                    break;
                case SecurityType.AuthorizedViewerCode:
                    WindowHeight = "400px";
                    if (AppData.SecurityVerified && AppData.ChallengeVerified)
                    {
                        ChallengeVisible = false;
                    }
                    else
                    {
                        ChallengeVisible = true;
                    }
                    ChallengeCodeLabel = "Provided you are on the authorized user list, you will shortly receive an email. This email contains a challenge code which you need to enter exactly as shown below.";
                    break;
                default:
                    break;
            }
            while (!AppData.SecurityVerified || !AppData.ChallengeVerified)
            {
                await OpenChallengeDialog();
            }
            #region Auto Load Booking
            if (!AppData.IsBookingLoaded || AppData.BookingInfoDto is null)
            {
                if (AppData.HasGuestFingerprint)
                {
                    var automationResponse = await _httpClient.PostAsJsonAsync("api/SqlCache/ById", $"guest_automation_{BrandId}_{AppData.GuestFingerprint}");
                    if (automationResponse.IsSuccessStatusCode)
                    {
                        if (automationResponse?.Content is not null)
                        {
                            var responseEncrypted = await automationResponse.Content.ReadAsStringAsync();
                            if (!string.IsNullOrEmpty(responseEncrypted))
                            {
                                var automationDecryptedResponse = await _httpClient.PostAsJsonAsync("api/Encryption/decrypt", responseEncrypted);
                                if (automationDecryptedResponse.IsSuccessStatusCode)
                                {
                                    if (automationDecryptedResponse?.Content is not null)
                                    {
                                        var content = await automationDecryptedResponse.Content.ReadAsStringAsync();
                                        if (!string.IsNullOrEmpty(content))
                                        {
                                            if (Guid.TryParse(content, out var guestBookingIdAsGuid))
                                            {
                                                var bookingResponse = await _httpClient.PostAsJsonAsync("api/SqlCache/ById", $"guest_booking_{BrandId}_{guestBookingIdAsGuid}");
                                                if (bookingResponse.IsSuccessStatusCode)
                                                {
                                                    if (bookingResponse?.Content is not null)
                                                    {
                                                        var contentEncrypted = await bookingResponse.Content.ReadAsStringAsync();
                                                        if (!string.IsNullOrEmpty(contentEncrypted))
                                                        {
                                                            var bookingInfo = JsonConvert.DeserializeObject<BookingInfoDto>(contentEncrypted);
                                                            AppData.BookingAutomationDto = new GuestBookingAutomationDto()
                                                            {
                                                                BookingId = guestBookingIdAsGuid,
                                                                GuideId = bookingInfo.GuideId,
                                                                LastName = bookingInfo.LastName,
                                                                BookingPin = string.Empty,
                                                            };
                                                            // load the booking only into its own guide
                                                            if (bookingInfo.GuideId == AppData.DocumentId)
                                                            {
                                                                await OnBookingLoaded(bookingInfo);
                                                                #region trigger booking loaded interaction
                                                                if (AppData.IsOnline)
                                                                {
                                                                    var interactionBookingLoaded = new StayBookingInteractionDto()
                                                                    {
                                                                        EventDate = DateTime.Now,
                                                                        EventType = DocsEventTrackingType.OpenStay,
                                                                        SqlCacheId = AppData.PublicDocumentDto.SqlCacheId,
                                                                        Device = AppData.BrowserInfo.IsDesktop == true ? AppData.BrowserInfo.OSName : AppData.BrowserInfo.DeviceType,
                                                                        Browser = AppData.BrowserInfo.BrowserName,
                                                                        TimeZone = AppData.BrowserInfo.TimeZone,
                                                                        GuideId = bookingInfo.GuideId,
                                                                        PropertyManagerId = bookingInfo.PropertyManagerId,
                                                                        BookingRecordId = bookingInfo.BookingRecordId,
                                                                        GuestProfileId = bookingInfo.GuestProfileId
                                                                    };

                                                                    await _httpClient.PostAsJsonAsync("api/StayBookingInteraction", JsonSerializer.Serialize(interactionBookingLoaded));
                                                                }
                                                                #endregion
                                                            }
                                                        }
                                                    }
                                                }
                                            }
                                            else
                                            {
                                                AppData.BookingAutomationDto = JsonConvert.DeserializeObject<GuestBookingAutomationDto>(content);
                                                if (AppData.BookingAutomationDto is not null)
                                                {
                                                    try
                                                    {
                                                        var bookingDetails = await _httpClient.PostAsJsonAsync("api/SqlCache/ById", $"guest_booking_{BrandId}_{AppData.BookingAutomationDto.BookingPin}_{AppData.BookingAutomationDto.LastName.Trim().ToLower()}");
                                                        if (bookingDetails.IsSuccessStatusCode)
                                                        {
                                                            if (bookingDetails?.Content is not null)
                                                            {
                                                                var bookingContent = await bookingDetails.Content.ReadAsStringAsync();
                                                                if (!string.IsNullOrEmpty(bookingContent))
                                                                {
                                                                    var bookingInfo = JsonConvert.DeserializeObject<BookingInfoDto>(bookingContent);
                                                                    if (bookingInfo.GuideId == AppData.BookingAutomationDto.GuideId && bookingInfo.GuideId == AppData.DocumentId)
                                                                    {
                                                                        await OnBookingLoaded(bookingInfo);

                                                                        #region trigger booking loaded interaction
                                                                        if (AppData.IsOnline)
                                                                        {
                                                                            var interactionBookingLoaded = new StayBookingInteractionDto()
                                                                            {
                                                                                EventDate = DateTime.Now,
                                                                                EventType = DocsEventTrackingType.OpenStay,
                                                                                SqlCacheId = AppData.PublicDocumentDto.SqlCacheId,
                                                                                Device = AppData.BrowserInfo.IsDesktop == true ? AppData.BrowserInfo.OSName : AppData.BrowserInfo.DeviceType,
                                                                                Browser = AppData.BrowserInfo.BrowserName,
                                                                                TimeZone = AppData.BrowserInfo.TimeZone,
                                                                                GuideId = bookingInfo.GuideId,
                                                                                PropertyManagerId = bookingInfo.PropertyManagerId,
                                                                                BookingRecordId = bookingInfo.BookingRecordId,
                                                                                GuestProfileId = bookingInfo.GuestProfileId
                                                                            };

                                                                            await _httpClient.PostAsJsonAsync("api/StayBookingInteraction", JsonSerializer.Serialize(interactionBookingLoaded));
                                                                        }
                                                                        #endregion
                                                                    }

                                                                }
                                                            }

                                                        }
                                                    }
                                                    catch (Exception)
                                                    { }
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }

                    }
                }
                else
                {
                    await _jsRuntime.InvokeAsync<string>("GetGuestBooking");
                }
            }
            #endregion
            if (AppData.PublicDocumentDto.HasFormCollection && AppData.IsBookingLoaded && !string.IsNullOrEmpty(AppData.PublicDocumentDto.FormCollectionRules))
            {
                AppData.GuestFormRequirements = JsonConvert.DeserializeObject<List<GuestFormRequirements>>(AppData.PublicDocumentDto.FormCollectionRules);

                if (AppData.GuestFormRequirements != null && AppData.GuestFormRequirements.Any())
                {
                    await ResolveFormMatrix();
                    var preArrivalForm = AppData.GuestFormRequirements.FirstOrDefault(x => x.GuestFormType == GuestFormType.PreArrival);

                    if (preArrivalForm is not null)
                    {
                        if (AppData.GuestForms.Any())
                        {
                            var currentForm = AppData.GuestForms.FirstOrDefault(x => x.FormId == preArrivalForm.GuestFormId && x.BookingId == AppData.BookingInfoDto.BookingRecordId);
                            if (currentForm is not null)
                            {
                                if (!currentForm.FormCompleted)
                                {
                                    AppData.RedirectToPage = true;
                                    AppData.StayMenu = StayMenu.PreArrival;
                                }
                                else
                                {
                                    if (!currentForm.FormViewAuthorized)
                                    {
                                        AppData.RedirectToPage = true;
                                        AppData.StayMenu = StayMenu.ReviewPending;
                                    }
                                    else
                                    {
                                        // load the reception
                                    }
                                }
                            }
                            else
                            {
                                AppData.RedirectToPage = true;
                                AppData.StayMenu = StayMenu.PreArrival;
                            }
                        }
                        else
                        {
                            // add the form to the cached matrix as it's incomplete, then tell the portal to redirect to the prearrival form
                            AppData.GuestForms.Add(new GuestFormTracking()
                            {
                                BookingId = AppData.BookingInfoDto.BookingRecordId,
                                DocumentId = AppData.PublicDocumentDto.Id,
                                FormCompleted = false,
                                FormId = preArrivalForm.GuestFormId,
                                FormViewAuthorized = false,
                                GuestFormType = preArrivalForm.GuestFormType
                            });
                            await StoreFormMatrix();
                            AppData.RedirectToPage = true;
                            AppData.StayMenu = StayMenu.PreArrival;
                        }
                    }
                }
            }
            #region Redirect Page If necessary
            if (AppData.RedirectToPage)
            {
                AppData.RedirectToPage = false;
                switch (AppData.StayMenu)
                {
                    case StayMenu.Reception or StayMenu.Home:
                        AppData.ThemeLayoutPageMode = StayLayoutPageStatus.Shell;
                        await StoreLastUsedUserMenu($@"/{BrandId}/{DocumentId}/h");
                        NavigationManager.NavigateTo($@"/{BrandId}/{DocumentId}/h", false);
                        break;
                    case StayMenu.Guide:
                        AppData.ThemeLayoutPageMode = StayLayoutPageStatus.Shell;
                        if (string.IsNullOrEmpty(AppData.NavigationURI))
                        {
                            await StoreLastUsedUserMenu($@"/{BrandId}/{DocumentId}/g");
                            NavigationManager.NavigateTo($@"/{BrandId}/{DocumentId}/g", false);
                        }
                        else
                        {
                            await StoreLastUsedUserMenu(AppData.NavigationURI);
                            NavigationManager.NavigateTo(AppData.NavigationURI, false);
                        }
                        break;
                    case StayMenu.Walletize:
                        AppData.ThemeLayoutPageMode = StayLayoutPageStatus.Shell;
                        await StoreLastUsedUserMenu($@"/{BrandId}/{DocumentId}/w");
                        NavigationManager.NavigateTo($@"/{BrandId}/{DocumentId}/w", false);
                        break;
                    case StayMenu.Places:
                        AppData.ThemeLayoutPageMode = StayLayoutPageStatus.Shell;
                        if (string.IsNullOrEmpty(AppData.NavigationURI))
                        {
                            await StoreLastUsedUserMenu($@"/{BrandId}/{DocumentId}/p");
                            NavigationManager.NavigateTo($@"/{BrandId}/{DocumentId}/p", false);
                        }
                        else
                        {
                            await StoreLastUsedUserMenu(AppData.NavigationURI);
                            NavigationManager.NavigateTo(AppData.NavigationURI, false);
                        }
                        break;
                    case StayMenu.ProfileSheet:
                        AppData.ThemeLayoutPageMode = StayLayoutPageStatus.Shell;
                        await StoreLastUsedUserMenu($@"/{BrandId}/{DocumentId}/s");
                        NavigationManager.NavigateTo($@"/{BrandId}/{DocumentId}/s", false);
                        break;
                    case StayMenu.Views:
                        AppData.ThemeLayoutPageMode = StayLayoutPageStatus.Shell;
                        await StoreLastUsedUserMenu($@"/{BrandId}/{DocumentId}/e");
                        NavigationManager.NavigateTo($@"/{BrandId}/{DocumentId}/e", false);
                        break;
                    case StayMenu.LoadingDocument:
                        AppData.ThemeLayoutPageMode = StayLayoutPageStatus.Shell;
                        await StoreLastUsedUserMenu($@"/{BrandId}/{DocumentId}/iprac");
                        NavigationManager.NavigateTo($@"/{BrandId}/{DocumentId}/iprac", false);
                        break;
                    case StayMenu.Chat:
                        AppData.ThemeLayoutPageMode = StayLayoutPageStatus.Shell;
                        await StoreLastUsedUserMenu($@"/{BrandId}/{DocumentId}/chat");
                        NavigationManager.NavigateTo($@"/{BrandId}/{DocumentId}/chat", false);
                        break;
                    case StayMenu.Concierge:
                        AppData.ThemeLayoutPageMode = StayLayoutPageStatus.Shell;
                        await StoreLastUsedUserMenu($@"/{AppData.BrandId}/{AppData.DocumentId}/concierge");
                        NavigationManager.NavigateTo($@"/{AppData.BrandId}/{AppData.DocumentId}/concierge", false);
                        break;
                    case StayMenu.PreArrival:
                        AppData.ThemeLayoutPageMode = StayLayoutPageStatus.FullScreen;
                        await StoreLastUsedUserMenu($@"/{BrandId}/{DocumentId}/prearrival");
                        NavigationManager.NavigateTo($@"/{BrandId}/{DocumentId}/prearrival", false);
                        break;
                    case StayMenu.MyCart:
                        AppData.ThemeLayoutPageMode = StayLayoutPageStatus.Shell;
                        await StoreLastUsedUserMenu($@"/{BrandId}/{DocumentId}/cart");
                        NavigationManager.NavigateTo($@"/{BrandId}/{DocumentId}/cart", false);
                        break;
                    case StayMenu.BrandShop:
                        AppData.ThemeLayoutPageMode = StayLayoutPageStatus.Shell;
                        await StoreLastUsedUserMenu($@"/{BrandId}/{DocumentId}/shop");
                        NavigationManager.NavigateTo($@"/{BrandId}/{DocumentId}/shop", false);
                        break;
                    case StayMenu.MyCartSuccess:
                        AppData.ThemeLayoutPageMode = StayLayoutPageStatus.Shell;
                        await StoreLastUsedUserMenu($@"/{BrandId}/{DocumentId}/cart/success");
                        NavigationManager.NavigateTo($@"/{BrandId}/{DocumentId}/cart/success", false);
                        break;
                    case StayMenu.ReviewPending:
                        AppData.ThemeLayoutPageMode = StayLayoutPageStatus.FullScreen;
                        await StoreLastUsedUserMenu($@"/{BrandId}/{DocumentId}/reviewpending");
                        NavigationManager.NavigateTo($@"/{BrandId}/{DocumentId}/reviewpending", false);
                        break;
                    default:
                        break;
                }
            }
            else
            {
                string userLastUsedMenu = string.Empty;
                AppData.ThemeLayoutPageMode = StayLayoutPageStatus.Shell;
                if (string.IsNullOrEmpty(userLastUsedMenu))
                {
                    NavigationManager.NavigateTo($@"/{BrandId}/{DocumentId}/h", false);
                }
                else
                {
                    NavigationManager.NavigateTo(userLastUsedMenu, false);
                }
            }
            #endregion
            IsLoading = false;
            await InvokeAsync(StateHasChanged);
        }

        #endregion
        #region Navigation
        protected async Task SetSelectedMenu(StayMenu menu)
        {
            Console.WriteLine($@"Menu to display : {menu}");

            StayMenuToDisplay = menu;
            await InvokeAsync(StateHasChanged);
            #region store interactions
            if (AppData.IsOnline)
            {
                var interactionBody = new StayUserInteractionServiceBusBody()
                {
                    DocumentId = AppData.PublicDocumentDto.Id,
                    EventDate = DateTime.Now,
                    EventType = DocsEventTrackingType.OpenStayPage,
                    SqlCacheId = AppData.PublicDocumentDto.SqlCacheId,
                    TrackingUrl = menu.ToString(),
                    TrackingInfo = JsonSerializer.Serialize(AppData.IPInfo),
                    Device = AppData.BrowserInfo.IsDesktop == true ? AppData.BrowserInfo.OSName : AppData.BrowserInfo.DeviceType,
                    Browser = AppData.BrowserInfo.BrowserName,
                    TimeZone = AppData.BrowserInfo.TimeZone
                };
                await _httpClient.PostAsJsonAsync("api/StayUserInteraction", JsonSerializer.Serialize(interactionBody));
            }
            #endregion
        }
        #endregion

        #region Dialogs
        protected async Task OpenChallengeDialog()
        {
            var parameters = new DialogParameters
            {
                ["SecurityType"] = AppData.PublicDocumentDto.SecurityType,
                ["Document"] = AppData.PublicDocumentDto,
                ["IPInfo"] = AppData.IPInfo,
                ["SelectedPage"] = null,
                ["AuthorizedViewerId"] = AuthorizedViewerId,
            };
            var options = new DialogOptions { CloseButton = true, MaxWidth = MaxWidth.ExtraSmall, NoHeader = true };
            IsLoading = false;
            var dialog = await DialogService.Show<ChallengeDialog>("Challenge User", parameters, options).Result;
            if (!dialog.Canceled)
            {
                Guid.TryParse(dialog.Data.ToString(), out var customerId);
                AppData.SecurityVerified = true;
                AppData.ChallengeVerified = true;
                IsLoading = true;
                await InvokeAsync(StateHasChanged);
            }
        }
        #endregion
        private async Task GenerateDynamicManifestAsync()
        {
            if (AppData.PublicDocumentDto is null)
            {
                AppData.IsDocumentLoaded = false;
                return;
            }
            var startUrl = AppData.PublicDocumentDto.InPreview ? $@"{NavigationManager.BaseUri}{BrandId}/{DocumentId}/welcome/preview/{AppData.PublicDocumentDto.PreviewCode}" : $@"{NavigationManager.BaseUri}{BrandId}/{DocumentId}";
            try
            {
                var siteManifest = new SiteManifestInfoDto()
                {
                    SiteName = AppData.PublicDocumentDto.Name,
                    ShortName = AppData.PublicDocumentDto.Name,
                    StartUrl = startUrl,
                    BrandLogo = (string.IsNullOrEmpty(AppData.PublicDocumentDto.AppIconLogo) ? AppData.PublicDocumentDto.BrandingLogo : AppData.PublicDocumentDto.AppIconLogo),
                    BrandingLogo32x32 = AppData.PublicDocumentDto.BrandingLogo32x32,
                    BrandingLogo48x48 = AppData.PublicDocumentDto.BrandingLogo48x48,
                    BrandingLogo72x72 = AppData.PublicDocumentDto.BrandingLogo72x72,
                    BrandingLogo96x96 = AppData.PublicDocumentDto.BrandingLogo96x96,
                    BrandingLogo192x192 = AppData.PublicDocumentDto.BrandingLogo192x192,
                    BrandingLogo144x144 = AppData.PublicDocumentDto.BrandingLogo144x144,
                    BaseUrl = NavigationManager.BaseUri.Replace("/", ""),
                    Id = $"{NavigationManager.BaseUri}{BrandId}/{DocumentId}"
                };
                var responseFromClientApi = await _httpClient.PostAsJsonAsync("api/Public/SiteManifest", JsonConvert.SerializeObject(siteManifest));
                if (responseFromClientApi?.Content is null)
                {
                    return;
                }
                var content = await responseFromClientApi.Content.ReadAsStringAsync();
                if (string.IsNullOrEmpty(content))
                {
                    return;
                }
                try
                {
                    await _jsRuntime.InvokeVoidAsync("SaveGuideInformation", $"SiteName-{DocumentId}", AppData.PublicDocumentDto.Name);
                    await _jsRuntime.InvokeVoidAsync("SaveGuideInformation", $"BrandLogo-{DocumentId}", string.IsNullOrEmpty(AppData.PublicDocumentDto.AppIconLogo) ? AppData.PublicDocumentDto.BrandingLogo : AppData.PublicDocumentDto.AppIconLogo);
                }
                catch (Exception) { }
                await _jsRuntime.InvokeVoidAsync("RegisterManifest", content, DocumentId);
                var logoUpdate = new AppleLogos
                {
                    BrandingLogo57x57 = string.IsNullOrEmpty(AppData.PublicDocumentDto.BrandingLogo57x57) ? "apple-icon-57x57.png" : AppData.PublicDocumentDto.BrandingLogo57x57,
                    BrandingLogo60x60 = string.IsNullOrEmpty(AppData.PublicDocumentDto.BrandingLogo60x60) ? "apple-icon-60x60.png" : AppData.PublicDocumentDto.BrandingLogo60x60,
                    BrandingLogo72x72 = string.IsNullOrEmpty(AppData.PublicDocumentDto.BrandingLogo72x72) ? "apple-icon-72x72.png" : AppData.PublicDocumentDto.BrandingLogo72x72,
                    BrandingLogo76x76 = string.IsNullOrEmpty(AppData.PublicDocumentDto.BrandingLogo76x76) ? "apple-icon-76x76.png" : AppData.PublicDocumentDto.BrandingLogo76x76,
                    BrandingLogo114x114 = string.IsNullOrEmpty(AppData.PublicDocumentDto.BrandingLogo114x114) ? "apple-icon-114x114.png" : AppData.PublicDocumentDto.BrandingLogo114x114,
                    BrandingLogo120x120 = string.IsNullOrEmpty(AppData.PublicDocumentDto.BrandingLogo120x120) ? "apple-icon-120x120.png" : AppData.PublicDocumentDto.BrandingLogo120x120,
                    BrandingLogo144x144 = string.IsNullOrEmpty(AppData.PublicDocumentDto.BrandingLogo144x144) ? "apple-icon-144x144.png" : AppData.PublicDocumentDto.BrandingLogo144x144,
                    BrandingLogo152x152 = string.IsNullOrEmpty(AppData.PublicDocumentDto.BrandingLogo152x152) ? "apple-icon-152x152.png" : AppData.PublicDocumentDto.BrandingLogo152x152,
                    BrandingLogo180x180 = string.IsNullOrEmpty(AppData.PublicDocumentDto.BrandingLogo180x180) ? "apple-icon-180x180.png" : AppData.PublicDocumentDto.BrandingLogo180x180,
                };
                await _jsRuntime.InvokeVoidAsync("UpdateAppleLogos", logoUpdate);

                var icons = new Icons
                {
                    BrandingLogo36x36 = string.IsNullOrEmpty(AppData.PublicDocumentDto.BrandingLogo36x36) ? "android-icon-36x36.png" : AppData.PublicDocumentDto.BrandingLogo36x36,
                    BrandingLogo48x48 = string.IsNullOrEmpty(AppData.PublicDocumentDto.BrandingLogo48x48) ? "android-icon-48x48.png" : AppData.PublicDocumentDto.BrandingLogo48x48,
                    BrandingLogo72x72 = string.IsNullOrEmpty(AppData.PublicDocumentDto.BrandingLogo72x72) ? "android-icon-72x72.png" : AppData.PublicDocumentDto.BrandingLogo72x72,
                    BrandingLogo96x96 = string.IsNullOrEmpty(AppData.PublicDocumentDto.BrandingLogo196x196) ? "android-icon-96x96.png" : AppData.PublicDocumentDto.BrandingLogo196x196,
                    BrandingLogo144x144 = string.IsNullOrEmpty(AppData.PublicDocumentDto.BrandingLogo144x144) ? "android-icon-144x144.png" : AppData.PublicDocumentDto.BrandingLogo144x144,
                    BrandingLogo192x192 = string.IsNullOrEmpty(AppData.PublicDocumentDto.BrandingLogo196x196) ? "android-icon-192x192.png" : AppData.PublicDocumentDto.BrandingLogo196x196,
                };
                await _jsRuntime.InvokeVoidAsync("UpdateLogos", icons);
            }
            catch (Exception ex)
            {
                await LogExceptionAsync(ex, "Fendarel.App.Client.Pages.Documents.FendarelStayClass.GenerateDynamicManifestAsync");
            }
        }
        private async Task GetBrandingInfoAsync()
        {
            try
            {
                if (Guid.TryParse(BrandId, out var brandGuid))
                {
                    var _brandResponse = await _httpClient.PostAsJsonAsync("api/SqlCache/ById", $"Stay_Brand_{BrandId}");
                    if (_brandResponse == null)
                    {
                        AppData.BrandDto = null;
                        AppData.IsBrandLoaded = false;
                    }
                    else
                    {
                        var content = await _brandResponse.Content.ReadAsStringAsync();
                        if (string.IsNullOrEmpty(content))
                        {
                            AppData.BrandDto = null;
                            AppData.IsBrandLoaded = false;
                        }
                        else
                        {
                            AppData.BrandDto = JsonConvert.DeserializeObject<BrandDto>(content);
                            AppData.IsBrandLoaded = true;
                        }
                    }
                }
                else
                {
                    var _brandResponse = await _httpClient.PostAsJsonAsync("api/SqlCache/ById", $"Stay_Brand_{AppData.PublicDocumentDto.SubsidiaryId}");
                    if (_brandResponse == null)
                    {
                        AppData.BrandDto = null;
                        AppData.IsBrandLoaded = false;
                    }
                    else
                    {
                        var content = await _brandResponse.Content.ReadAsStringAsync();
                        if (string.IsNullOrEmpty(content))
                        {
                            AppData.BrandDto = null;
                            AppData.IsBrandLoaded = false;
                        }
                        else
                        {
                            AppData.BrandDto = JsonConvert.DeserializeObject<BrandDto>(content);
                            AppData.IsBrandLoaded = true;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                await LogExceptionAsync(ex, "Fendarel.App.Client.Pages.Documents.FendarelStayClass.GetBrandingInfoAsync");
                FailedToLoad = true;
                IsLoading = false;
                await InvokeAsync(StateHasChanged);
                return;
            }
        }
        private async Task GetBrandingIconAsync()
        {
            try
            {
                var brandIcons = await _httpClient.PostAsJsonAsync("api/SqlCache/ById", $"Stay_Brand_Icons_{AppData.BrandDto.Id}");
                if (brandIcons?.Content is not null)
                {
                    var content = await brandIcons.Content.ReadAsStringAsync();
                    if (!string.IsNullOrEmpty(content))
                    {
                        AppData.HasBrandIcons = true;
                        AppData.BrandIcons = JsonConvert.DeserializeObject<List<BrandIconDto>>(content);
                    }
                }
                else
                {
                    AppData.HasBrandIcons = false;
                    AppData.BrandIcons = new List<BrandIconDto>();
                }
            }
            catch (Exception ex)
            {
                var pwaExMessage = new PwaExceptionMessage();
                {
                    pwaExMessage.Location = "GetBrandingIconAsync.razor";
                    pwaExMessage.Message = ex.InnerException == null ? ex.Message : ex.InnerException.Message;
                    pwaExMessage.IPInfoDto = AppData.IPInfo;
                    pwaExMessage.ClientBrowser = await _jsRuntime.InvokeAsync<string>("DetectBrowser");
                };

                var message = JsonSerializer.Serialize(pwaExMessage); // serialize to json
                await _httpClient.PostAsJsonAsync("api/ErrorLogging", message);
            }
        }
        private async Task OnBookingLoaded(BookingInfoDto bookingInfo)
        {
            AppData.IsBookingLoaded = true;
            AppData.BookingInfoDto = bookingInfo;
            AppData.LoadManifest = false;
            await InvokeAsync(StateHasChanged);
        }
        private async Task ResolveFormMatrix()
        {
            // if online get from azure sql cache, else check if our DYNAMIC schema local storage has something
            if (AppData.IsOnline)
            {
                try
                {
                    var guestFormResponse = await _httpClient.PostAsJsonAsync("api/SqlCache/ById", $"GuestForms_{DocumentId}_{AppData.BookingInfoDto.BookingRecordId}");
                    if (guestFormResponse?.Content is not null)
                    {
                        var currentStateEncrypt = await guestFormResponse.Content.ReadAsStringAsync();
                        if (string.IsNullOrEmpty(currentStateEncrypt))
                        {
                            return;
                        }
                        var formResponse = await _httpClient.PostAsJsonAsync("api/Encryption/decrypt", currentStateEncrypt);
                        if (formResponse?.Content is not null)
                        {
                            var currentState = await formResponse.Content.ReadAsStringAsync();
                            AppData.GuestForms = JsonConvert.DeserializeObject<List<GuestFormTracking>>(currentState);
                        }
                    }
                    else
                    {
                        AppData.GuestForms = new List<GuestFormTracking>();
                    }
                }
                catch (Exception ex)
                {
                    var pwaExMessage = new PwaExceptionMessage();
                    {
                        pwaExMessage.Location = "StayPmsGuestPreLoadBooking.razor";
                        pwaExMessage.Message = ex.InnerException == null ? ex.Message : ex.InnerException.Message;
                        pwaExMessage.IPInfoDto = AppData.IPInfo;
                        pwaExMessage.ClientBrowser = await _jsRuntime.InvokeAsync<string>("DetectBrowser");
                    };

                    var message = JsonSerializer.Serialize(pwaExMessage); // serialize to json
                    await _httpClient.PostAsJsonAsync("api/ErrorLogging", message);
                }
            }
            else
            {
                try
                {
                    var guestMatrix = await _jsRuntime.InvokeAsync<string>("GetPublishedDocument", $"GuestForms_{DocumentId}_{AppData.BookingInfoDto.BookingRecordId}");
                    if (!string.IsNullOrEmpty(guestMatrix))
                    {
                        var formResponse = await _httpClient.PostAsJsonAsync("api/Encryption/decrypt", guestMatrix);
                        if (formResponse?.Content is not null)
                        {
                            var currentState = await formResponse.Content.ReadAsStringAsync();
                            AppData.GuestForms = JsonConvert.DeserializeObject<List<GuestFormTracking>>(currentState);
                        }
                    }
                    else
                    {
                        AppData.GuestForms = new List<GuestFormTracking>();
                    }
                }
                catch (Exception) { }
            }
        }
        private async Task<bool> StoreFormMatrix()
        {
            try
            {
                var guestFormResponse = JsonConvert.SerializeObject(AppData.GuestForms);
                var formResponse = await _httpClient.PostAsJsonAsync("api/Encryption/encrypt", guestFormResponse);
                if (formResponse.IsSuccessStatusCode)
                {
                    if (formResponse?.Content is not null)
                    {
                        var encryptedText = await formResponse.Content.ReadAsStringAsync();

                        if (AppData.IsOnline)
                        {
                            var cacheTimeout = AppData.BookingInfoDto.DepartureDate.ToString("yyyy-MM-dd");
                            var sqlCachedGuestForm = await _httpClient.PostAsJsonAsync($"api/SqlCache/SetById/GuestForms_{DocumentId}_{AppData.BookingInfoDto.BookingRecordId}/{cacheTimeout}", encryptedText);
                            return sqlCachedGuestForm.IsSuccessStatusCode;
                        }
                        else
                        {
                            await _jsRuntime.InvokeVoidAsync("SavePublishedDocument", $"GuestForms_{DocumentId}_{AppData.BookingInfoDto.BookingRecordId}", encryptedText);
                            return true;
                        }

                    }
                }

            }
            catch (Exception) { }
            return false;
        }
        private async Task GetPublishedDocumentAsync()
        {
            try
            {
                var publishedDocument = await _httpClient.PostAsJsonAsync("api/SqlCache/ById", "PublishedDocument_" + DocumentId);
                if (publishedDocument == null)
                {
                    AppData.PublicDocumentDto = null;
                    AppData.IsDocumentLoaded = false;
                }
                else
                {
                    var content = await publishedDocument.Content.ReadAsStringAsync();
                    if (string.IsNullOrEmpty(content))
                    {
                        AppData.PublicDocumentDto = null;
                        AppData.IsDocumentLoaded = false;
                    }
                    else
                    {
                        AppData.PublicDocumentDto = JsonConvert.DeserializeObject<PublicDocumentDto>(content);
                        AppData.IsDocumentLoaded = true;
                    }
                }

                if (AppData.PublicDocumentDto is not null)
                {
                    if (!string.IsNullOrEmpty(AppData.PublicDocumentDto.IconColor))
                    {
                        AppData.IconColor = @$"color: {AppData.PublicDocumentDto.IconColor}";
                    }

                    if (!string.IsNullOrEmpty(AppData.PublicDocumentDto.IconHoverColor))
                    {
                        AppData.IconHoverColor = @$"color: {AppData.PublicDocumentDto.IconHoverColor}";
                    }
                    if (!string.IsNullOrEmpty(AppData.PublicDocumentDto.BarColor))
                    {
                        AppData.FooterBackgroundColor = @$"background: {AppData.PublicDocumentDto.BarColor}";
                    }

                    if (!string.IsNullOrEmpty(AppData.PublicDocumentDto.BarIconColor))
                    {
                        AppData.FooterIconColor = @$"color: {AppData.PublicDocumentDto.BarIconColor}";
                    }
                    if (AppData.PublicDocumentDto.PublicInteraction is null)
                    {
                        AppData.PublicDocumentDto.PublicInteraction = new PublicInteractionDto()
                        {
                            Id = Guid.NewGuid(),
                            HasInteractions = false,
                            Interactions = new List<DocumentInteractionReadDto>()
                        };
                    }
                    AppData.LastReadTime = DateTimeOffset.Now;
                }
            }
            catch (Exception ex)
            {
                await LogExceptionAsync(ex, "Fendarel.App.Client.Pages.Documents.FendarelStayClass.GetPublishedDocumentAsync");
                FailedToLoad = true;
                IsLoading = false;
                await InvokeAsync(StateHasChanged);
                return;
            }
        }
        private async Task GetPublishedPreviewDocumentAsync()
        {
            try
            {
                var publishedDocument = await _httpClient.PostAsJsonAsync("api/SqlCache/ById", "PublishedDocument_" + DocumentId + "_" + PreviewCode);
                if (publishedDocument == null)
                {
                    AppData.PublicDocumentDto = null;
                    AppData.IsDocumentLoaded = false;
                }
                else
                {
                    var content = await publishedDocument.Content.ReadAsStringAsync();
                    if (string.IsNullOrEmpty(content))
                    {
                        AppData.PublicDocumentDto = null;
                        AppData.IsDocumentLoaded = false;
                    }
                    else
                    {
                        AppData.PublicDocumentDto = JsonConvert.DeserializeObject<PublicDocumentDto>(content);
                        AppData.IsDocumentLoaded = true;
                    }

                }
                if (AppData.PublicDocumentDto is not null)
                {
                    if (!string.IsNullOrEmpty(AppData.PublicDocumentDto.IconColor))
                    {
                        AppData.IconColor = @$"color: {AppData.PublicDocumentDto.IconColor}";
                    }

                    if (!string.IsNullOrEmpty(AppData.PublicDocumentDto.IconHoverColor))
                    {
                        AppData.IconHoverColor = @$"color: {AppData.PublicDocumentDto.IconHoverColor}";
                    }
                    if (!string.IsNullOrEmpty(AppData.PublicDocumentDto.BarColor))
                    {
                        AppData.FooterBackgroundColor = @$"background: {AppData.PublicDocumentDto.BarColor}";
                    }

                    if (!string.IsNullOrEmpty(AppData.PublicDocumentDto.BarIconColor))
                    {
                        AppData.FooterIconColor = @$"color: {AppData.PublicDocumentDto.BarIconColor}";
                    }
                }
            }
            catch (Exception ex)
            {
                await LogExceptionAsync(ex, "Fendarel.App.Client.Pages.Documents.FendarelStayClass.GetPublishedPreviewDocumentAsync");
                FailedToLoad = true;
                IsLoading = false;
                await InvokeAsync(StateHasChanged);
                return;
            }
        }
        #region JavascriptMethods
        [JSInvokable]
        public async Task ChangeOnlineStatusAsync(bool status)
        {
            AppData.IsOnline = status;
            await InvokeAsync(StateHasChanged);
        }
        [JSInvokable]
        public async Task NotifyConsoleErrorsAsync(string error)
        {
            await LogExceptionAsync(error);
        }
        #endregion
        #region Exception Handling
        private async Task LogExceptionAsync(Exception ex, string location)
        {
            if (!AppData.IsOnline)
            {
                return;
            }
            try
            {
                var pwaExMessage = new PwaExceptionMessage();
                {
                    pwaExMessage.Location = location;
                    pwaExMessage.Message = ex.InnerException == null ? ex.Message : ex.InnerException.Message;
                    pwaExMessage.IPInfoDto = AppData.IPInfo;
                    pwaExMessage.ClientBrowser = ClientBrowser;
                };

                var message = JsonSerializer.Serialize(pwaExMessage); // serialize to json

                await _httpClient.PostAsJsonAsync("api/ErrorLogging", message);
            }
            catch (Exception) { }
        }
        private async Task LogExceptionAsync(string errorMessage)
        {
            if (!AppData.IsOnline)
            {
                return;
            }
            try
            {
                var pwaExMessage = new PwaExceptionMessage();
                {
                    pwaExMessage.Location = "Client Console";
                    pwaExMessage.Message = errorMessage;
                    pwaExMessage.IPInfoDto = AppData.IPInfo;
                    pwaExMessage.ClientBrowser = ClientBrowser;
                };

                var message = JsonSerializer.Serialize(pwaExMessage); // serialize to json
                await _httpClient.PostAsJsonAsync("api/ErrorLogging", message);
            }
            catch (Exception) { }
        }
        #endregion
        private async Task GetAvailableLanguages()
        {
            if(AppData.AvailableLanguage is not null) { return; }
            if (!AppData.IsOnline) { return; }
            var guideAvailableLanguage = await _httpClient.PostAsJsonAsync("api/SqlCache/ById", $"Stay_AvailableLanguage");
            if (guideAvailableLanguage != null)
            {
                var content = await guideAvailableLanguage.Content.ReadAsStringAsync();
                if (!string.IsNullOrEmpty(content))
                {
                    AppData.AvailableLanguage = JsonConvert.DeserializeObject<AzureAvailableLanguage>(content);
                    return;
                }
            }
            try
            {
                var availableResponse = await _httpClient.PostAsJsonAsync("api/Translation/GetAvailableLanguages", $"PublishedDocument_{DocumentId}");

                if (availableResponse != null)
                {
                    var content = await availableResponse.Content.ReadAsStringAsync();
                    if (!string.IsNullOrEmpty(content))
                    {
                        AppData.AvailableLanguage = JsonConvert.DeserializeObject<AzureAvailableLanguage>(content);
                        var cacheTimeout = DateTime.Now.AddDays(180).ToString("yyyy-MM-dd");
                        await _httpClient.PostAsJsonAsync("api/SqlCache/SetById/Stay_AvailableLanguage/" + cacheTimeout, content);
                    }
                }
                return;
            }
            catch (Exception ex)
            {
                await LogExceptionAsync(ex, "Fendarel.App.Client.Pages.Documents.FendarelStayClass.GetAvailableLanguages");
                FailedToLoad = true;
                IsLoading = false;
                await InvokeAsync(StateHasChanged);
            }
        }
        #region Client Specific
        private async Task StoreLastUsedUserMenu(string MenuUri)
        {
            try
            {
                var keyName = $@"FendarelStayUserMenu_{AppData.PublicDocumentDto.Id}".ToLower();
                await _jsRuntime.InvokeVoidAsync("SaveLastUsedUserMenu", keyName, MenuUri);
            }
            catch (Exception ex)
            {
                await LogExceptionAsync(ex, "Fendarel.App.Client.Pages.Documents.FendarelStayClass.StoreLastUsedUserMenu");
            }
        }
        private async Task DefineFendarelHelperAsync()
        {
            try
            {
                var objRef = DotNetObjectReference.Create(this);
                AppData.IsOnline = await _jsRuntime.InvokeAsync<bool>("SetFendarelDotnetInstance", objRef);
            }
            catch (Exception ex)
            {
                await LogExceptionAsync(ex, "Fendarel.App.Client.Pages.Documents.FendarelStayClass.DefineFendarelHelperAsync");
            }
        }
        private async Task GetClientAddressAsync()
        {
            try
            {
                AppData.IPInfo = await _jsRuntime.InvokeAsync<IPInfoDto>("GetClientAddress");
            }
            catch (Exception ex)
            {
                await LogExceptionAsync(ex, "Fendarel.App.Client.Pages.Documents.FendarelStayClass.GetClientAddressAsync");
            }
        }
        private async Task GetClientBrowserAsync()
        {
            try
            {
                ClientBrowser = await _jsRuntime.InvokeAsync<string>("DetectBrowser");
            }
            catch (Exception ex)
            {
                await LogExceptionAsync(ex, "Fendarel.App.Client.Pages.Documents.FendarelStayClass.GetClientBrowserAsync");
                ClientBrowser = "unknown";
            }
        }
        private async Task StorePublishedDocumentLocallyAsync()
        {
            try
            {
                if (AppData.PublicDocumentDto is null)
                {
                    AppData.IsDocumentLoaded = false;
                    AppData.PublicDocumentDto = new PublicDocumentDto();
                    return;
                }
                await _jsRuntime.InvokeVoidAsync("SavePublishedDocument", "PublishedDocument_" + DocumentId, JsonConvert.SerializeObject(AppData.PublicDocumentDto));
            }
            catch (Exception ex)
            {
                await LogExceptionAsync(ex, "Fendarel.App.Client.Pages.Documents.FendarelStayClass.StorePublishedDocumentLocallyAsync");
            }
        }
        private async Task GetPublishedDocumentLocallyAsync()
        {
            try
            {
                var publishedDocument = await _jsRuntime.InvokeAsync<string>("GetPublishedDocument", "PublishedDocument_" + DocumentId);
                if (string.IsNullOrEmpty(publishedDocument))
                {
                    AppData.PublicDocumentDto = new PublicDocumentDto();
                }
                else
                {
                    AppData.PublicDocumentDto = JsonConvert.DeserializeObject<PublicDocumentDto>(publishedDocument);
                    AppData.IsDocumentLoaded = true;
                    AppData.LastReadTime = DateTimeOffset.Now;
                    if (AppData.PublicDocumentDto is null)
                    {
                        AppData.IsDocumentLoaded = false;
                        AppData.PublicDocumentDto = new PublicDocumentDto();
                    }

                }
            }
            catch (Exception ex)
            {
                await LogExceptionAsync(ex, "Fendarel.App.Client.Pages.Documents.FendarelStayClass.GetPublishedDocumentLocallyAsync");
            }
        }
        private async Task GetUserSelectedLanguage()
        {
            try
            {
                var keyName = $@"UserLanguage_{AppData.PublicDocumentDto.Id}".ToLower();
                var publishedDocument = await _jsRuntime.InvokeAsync<string>("GetPublishedUserLanguage", keyName);
                if (string.IsNullOrEmpty(publishedDocument))
                {
                    return;
                }
                else
                {
                    AppData.UserLanguage = publishedDocument;
                    if (AppData.UserLanguage is null) { AppData.UserLanguage = "en"; }

                }
            }
            catch (Exception)
            {
                return;
            }
        }
        private async Task<string> GetLastUsedUserMenu()
        {
            try
            {
                var keyName = $@"FendarelStayUserMenu_{AppData.PublicDocumentDto.Id}".ToLower();

                var publishedDocument = await _jsRuntime.InvokeAsync<string>("GetLastUsedUserMenu", keyName);
                if (string.IsNullOrEmpty(publishedDocument))
                {
                    return string.Empty;
                }
                else
                {
                    return publishedDocument;
                }
            }
            catch (Exception)
            {
                return string.Empty;
            }
        }
        #endregion
        #region properties
        protected MudTheme Theme = new MudTheme();
        protected string IconColor { get; set; } = string.Format("color: {0}; padding-left: {1}; padding-right: {2}", "#594ae2ff", "20px", "20px");
        protected string IconHoverColor { get; set; } = string.Format("color: {0}; padding-left: {1}; padding-right: {2}", "#594ae2ff", "20px", "20px");
        protected string FooterBackgroundColor { get; set; } = string.Format("background: {0}", "#4d4d4f");
        protected string FooterIconColor { get; set; } = $"color: whitesmoke;";
        protected bool IsLoading { get; set; } = true;
        protected bool RequestingEmail { get; set; } = true;
        protected string WindowHeight { get; set; } = "350px";
        protected bool RequirePinCode { get; set; } = true;
        #endregion
    }
}
