/*
 * Code-behind for the gallery list. It receives the document by cascade and IsDevice from the
 * parent, and turns taps, swipes and button clicks from the markup into a single OnGallerySelected
 * callback carrying the chosen gallery's Id.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;
using MudBlazor;
using Fendarel.App.Pwa.v2.Shared.Classes.Base;
using Fendarel.App.Pwa.v2.Shared.Classes.ODocs;

namespace Fendarel.App.Pwa.v2.Client.Pages.Gallery
{
    public partial class GalleryImages : ComponentBase
    {
        [Inject]
        private IJSRuntime _jsRuntime { get; set; }
        [CascadingParameter]
        protected PublicDocumentDto Document { get; set; }
        [Parameter]
        public bool IsDevice { get; set; }
        [Parameter]
        public EventCallback<Guid> OnGallerySelected { get; set; }

        protected bool IsLoading { get; set; }

        /// <summary>
        /// IsLoading is set and then cleared around the check for a missing Document, and each
        /// change is followed by a re-render request.
        /// </summary>
        protected override async Task OnInitializedAsync()
        {
            IsLoading = true;

            await InvokeAsync(StateHasChanged);

            if (Document == null)
            {
                IsLoading = false;

                await InvokeAsync(StateHasChanged);

                return;
            }            

            IsLoading = false;

            await InvokeAsync(StateHasChanged);
        }

        protected override async Task OnParametersSetAsync()
        {

        }

        protected async Task GallerySelected(Guid galleryId)
        {
            await OnGallerySelected.InvokeAsync(galleryId);
        }

        protected async Task OnSwipe(SwipeEventArgs args, Guid galleryId)
        {
            // Only a right-to-left swipe selects the gallery; every other direction is ignored.
            if (args.SwipeDirection == SwipeDirection.RightToLeft)
            {
                await OnGallerySelected.InvokeAsync(galleryId);
            }
        }

        protected MudTheme Theme = new MudTheme();

    }
}
