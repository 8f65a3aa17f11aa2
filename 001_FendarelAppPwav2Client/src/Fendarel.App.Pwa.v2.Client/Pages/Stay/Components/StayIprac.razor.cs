/*
 * A Blazor page, reachable without sign-in, shows the interaction buttons of the document already
 * held in the shared AppData, in the user's language and on the document's wallpaper color. If no
 * document is loaded, it sends the user back to the document's root route instead. It subscribes
 * to AppData.OnChange on init and unsubscribes in Dispose; the handler re-resolves button texts
 * when online and re-renders. Opening a link calls the browser's open function and, when online,
 * posts a tracking record to the API.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using MudBlazor;
using Fendarel.App.Pwa.v2.Client.Services;
using Fendarel.App.Pwa.v2.Client.Shared;
using Fendarel.App.Pwa.v2.Shared.Classes.ODocs.EventLogs;
using Fendarel.App.Pwa.v2.Shared.Classes.ODocs;
using Fendarel.App.Pwa.v2.Shared.Classes.ServiceBus;
using Fendarel.App.Pwa.v2.Shared.Collections;
using Fendarel.App.Pwa.v2.Shared.Utils;
using System.Net.Http.Json;
using System.Text.Json;
using Microsoft.JSInterop;

namespace Fendarel.App.Pwa.v2.Client.Pages.Stay.Components
{
    [AllowAnonymous]
    [Route("/{BrandId}/{DocumentId}/iprac")]
    [Layout(typeof(FendarelStayLayout))]
    public partial class StayIprac : ComponentBase, IDisposable
    {
        #region Properties

        [Inject]
        protected IDialogService Dialog { get; set; }
        [Inject] 
        private AppData AppData { get; set; }
        [Inject] 
        public NavigationManager NavigationManager { get; set; }
        [Inject] 
        private HttpClient _httpClient { get; set; }
        [Inject] 
        private IJSRuntime _jsRuntime { get; set; }
        
        [Parameter]
        public string? BrandId { get; set; }

        [Parameter]
        public EventCallback<SwipeDirection> OnUserSwipe { get; set; }

        [Parameter]
        public string? DocumentId { get; set; }

        protected bool IsLoading { get; set; } = true;
        private string setLanguage { get; set; }
        private string WallpaperColor { get; set; } = "#ffffff";

        #endregion

        #region Load
        protected override async Task OnInitializedAsync()
        {
            AppData.ShowingContent = false;
            // This subscription on the shared AppData must be removed in Dispose, or the disposed
            // component would keep being called on every change.
            AppData.OnChange += UpdateHandler;
        }

        protected override async Task OnParametersSetAsync()
        {
            // It sets the redirect flags on AppData and navigates to the document root. Returning
            // early leaves IsLoading at true.
            if (!AppData.IsDocumentLoaded)
            {
                AppData.RedirectToPage = true;
                AppData.StayMenu = StayMenu.LoadingDocument;
                NavigationManager.NavigateTo($"/{BrandId}/{DocumentId}", false);
                return;
            }

            if (!string.IsNullOrEmpty(AppData.PublicDocumentDto.GuidePaperColor))
            {
                WallpaperColor = AppData.PublicDocumentDto.GuidePaperColor;
                await InvokeAsync(StateHasChanged);
            }

            // setLanguage starts as null, so the first non-null UserLanguage always triggers
            // translation. After that, a change such as "en" to "fr" retranslates, while a
            // repeated "fr" skips the work.
            if (AppData.UserLanguage !=null && string.Compare(AppData.UserLanguage, setLanguage) != 0)
            {
                setLanguage = AppData.UserLanguage;
                await ResolveInteractionText();                
            }

           
            // The page leaves the loading state only after the color and texts have been applied.
            IsLoading = false;
            await InvokeAsync(StateHasChanged);
        }

        /// <summary>
        /// The handler is async void so it can be attached to OnChange, and its exceptions never
        /// reach the caller. When offline it only re-renders.
        /// </summary>
        private async void UpdateHandler()
        {
            if (AppData.IsOnline)
            {
                await ResolveInteractionText();
            }

            await InvokeAsync(StateHasChanged);
        }

        public void Dispose()
        {
            AppData.OnChange -= UpdateHandler;
        }

        private async Task ResolveInteractionText()
        {
            // Each button is handled in turn. For "en" the source text is copied as is; any other
            // language awaits one translation call per button, and the result is written back onto
            // the document's interaction objects.
            foreach (var i in AppData.PublicDocumentDto.PublicInteraction.Interactions)
            {
                if (AppData.UserLanguage == "en")
                {
                    i.ButtonTextTranslation = i.ButtonText;
                }
                else
                {
                    i.ButtonTextTranslation = await TranslationService.TranslateStayText(AppData.UserLanguage, i.ButtonText).ConfigureAwait(true);
                }
            }
        }

        private async Task OpenPublicLink(string target, string url, string linkText)
        {
            // This calls the browser's window.open with the url and the target, such as a new tab
            // or the same frame.
            await _jsRuntime.InvokeVoidAsync("open", url, target);

            if (AppData.IsOnline)
            {
                StayUserInteractionServiceBusBody tracking = new StayUserInteractionServiceBusBody()
                {
                    DocumentId = AppData.PublicDocumentDto.Id,
                    EventDate = DateTime.Now,
                    EventType = DocsEventTrackingType.OpenedPublicLink,
                    SqlCacheId = AppData.PublicDocumentDto.SqlCacheId,
                    TrackingUrl = linkText,
                    TrackingInfo = JsonSerializer.Serialize<IPInfoDto>(AppData.IPInfo),
                    Device = AppData.BrowserInfo.IsDesktop == true ? AppData.BrowserInfo.OSName : AppData.BrowserInfo.DeviceType, //Different if desktop.
                    Browser = AppData.BrowserInfo.BrowserName,
                    TimeZone = AppData.BrowserInfo.TimeZone,
                };
                // The body is the tracking object already serialized to a string, which
                // PostAsJsonAsync then encodes as a JSON string value.
                await _httpClient.PostAsJsonAsync($"api/StayUserInteraction", JsonSerializer.Serialize(tracking));
            }
        }

        private async Task OnSwipe(SwipeDirection direction)
        {
            // This passes the swipe direction up to the parent through its callback.
            await OnUserSwipe.InvokeAsync(direction);
        }
        private MudTheme Theme = new MudTheme();
        #endregion
    }
}
