/*
 * Passes a chosen GalleryMenu entry up to the parent through the OnMenuSelected callback; IsOnline
 * and IconButtonColor are supplied by the parent.
 */
using System.Threading.Tasks;
using Microsoft.AspNetCore.SignalR.Client;
using Microsoft.AspNetCore.Components;
using Fendarel.App.Pwa.v2.Client.Services;
using Microsoft.AspNetCore.Authorization;
using Fendarel.App.Pwa.v2.Shared.Classes.ODocs;
using Microsoft.JSInterop;
using Fendarel.App.Pwa.v2.Client.Shared;
using Fendarel.App.Pwa.v2.Shared.Collections;

namespace Fendarel.App.Pwa.v2.Client.Pages.CountryClub.Showcase
{
    public partial class ClubShowcaseFooter : ComponentBase
    {
        [Parameter] public bool IsOnline { get; set; }
        [Parameter] public string IconButtonColor { get; set; }
        [Parameter] public EventCallback<GalleryMenu> OnMenuSelected { get; set; }

        protected override async Task OnParametersSetAsync()
        {
        }

        /// <summary>
        /// Awaiting InvokeAsync lets the parent's handler finish before this returns; if no handler
        /// was bound, the callback completes without doing anything.
        /// </summary>
        private async Task OnItemSelected(GalleryMenu mainMenu)
        {
            await this.OnMenuSelected.InvokeAsync(mainMenu);
        }
    }
}
