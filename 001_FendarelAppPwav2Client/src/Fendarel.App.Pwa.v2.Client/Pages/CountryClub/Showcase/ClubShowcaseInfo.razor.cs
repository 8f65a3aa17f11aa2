/*
 * Anonymous club page, reachable by two routes, that lists the images of one gallery page of the
 * published document held in AppData. If no document is loaded yet, it stores this page's address
 * and menu state in AppData and navigates to the club's document page. Otherwise it takes the
 * images of the gallery page whose Id matches GalleryId. Images open in a full-screen
 * ClubShowcaseImage dialog: one overload sends a single image with a title, and the other sends
 * the whole gallery positioned at a chosen image.
 */
using System;using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using MudBlazor;
using Fendarel.App.Pwa.v2.Client.Services;
using Fendarel.App.Pwa.v2.Client.Shared;
using MudBlazor.Interop;
using Fendarel.App.Pwa.v2.Shared.Classes.Base;
using Fendarel.App.Pwa.v2.Shared.Classes.ODocs;
using Fendarel.App.Pwa.v2.Shared.Collections;

namespace Fendarel.App.Pwa.v2.Client.Pages.CountryClub.Showcase
{
    [AllowAnonymous]
    [Layout(typeof(FendarelClubLayout))]
    [Route("/club/information/{DocumentId}/{GalleryId}/s")]
    [Route("/club/{DocumentId}/{GalleryId}/s")]
    public partial class ClubShowcaseInfo : ComponentBase
    {
        [Inject] protected IDialogService DialogService { get; set; }

        [Inject] AppData AppData { get; set; }

        [Inject]
        public NavigationManager NavigationManager { get; set; }


        [Parameter] public string DocumentId { get; set; }
        [Parameter] public string GalleryId { get; set; }

        /// <summary>
        /// Screen-size flags that CarouselWidth checks in the order Small, Medium, Large; XSmall is
        /// not consulted there.
        /// </summary>
        bool XSmall, Small, Medium, Large;
        /// <summary>
        /// Set to false at the end of every parameter pass, on both branches.
        /// </summary>
        bool IsLoading { get; set; } = true;
        IEnumerable<PublishedGalleryImage> GalleryToView { get; set; } = new List<PublishedGalleryImage>();

        protected override async Task OnParametersSetAsync()
        {
            AppData.ShowingContent = true;

            if (!AppData.IsDocumentLoaded)
            {
                // These three values record where to come back to once the document is loaded;
                // forceLoad false keeps navigation inside the app without reloading the page.
                AppData.RedirectToPage = true;
                AppData.StayMenu = StayMenu.ClubPage;
                // Only the /club/... form is stored, even when the page was reached through
                // /club/information/....
                AppData.NavigationURI = $"/club/{DocumentId}/{GalleryId}/s";
                NavigationManager.NavigateTo($"/club/{DocumentId}", false);
            }
            else
            {
                if (GalleryId != null)
                {
                    // Guid.Parse throws FormatException for a GalleryId that is not a Guid; an
                    // unmatched Id gives an empty sequence rather than null.
                    GalleryToView = AppData.PublicDocumentDto.PublishedGalleryPages.FirstOrDefault(x => x.Id == Guid.Parse(GalleryId))?.PublishedGalleryImages ?? Enumerable.Empty<PublishedGalleryImage>();
                }
            }

            IsLoading = false;
            await InvokeAsync(StateHasChanged);
        }

        /// <summary>
        /// Percentage width. With only Medium set this is 60; Small wins when several flags are
        /// set, and with none set the result is 40.
        /// </summary>
        protected int CarouselWidth
        {
            get
            {
                if (this.Small)
                    return 80; // 80% width on small devices

                if (this.Medium)
                    return 60; // 60% width on medium devices

                if (this.Large)
                    return 40; // 40% width on large devices

                return 40;
            }
        }

        /// <summary>
        /// Truncate("Clubhouse", 4) gives "Club…"; a value exactly maxLength long is returned
        /// unchanged, and null comes back as null because the lifted comparison is false.
        /// </summary>
        protected string Truncate(string value, int maxLength,
            string truncationSuffix = "…")
        {
            return value?.Length > maxLength
                ? value.Substring(0, maxLength) + truncationSuffix
                : value;
        }

        /// <summary>
        /// Uses the header as the dialog title and keeps the close button; the dialog is shown
        /// without awaiting its result.
        /// </summary>
        protected async Task OnDisplayImage(string imageHeader, string imageDescription, string imageUri)
        {
            var parameters = new DialogParameters();
            parameters.Add("ImageUri", imageUri);
            parameters.Add("ImageDescription", imageDescription);

            var options = new DialogOptions()
            {
                CloseButton = true,
                CloseOnEscapeKey = true,
                FullScreen = true,
                FullWidth = true,
                Position = DialogPosition.Center
            };

            DialogService.Show<ClubShowcaseImage>(imageHeader, parameters, options);
        }

        /// <summary>
        /// With no header and no close button, this dialog closes through Escape or the dialog's
        /// own swipe handling.
        /// </summary>
        protected async Task OnDisplayImage(Guid imageId)
        {
            var parameters = new DialogParameters();
            parameters.Add("GalleryToView", GalleryToView);
            parameters.Add("ImageToView", imageId);

            var options = new DialogOptions()
            {
                CloseButton = false,
                CloseOnEscapeKey = true,
                FullScreen = true,
                FullWidth = true,
                Position = DialogPosition.Center,
                NoHeader = true
            };

            DialogService.Show<ClubShowcaseImage>("Image View", parameters, options);
        }

        /// <summary>
        /// Only a right-to-left swipe opens the gallery at the given image; left-to-right and other
        /// directions do nothing.
        /// </summary>
        protected async Task OnSwipe(SwipeEventArgs args, Guid imageId)
        {
            switch (args.SwipeDirection)
            {
                case SwipeDirection.LeftToRight:
                    break;
                case SwipeDirection.RightToLeft:
                    await OnDisplayImage(imageId);
                    break;
            }
        }
    }
}
