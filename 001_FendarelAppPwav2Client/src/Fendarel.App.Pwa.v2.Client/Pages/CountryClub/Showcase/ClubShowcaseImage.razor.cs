/*
 * Dialog body that shows one image of a gallery and lets the user step through the gallery by
 * swiping. Each time parameters are set, it copies the gallery into a list, finds the image whose
 * Id matches ImageToView and records its zero-based index. OnSwipe moves that index within the
 * list's bounds for horizontal swipes and closes the dialog with an OK result on an upward swipe.
 * After each step, displayingImage is refreshed as the one-based position.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Components;
using MudBlazor;
using Fendarel.App.Pwa.v2.Shared.Classes.ODocs;

namespace Fendarel.App.Pwa.v2.Client.Pages.CountryClub.Showcase
{
    public partial class ClubShowcaseImage : ComponentBase

    {
        /// <summary>
        /// Cascaded dialog instance that Submit, Cancel and the upward swipe close through.
        /// </summary>
        [CascadingParameter] private MudDialogInstance MudDialog { get; set; }

        [Parameter] public IEnumerable<PublishedGalleryImage> GalleryToView { get; set; }
        [Parameter] public Guid ImageToView { get; set; }

        IList<PublishedGalleryImage> GalleryList { get; set; } = new List<PublishedGalleryImage>();
        PublishedGalleryImage DisplayImage { get; set; }

        private int imageCount;
        /// <summary>
        /// Minus one means no image is selected, which is also what IndexOf gives when no Id
        /// matched.
        /// </summary>
        private int selectedIndex = -1;
        private int displayingImage;

        protected override async Task OnInitializedAsync()
        {
            await InvokeAsync(StateHasChanged);

        }

        protected override async Task OnParametersSetAsync()
        {
            // ToList throws if GalleryToView is null.
            this.GalleryList = this.GalleryToView.ToList();
            this.imageCount = this.GalleryList.Count();
            this.DisplayImage = this.GalleryList.FirstOrDefault(x => x.Id == ImageToView);
            // If ImageToView matches the third entry, the index is 2 and displayingImage is 3;
            // with no match, DisplayImage is null, the index is -1 and displayingImage is 0.
            this.selectedIndex = this.GalleryList.IndexOf(this.DisplayImage);
            this.displayingImage = this.selectedIndex + 1;
        }

        void Submit() => MudDialog.Close(DialogResult.Ok(true));
        void Cancel() => MudDialog.Cancel();

        protected async Task OnSwipe(SwipeEventArgs args, Guid galleryId)
        {
            switch (args.SwipeDirection)
            {
                case SwipeDirection.BottomToTop:
                    MudDialog.Close(DialogResult.Ok(true));
                    break;
                case SwipeDirection.LeftToRight:
                    // Swiping right goes back one image; at index 0 nothing changes.
                    if (this.selectedIndex > 0)
                    {
                        this.selectedIndex = this.selectedIndex - 1;
                        this.DisplayImage = this.GalleryList[this.selectedIndex];
                    }
                    break;
                case SwipeDirection.RightToLeft:
                    // Swiping left goes forward; with 5 images at index 4, 5 < 5 fails and the
                    // image stays. From index -1 this moves to the first image.
                    if ((this.selectedIndex + 1) < this.GalleryList.Count())
                    {
                        this.selectedIndex = this.selectedIndex + 1;
                        this.DisplayImage = this.GalleryList[this.selectedIndex];
                    }
                    break;
            }

            // Refreshed after every swipe, including the closing one.
            this.displayingImage = this.selectedIndex + 1;
            await InvokeAsync(StateHasChanged);
        }
    }
}
