/*
 * Code-behind for a Blazor component that receives a chapter's child pages and the selected page.
 * When its parameters are set, it takes the guide text color from the shared AppData document if
 * one is set. When a content item is chosen, it stores the chapter view route and the content
 * route in AppData and then navigates to the content route.
 */
using Microsoft.AspNetCore.Components;
using Fendarel.App.Pwa.v2.Client.Services;
using Fendarel.App.Pwa.v2.Shared.Classes.ODocs;
using System.Web;

namespace Fendarel.App.Pwa.v2.Client.Pages.Stay.Subpage.Content
{
    public partial class ViewChapter_Custom_Icons : ComponentBase
    {
        [Inject] protected AppData AppData { get; set; }
        [Inject] public NavigationManager NavigationManager { get; set; }

        [Parameter] public IEnumerable<PublishedDocumentPage> ChildPages { get; set; }
        [Parameter] public string BrandId { get; set; }
        [Parameter] public string ChapterId { get; set; }
        [Parameter] public PublishedDocumentPage SelectedPage { get; set; }

        /// <summary>
        /// Defaults to black and is replaced only when the shared document has a non-empty guide
        /// text color, so a null or empty color keeps this default.
        /// </summary>
        public string textColor = "#000000";


        protected override async Task OnParametersSetAsync()
        {
            if (!string.IsNullOrEmpty(AppData.PublicDocumentDto.GuideTextColor))
            {
                textColor = AppData.PublicDocumentDto.GuideTextColor;
            }
        }

        protected async Task DisplayContent(Guid contentId)
        {
            // Records the chapter view route, ending in "v", so the content page can lead back;
            // for example, brand "b", document D and chapter "c1" give "/b/D/c1/v".
            AppData.PreviousURI = $"/{BrandId}/{AppData.PublicDocumentDto.Id}/{ChapterId}/v";
            // Builds the content route from the same segments plus the chosen id, ending in "c";
            // it is stored before navigating so it is available once the new page loads.
            AppData.CurrentURI = $"/{BrandId}/{AppData.PublicDocumentDto.Id}/{ChapterId}/{contentId}/c";
            NavigationManager.NavigateTo(AppData.CurrentURI, false);
        }
    }
}
