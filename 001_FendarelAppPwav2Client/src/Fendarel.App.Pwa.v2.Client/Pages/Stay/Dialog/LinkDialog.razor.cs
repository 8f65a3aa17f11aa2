/*
 * Dialog that lists public links and returns the one the user picks to whoever opened it. On
 * initialization it copies the user's language from the shared app data. Labels start in English
 * and can be replaced with translations by TranslateText. Picking a link closes the dialog with an
 * Ok result carrying that link. Errors can be posted to an error-logging endpoint, and any failure
 * of that post is swallowed.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.JSInterop;
using MudBlazor;
using System.Net.Http.Json;
using System.Text.Json;
using Fendarel.App.Pwa.v2.Shared.Utils;
using Fendarel.App.Pwa.v2.Shared.Classes;
using Fendarel.App.Pwa.v2.Client.Services;
using Fendarel.App.Pwa.v2.Shared.Classes.ODocs;

namespace Fendarel.App.Pwa.v2.Client.Pages.Stay.Dialog
{
    public partial class LinkDialog: ComponentBase
    {
        [Inject] private IJSRuntime _jsRuntime { get; set; }
        [Inject] HttpClient _httpClient{ get; set; }
        [Inject] AppData AppData { get; set; }
        /// <summary>
        /// Supplied by the enclosing MudBlazor dialog, and used to close it with a result.
        /// </summary>
        [CascadingParameter] public MudDialogInstance MudDialog { get; set; }

        [Parameter]
        public List<PublicLinksDto> Links { get; set; }

        private string selectedLanguage { get; set; }
        protected override async Task OnInitializedAsync()
        {
            // When no user language is set, selectedLanguage stays null.
            if (AppData.UserLanguage != null)
            {
                selectedLanguage = AppData.UserLanguage;

            }

            // Asks for a re-render through the component's dispatcher so the markup sees the
            // copied language.
            await InvokeAsync(StateHasChanged);


        }

        private async Task LogExceptionAsync(Exception ex, string location)
        {
            try
            {

                // If the exception wraps another, only the inner exception's message is logged.
                PwaExceptionMessage message = new()
                {
                    Location = location,
                    Message = ex.InnerException == null ? ex.Message : ex.InnerException.Message
                };

                // The message is first serialized to a string, so the request body is a JSON
                // string literal that contains the object's JSON.
                var response = await _httpClient.PostAsJsonAsync("api/ErrorLogging", JsonSerializer.Serialize(message));

            }
            catch (Exception)
            {

            }
        }

        private async Task NavigateToMenu( PublicLinksDto menu)
        {
            // The awaiting caller receives the chosen link as the dialog's Ok data.
            MudDialog.Close(DialogResult.Ok(menu));
        }

        private async Task TranslateText()
        {

            // The labels are translated one at a time in this order, and this method does not
            // itself trigger a re-render.
            informationGuide = await TranslationService.TranslateStayText(AppData.UserLanguage, "Information").ConfigureAwait(false);
            informationGallery = await TranslationService.TranslateStayText(AppData.UserLanguage, "Gallery").ConfigureAwait(false);
            informationShop = await TranslationService.TranslateStayText(AppData.UserLanguage, "Shop").ConfigureAwait(false);
            informationSocial = await TranslationService.TranslateStayText(AppData.UserLanguage, "Socials").ConfigureAwait(false);
            informationWeather = await TranslationService.TranslateStayText(AppData.UserLanguage, "Weather").ConfigureAwait(false);
            informationPlaces = await TranslationService.TranslateStayText(AppData.UserLanguage, "Places").ConfigureAwait(false);
            informationBooking = await TranslationService.TranslateStayText(AppData.UserLanguage, "Your booking").ConfigureAwait(false);

        }

        /// <summary>
        /// These English defaults show until TranslateText runs; the guide label is translated from
        /// the key "Information".
        /// </summary>
        private string informationGuide { get; set; } = "Guide";
        private string informationGallery { get; set; } = "Gallery";
        private string informationShop { get; set; } = "Shop";
        private string informationSocial { get; set; } = "Socials";
        private string informationWeather { get; set; } = "Weather";
        private string informationPlaces { get; set; } = "Places";
        private string informationBooking { get; set; } = "Your booking";
    }
}
