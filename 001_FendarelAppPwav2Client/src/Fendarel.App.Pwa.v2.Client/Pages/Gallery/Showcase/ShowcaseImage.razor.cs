/*
 * Code-behind for the full-screen viewer. On each parameter set it copies GalleryToView into a
 * list, finds ImageToView by Id and records its index. OnSwipe then moves that index within the
 * list bounds or closes the cascaded dialog.
 */
using Microsoft.AspNetCore.Components;
using MudBlazor;
using Fendarel.App.Pwa.v2.Shared.Classes.Base;
using Fendarel.App.Pwa.v2.Shared.Classes.ODocs;
namespace Fendarel.App.Pwa.v2.Client.Pages.Gallery.Showcase
{
    public partial class ShowcaseImage
    {
        /// <summary>
        /// Cascaded by MudBlazor when the component is shown as dialog content; Submit, Cancel and
        /// the upward swipe all act on it.
        /// </summary>
        [CascadingParameter]
        private MudDialogInstance MudDialog { get; set; }
        [Parameter]
        public IEnumerable<PublishedGalleryImage> GalleryToView { get; set; }
        [Parameter]
        public Guid ImageToView { get; set; }
        
        private IList<PublishedGalleryImage> GalleryList { get; set; } = new List<PublishedGalleryImage>();
        private int selectedIndex = -1;
        private int imageCount = 0;
        private int displayingImage = 0;
        private PublishedGalleryImage DisplayImage { get; set; }

        protected override async Task OnInitializedAsync()
        {
            await InvokeAsync(StateHasChanged);
        }

        protected override async Task OnParametersSetAsync()
        {
            // Recomputed on every parameter set, so a new ImageToView or gallery resets the
            // position. If no image matches, DisplayImage is null, IndexOf returns -1 and
            // displayingImage becomes 0, which hides the image.
            GalleryList = GalleryToView.ToList();
            imageCount = GalleryList.Count();            
            DisplayImage = GalleryList.FirstOrDefault(x => x.Id == ImageToView);

            selectedIndex = GalleryList.IndexOf(DisplayImage);
            displayingImage = selectedIndex + 1;
        }

        private void Submit() => MudDialog.Close(DialogResult.Ok(true));

        private void Cancel() => MudDialog.Cancel();

        protected async Task OnSwipe(SwipeEventArgs args, Guid galleryId)
        {
            switch (args.SwipeDirection)
            {
                case SwipeDirection.BottomToTop:
                    MudDialog.Close(DialogResult.Ok(true));
                    break;
                case SwipeDirection.LeftToRight:
                    // Left-to-right steps back one image and right-to-left steps forward. At
                    // either end the index stays put, so with 5 images a forward swipe on "5 of 5"
                    // leaves it there.
                    if (selectedIndex > 0)
                    {
                        selectedIndex--;

                        DisplayImage = GalleryList[selectedIndex];

                    }
                    break;
                case SwipeDirection.RightToLeft:
                    if (selectedIndex + 1 < GalleryList.Count())
                    {
                        selectedIndex++;

                        DisplayImage = GalleryList[selectedIndex];

                    }
                    break;
                default:
                    break;
            }

            // Recomputed after every swipe, including ignored ones, before the re-render request.
            displayingImage = selectedIndex + 1;
            await InvokeAsync(StateHasChanged);
        }
    }
}
