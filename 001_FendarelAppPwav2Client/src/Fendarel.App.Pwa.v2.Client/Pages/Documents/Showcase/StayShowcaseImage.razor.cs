/*
 * Shows one image of a gallery at a time inside a MudBlazor dialog, with its header and its
 * position such as "3 of 7". The user moves back and forward by swiping or with two floating
 * buttons, and leaves by swiping up or with a third button. OnParametersSetAsync copies the
 * gallery into a list and finds the starting image by ImageToView. From then on selectedIndex is
 * the cursor that the render, OnSwipe and ImageNavigation read and move, with DisplayImage and
 * displayingImage kept in step with it. Until a valid index exists, only the stylesheet is
 * rendered.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using MudBlazor;
using Fendarel.App.Pwa.v2.Shared.Collections;
using Fendarel.App.Pwa.v2.Shared.Classes.ODocs;

namespace Fendarel.App.Pwa.v2.Client.Pages.Documents.Showcase;

public class StayShowcaseImage : ComponentBase
{
    /// <summary>
    /// The stylesheet is emitted as raw markup on every render. Orientation media queries cap the
    /// image at 95% of viewport height in landscape and full height in portrait. The three float
    /// classes pin the navigation and close buttons to fixed screen positions.
    /// </summary>
    private const string ViewerStyle = @"<style>
    * {
        margin: 0;
        padding: 0;
    }

    @media (orientation: landscape) {
        figure {
            border: thin #c0c0c0 solid;
            flex-flow: column;
            height: 100%;
            display: block;
            margin-left: auto;
            margin-right: auto;
        }

        img {
            width: 100vw;
            height: auto;
            max-width: none;
            max-height: 95vh;
            object-fit: contain;
        }
    }

    @media (orientation: portrait) {
        figure {
            border: thin #c0c0c0 solid;
            flex-flow: column;
            height: 100vh;
            display: flex;
            align-items: center;
            margin-left: auto;
            margin-right: auto;
            justify-content: center;
        }

        img {
            width: 100vw;
            height: auto;
            max-width: none;
            max-height: 100vh;
            object-fit: contain;
        }
    }

    figcaption {
        background-color: #222;
        color: #fff;
        font: italic smaller sans-serif;
        padding: 3px;
        text-align: center;
        font-size: 18px;
    }

    .float-right {
        position: fixed;
        top: 50%;
        right: 8px;
        background-color: #0C9;
        color: #FFF;
        text-align: center;
        box-shadow: 2px 2px 3px #999;
    }

    .float-left {
        position: fixed;
        top: 50%;
        left: 8px;
        background-color: #0C9;
        color: #FFF;
        text-align: center;
        box-shadow: 2px 2px 3px #999;
    }
    .float-top-right {
        position: fixed;
        top: 5px;
        right: 5px;
        background-color: #ff0000;
        color: #FFF;
        text-align: center;
        box-shadow: 2px 2px 3px #999;
    }
</style>";

    /// <summary>
    /// Supplied by the enclosing MudBlazor dialog. Swipe-up and the close button end the dialog
    /// through it.
    /// </summary>
    [CascadingParameter] MudDialogInstance? MudDialog { get; set; }
        [Parameter] public IEnumerable<PublishedGalleryImage> GalleryToView { get; set; } // Gallery collection
        [Parameter] public Guid ImageToView { get; set; } // Id of the image to display first
        /// <summary>
        /// Kept equal to GalleryList[selectedIndex] by every move, so the render reads the image
        /// fields from here instead of indexing the list.
        /// </summary>
        private PublishedGalleryImage DisplayImage { get; set; } // Current image for display
        private IList<PublishedGalleryImage> GalleryList { get; set; } = new List<PublishedGalleryImage>();

        /// <summary>
        /// -1 means no image is selected. It is the start value, and it is also what the lookup
        /// yields when ImageToView matches no item; the render then draws only the stylesheet.
        /// </summary>
        int selectedIndex = -1;
        int imageCount;
        /// <summary>
        /// One-based position shown in the caption. For example, selectedIndex 2 in a five-image
        /// gallery shows "3 of 5".
        /// </summary>
        int displayingImage;

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            // Added before the early return so the styles are present even when no image is shown.
            builder.AddMarkupContent(0, ViewerStyle);
            if (selectedIndex == -1)
            {
                return;
            }

            builder.OpenComponent<MudSwipeArea>(1);
            builder.AddComponentParameter(2, "OnSwipeEnd", EventCallback.Factory.Create<SwipeEventArgs>(this, args => OnSwipe(args, DisplayImage.Id)));
            builder.AddComponentParameter(3, "Style", "width: 100%;");
            builder.AddAttribute(4, "ChildContent", (RenderFragment)(content =>
            {
                content.OpenElement(5, "figure");
                content.OpenElement(6, "img");
                content.AddAttribute(7, "src", DisplayImage.MainImage);
                content.AddAttribute(8, "alt", DisplayImage.ImageHeader);
                content.CloseElement();
                content.AddMarkupContent(9, "\r\n\r\n            ");
                content.OpenElement(10, "figcaption");
                content.AddContent(11, $"{DisplayImage.ImageHeader} ({displayingImage} of {imageCount})");
                content.CloseElement();
                content.CloseElement();
            }));
            builder.CloseComponent();

            builder.AddMarkupContent(12, "\r\n    ");
            builder.OpenComponent<MudFab>(13);
            builder.AddComponentParameter(14, "Class", "float-left");
            builder.AddComponentParameter(15, "Color", Color.Primary);
            builder.AddComponentParameter(16, "StartIcon", "<path d=\"M14 7l-5 5 5 5V7z\"/><path d=\"M24 0v24H0V0h24z\" fill=\"none\"/>");
            builder.AddComponentParameter(17, "Size", Size.Small);
            // Disables the previous button only on the first image, index 0.
            builder.AddComponentParameter(18, "Disabled", selectedIndex == 0);
            builder.AddComponentParameter(19, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => ImageNavigation(0)));
            builder.CloseComponent();

            builder.AddMarkupContent(20, "\r\n    ");
            builder.OpenComponent<MudFab>(21);
            builder.AddComponentParameter(22, "Class", "float-right");
            builder.AddComponentParameter(23, "Color", Color.Primary);
            builder.AddComponentParameter(24, "StartIcon", "<path d=\"M10 17l5-5-5-5v10z\"/><path d=\"M0 24V0h24v24H0z\" fill=\"none\"/>");
            builder.AddComponentParameter(25, "Size", Size.Small);
            // Disables the next button on the last item. With 4 images, index 3 gives 3 + 1 == 4.
            // An empty gallery never reaches here, because its index stays -1 and the method
            // returns earlier.
            builder.AddComponentParameter(26, "Disabled", selectedIndex + 1 == GalleryList.Count());
            builder.AddComponentParameter(27, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => ImageNavigation(1)));
            builder.CloseComponent();

            builder.AddMarkupContent(28, "\r\n    ");
            builder.OpenComponent<MudFab>(29);
            builder.AddComponentParameter(30, "Class", "float-top-right");
            builder.AddComponentParameter(31, "Color", Color.Error);
            builder.AddComponentParameter(32, "StartIcon", "<path d=\"M0 0h24v24H0z\" fill=\"none\"/><path d=\"M19 6.41L17.59 5 12 10.59 6.41 5 5 6.41 10.59 12 5 17.59 6.41 19 12 13.41 17.59 19 19 17.59 13.41 12z\"/>");
            builder.AddComponentParameter(33, "Size", Size.Medium);
            // Code 2 cancels the dialog instead of closing it with a result, so the caller sees a
            // cancelled dialog, unlike the swipe-up path, which returns Ok(true).
            builder.AddComponentParameter(34, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => ImageNavigation(2)));
            builder.CloseComponent();
        }

        protected override async Task OnInitializedAsync()
        {
            await InvokeAsync(() => StateHasChanged());
        }

        protected override async Task OnParametersSetAsync()
        {
            // Recomputed each time the parent sets parameters, so a new gallery or ImageToView
            // resets the cursor to the requested image. ToList provides the IndexOf and index
            // access that IEnumerable lacks.
            GalleryList = GalleryToView.ToList();
            imageCount = GalleryList.Count();
            // If no item has the ImageToView id, DisplayImage is null and IndexOf finds no match,
            // which leaves selectedIndex at -1 and hides the viewer.
            DisplayImage = GalleryList.FirstOrDefault(x => x.Id == ImageToView);
            selectedIndex = GalleryList.IndexOf(DisplayImage);
            displayingImage = selectedIndex + 1;
        }

        void Submit() => MudDialog.Close(DialogResult.Ok(true));

        void Cancel() => MudDialog.Cancel();

        /// <summary>
        /// A left-to-right swipe goes to the previous image and a right-to-left swipe to the next,
        /// following the finger's drag. The bounds checks make swipes past either end do nothing.
        /// Swipe-up closes the dialog with Ok(true), and other directions leave the cursor
        /// unchanged.
        /// </summary>
        protected async Task OnSwipe(SwipeEventArgs args, Guid galleryId)
        {
            switch (args.SwipeDirection)
            {
                case SwipeDirection.BottomToTop:
                    MudDialog.Close(DialogResult.Ok(true));
                    break;
                case SwipeDirection.LeftToRight:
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
            }
            // Runs after every branch, including close and ignored directions, so the caption
            // always matches the cursor.
            displayingImage = selectedIndex + 1;
            await InvokeAsync(() => StateHasChanged());
        }

        /// <summary>
        /// Numeric codes from the buttons: 0 is previous, 1 is next and 2 cancels the dialog. The
        /// same bounds checks as OnSwipe apply, so a move past either end is ignored even apart
        /// from the disabled state of the buttons. Any other code leaves the cursor unchanged.
        /// </summary>
        protected async Task ImageNavigation(int direction)
        {
            switch (direction)
            {
                case 0:
                    if (selectedIndex > 0)
                    {
                        selectedIndex--;
                        DisplayImage = GalleryList[selectedIndex];
                    }
                    break;

                case 1:
                    if (selectedIndex + 1 < GalleryList.Count())
                    {
                        selectedIndex++;
                        DisplayImage = GalleryList[selectedIndex];
                    }
                    break;

                case 2:

                    MudDialog.Cancel();

                    break;
            }
            // Recomputed after every code, so the caption stays one above selectedIndex even when
            // the move was refused.
            displayingImage = selectedIndex + 1;
            await InvokeAsync(() => StateHasChanged());
        }
}
