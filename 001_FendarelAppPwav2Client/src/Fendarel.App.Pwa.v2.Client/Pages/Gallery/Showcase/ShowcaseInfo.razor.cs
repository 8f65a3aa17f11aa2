/*
 * Renders one published gallery from the cascaded document, either as a swipeable list for devices
 * or as a desktop grid, and opens full-screen image dialogs. OnParametersSetAsync picks the image
 * list of the page whose Id matches GalleryId. BuildRenderTree then branches on IsOnline and
 * IsDevice: offline shows a notice, devices get one full-width item per image with a caption
 * overlay, and desktops get a MudGrid that shows a spinner while IsLoading is set. Tapping an
 * image, or swiping it right to left, passes the whole image list and the chosen Id to a
 * ShowcaseImage dialog through DialogService.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Fendarel.App.Pwa.v2.Shared.Classes;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System;
using Fendarel.App.Pwa.v2.Shared.Classes.ODocs;
using MudBlazor;

namespace Fendarel.App.Pwa.v2.Client.Pages.Gallery.Showcase
{
    public class ShowcaseInfo : ComponentBase
    {
        /// <summary>
        /// Emitted first on every render. .container is positioned relative so that the absolutely
        /// positioned .bottom-left caption sits 8px up and 16px in from the image's lower-left
        /// corner.
        /// </summary>
        private const string PageStyle =
            "<style>\n" +
            "    .container {\n" +
            "        position: relative;\n" +
            "        text-align: center;\n" +
            "        color: white;\n" +
            "    }\n\n" +
            "    .bottom-left {\n" +
            "        position: absolute;\n" +
            "        bottom: 8px;\n" +
            "        left: 16px;\n" +
            "    }\n" +
            "</style>\n\n";

        /// <summary>
        /// Added only inside the desktop grid, and only after IsLoading has been cleared.
        /// </summary>
        private const string CarouselStyle =
            "<style>\n" +
            "    /* center the Carousel horizontally */\n" +
            "    /* k-scrollview is the default component class */\n" +
            "    .k-scrollview {\n" +
            "        margin: 0 auto;\n" +
            "    }\n\n" +
            "        /* resize images to fit Carousel */\n" +
            "        .k-scrollview img {\n" +
            "            width: 100%;\n" +
            "        }\n" +
            "</style>";

        /// <summary>
        /// Replaces all gallery content whenever IsOnline is false, whatever IsDevice says.
        /// </summary>
        private const string OfflineMarkup =
            "<div class=\"jumbotron\"><h1 class=\"display-4\">You are not connected to the internet!</h1>\n" +
            "    <p class=\"lead\">You have no internet connection and cannot use this resource. Please reconnect.</p></div>";

        [Inject]
        protected IDialogService DialogService { get; set; }

        /// <summary>
        /// Must be non-null by the time parameters are set, because OnParametersSetAsync reads its
        /// PublishedGalleryPages without a check.
        /// </summary>
        [CascadingParameter] protected PublicDocumentDto Document { get; set; }

        [Parameter] public bool IsOnline { get; set; }


        [Parameter] public Guid GalleryId { get; set; }

        [Parameter]
        public bool IsDevice { get; set; }

        /// <summary>
        /// CarouselWidth checks Small, then Medium, then Large, so with every flag left false it
        /// returns 40.
        /// </summary>
        bool XSmall = false;
        bool Small = false;
        bool Medium = false;
        bool Large = false;
        bool IsLoading { get; set; }

        /// <summary>
        /// Starts empty so that the device loop has nothing to enumerate until OnParametersSetAsync
        /// assigns the chosen gallery.
        /// </summary>
        IEnumerable<PublishedGalleryImage> GalleryToView { get; set; } = new List<PublishedGalleryImage>();

        /// <summary>
        /// Each call site keeps a fixed sequence number so the renderer can match frames across
        /// renders. The offline branch uses 41 to stay distinct from the numbers used in the helper
        /// methods.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.AddMarkupContent(0, PageStyle);
            builder.OpenElement(1, "main");
            builder.AddAttribute(2, "class", "content");

            if (!IsOnline)
                builder.AddMarkupContent(41, OfflineMarkup);
            else if (IsDevice)
                RenderDeviceGallery(builder);
            else
                RenderDesktopLayout(builder);

            builder.CloseElement();
        }

        private void RenderDeviceGallery(RenderTreeBuilder builder)
        {
            // Images with an empty Thumbnail are skipped. Each iteration gets its own item
            // variable, so every closure below binds to its own image.
            foreach (var item in GalleryToView.Where(x => x.Thumbnail.Length > 0))
            {
                builder.OpenComponent<MudItem>(3);
                // An xs of 12 gives each image the full grid width, which stacks the images
                // vertically.
                builder.AddComponentParameter(4, "xs", 12);
                builder.AddComponentParameter(5, "ChildContent", (RenderFragment)(content => RenderDeviceImage(content, item)));
                builder.CloseComponent();
            }
        }

        private void RenderDeviceImage(RenderTreeBuilder builder, PublishedGalleryImage item)
        {
            builder.OpenElement(6, "div");
            builder.AddAttribute(7, "class", "container");

            builder.OpenComponent<MudSwipeArea>(8);
            // The swipe handler captures this image's Id, so a right-to-left swipe opens the
            // viewer on the image that was swiped.
            builder.AddComponentParameter(9, "OnSwipeEnd", EventCallback.Factory.Create<SwipeEventArgs>(this, args => OnSwipe(args, item.Id)));
            builder.AddComponentParameter(10, "Style", "width: 100%;");
            builder.AddComponentParameter(11, "ChildContent", (RenderFragment)(swipe =>
            {
                swipe.OpenElement(12, "img");
                swipe.AddAttribute(13, "src", item.MainImage);
                swipe.AddAttribute(14, "alt", item.ImageHeader);
                swipe.AddAttribute(15, "style", "width: 100%; object-fit: scale-down;");
                // A plain tap opens the same Id-based viewer that a swipe opens.
                swipe.AddAttribute(16, "onclick", EventCallback.Factory.Create(this, () => OnDisplayImage(item.Id)));
                swipe.CloseElement();
            }));
            builder.CloseComponent();

            // The header text is drawn over the image through the .bottom-left rule from
            // PageStyle.
            builder.OpenElement(18, "div");
            builder.AddAttribute(19, "class", "bottom-left");
            builder.OpenComponent<MudText>(20);
            builder.AddComponentParameter(21, "Typo", Typo.h6);
            builder.AddComponentParameter(22, "ChildContent", (RenderFragment)(text => text.AddContent(23, item.ImageHeader)));
            builder.CloseComponent();
            builder.CloseElement();

            builder.CloseElement();
        }

        private void RenderDesktopLayout(RenderTreeBuilder builder)
        {
            builder.OpenComponent<MudLayout>(24);
            builder.AddComponentParameter(25, "ChildContent", (RenderFragment)(layout =>
            {
                layout.OpenComponent<MudMainContent>(26);
                layout.AddComponentParameter(27, "ChildContent", (RenderFragment)(main =>
                {
                    main.OpenComponent<MudGrid>(28);
                    // The grid content is re-evaluated on each render, so switching IsLoading
                    // swaps between the spinner and the carousel style.
                    main.AddComponentParameter(29, "ChildContent", (RenderFragment)RenderGridContent);
                    main.CloseComponent();
                }));
                layout.CloseComponent();
            }));
            builder.CloseComponent();
        }

        private void RenderGridContent(RenderTreeBuilder grid)
        {
            if (IsLoading)
            {
                // While loading, one full-width item holds a centered indeterminate spinner, and
                // the early return keeps CarouselStyle out.
                grid.OpenComponent<MudItem>(30);
                grid.AddComponentParameter(31, "xs", 12);
                grid.AddComponentParameter(32, "Class", "ml-5 mr-5");
                grid.AddComponentParameter(33, "ChildContent", (RenderFragment)(item =>
                {
                    item.OpenElement(34, "div");
                    item.AddAttribute(35, "class", "d-flex justify-center");
                    item.OpenComponent<MudProgressCircular>(36);
                    item.AddComponentParameter(37, "Style", "color: #e13c27;");
                    item.AddComponentParameter(38, "Indeterminate", true);
                    item.AddComponentParameter(39, "aria-label", "Circular Loading...");
                    item.CloseComponent();
                    item.CloseElement();
                }));
                grid.CloseComponent();
                return;
            }

            grid.AddMarkupContent(40, CarouselStyle);
        }

        protected override async Task OnInitializedAsync()
        {
            // Sets the flag and requests a render so the grid can show the spinner. The flag is
            // then cleared and a second render is requested, which replaces the spinner with the
            // carousel style.
            IsLoading = true;

            await InvokeAsync(StateHasChanged);

            IsLoading = false;

            await InvokeAsync(StateHasChanged);


        }


        protected override async Task OnParametersSetAsync()
        {
            if(GalleryId != null)
            {
                // If no page matches GalleryId, or the matching page's images are null, the list
                // falls back to empty, so the device branch renders no items.
                GalleryToView = Document.PublishedGalleryPages.FirstOrDefault(x => x.Id == GalleryId)?.PublishedGalleryImages ?? Enumerable.Empty<PublishedGalleryImage>();
            }
        }

        protected int CarouselWidth
        {
            get
            {
                // The flags are checked in order, so Small wins when several are set. For example,
                // Small and Large both true returns 80.
                if (Small)
                    return 80;
                if (Medium)
                    return 60;
                if (Large)
                    return 40;
                return 40;
            }
        }

        protected string Truncate(string? value, int maxLength, string truncationSuffix = "…")
        {
            // Only strings longer than maxLength are cut. For example, "Gallery" with a maxLength
            // of 4 gives "Gall…", a 4-character string comes back unchanged, and null comes back
            // as null because the lifted comparison is false.
            return value?.Length > maxLength ? value.Substring(0, maxLength) + truncationSuffix : value;
        }

        /// <summary>
        /// Opens a titled viewer for a single image, using imageHeader as the dialog title and
        /// passing the URI and description as dialog parameters, with a close button.
        /// </summary>
        protected async Task OnDisplayImage(string imageHeader, string imageDescription, string imageUri)
        {
            var paras = new DialogParameters();
            paras.Add("ImageUri", imageUri);
            paras.Add("ImageDescription", imageDescription);
            
            var options = new DialogOptions
            {
                CloseButton = true,
                CloseOnEscapeKey = true,
                FullScreen = true,
                FullWidth = true,
                Position = DialogPosition.Center,
            };

            DialogService.Show<ShowcaseImage>(imageHeader, paras, options);
        }

        /// <summary>
        /// Opens a headerless viewer that receives the whole current image list plus the selected
        /// Id. Without a close button, the Escape key is the built-in way to dismiss it.
        /// </summary>
        protected async Task OnDisplayImage(Guid imageId)
        {
            var paras = new DialogParameters();
            paras.Add("GalleryToView", GalleryToView);
            paras.Add("ImageToView", imageId);
            
            var options = new DialogOptions
            {
                CloseButton = false,
                CloseOnEscapeKey = true,
                FullScreen = true,
                FullWidth = true,
                Position = DialogPosition.Center,
                NoHeader = true
            };

            DialogService.Show<ShowcaseImage>("Image View", paras, options);
        }


        protected async Task OnSwipe(SwipeEventArgs args, Guid imageId)
        {
            // Only a right-to-left swipe opens the viewer. Every other direction falls through the
            // switch and does nothing.
            switch (args.SwipeDirection)
            {
                case SwipeDirection.RightToLeft:
                    await OnDisplayImage(imageId);
                    break;
            }
        }
    }
}
