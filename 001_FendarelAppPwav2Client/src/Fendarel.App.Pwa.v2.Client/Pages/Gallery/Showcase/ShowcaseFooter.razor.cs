/*
 * Holds the footer's parameters. A click in the markup calls OnItemSelected, which forwards the
 * chosen GalleryMenu value to the parent through OnMenuSelected.
 */
using Microsoft.AspNetCore.Components;
using MudBlazor;
using Fendarel.App.Pwa.v2.Shared.Collections;

namespace Fendarel.App.Pwa.v2.Client.Pages.Gallery.Showcase
{
    public partial class ShowcaseFooter
    {
        [Parameter]
        public bool IsOnline { get; set; }

        [Parameter]
        public string IconButtonColor { get; set; }

        [Parameter]
        public EventCallback<GalleryMenu> OnMenuSelected { get; set; }

        protected override async Task OnParametersSetAsync()
        {

        }


        /// <summary>
        /// With no parent handler bound, InvokeAsync on the default EventCallback completes without
        /// doing anything.
        /// </summary>
        private async Task OnItemSelected(GalleryMenu mainMenu)
        {
            await OnMenuSelected.InvokeAsync(mainMenu);
        }
    }
}
