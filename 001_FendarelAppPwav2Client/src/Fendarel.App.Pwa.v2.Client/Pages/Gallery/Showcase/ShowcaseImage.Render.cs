/*
 * Renders one gallery image full screen inside a swipe area, with a caption giving the image
 * header and its position, as in "Header (3 of 7)". While selectedIndex is -1 only the style block
 * is drawn; the code-behind sets that value when the requested image is not in the list. Each
 * swipe is passed to OnSwipe together with the Id of the image on display.
 */
namespace Fendarel.App.Pwa.v2.Client.Pages.Gallery.Showcase
{
    public partial class ShowcaseImage : global::Microsoft.AspNetCore.Components.ComponentBase
    {
        protected override void BuildRenderTree(global::Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder __builder)
        {
            // The media queries switch layout by orientation. In landscape the image is at most
            // 95vh high; in portrait the figure fills 100vh and centres the image. object-fit:
            // contain keeps the whole picture visible in both. The * rule removes margins and
            // padding on every element while this style is on the page.
            __builder.AddMarkupContent(0, "<style>\r\n    * {\r\n        margin: 0;\r\n        padding: 0;\r\n    }\r\n\r\n    @media (orientation: landscape) {\r\n        figure {\r\n            border: thin #c0c0c0 solid;\r\n            flex-flow: column;\r\n            height: 100%;\r\n            display: block;\r\n            margin-left: auto;\r\n            margin-right: auto;\r\n        }\r\n\r\n        img {\r\n            width: 100vw;\r\n            height: auto;\r\n            max-width: none;\r\n            max-height: 95vh;\r\n            object-fit: contain;\r\n        }\r\n    }\r\n\r\n    @media (orientation: portrait) {\r\n        figure {\r\n            border: thin #c0c0c0 solid;\r\n            flex-flow: column;\r\n            height: 100vh;\r\n            display: flex;\r\n            align-items: center;\r\n            margin-left: auto;\r\n            margin-right: auto;\r\n            justify-content: center;\r\n        }\r\n\r\n        img {\r\n            width: 100vw;\r\n            height: auto;\r\n            max-width: none;\r\n            max-height: 100vh;\r\n            object-fit: contain;\r\n        }\r\n    }\r\n\r\n\r\n\r\n    figcaption {\r\n        background-color: #222;\r\n        color: #fff;\r\n        font: italic smaller sans-serif;\r\n        padding: 3px;\r\n        text-align: center;\r\n        font-size: 18px;\r\n    }\r\n</style>");
            // Guards the reads of DisplayImage below, which is null whenever selectedIndex is -1.
            if (selectedIndex != -1)
            {
                __builder.OpenComponent<global::MudBlazor.MudSwipeArea>(1);
                __builder.AddComponentParameter(2, "OnSwipeEnd", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<global::Microsoft.AspNetCore.Components.EventCallback<global::MudBlazor.SwipeEventArgs>>(global::Microsoft.AspNetCore.Components.EventCallback.Factory.Create<global::MudBlazor.SwipeEventArgs>(this, async(d) => await OnSwipe(d, DisplayImage.Id))));
                __builder.AddComponentParameter(3, "Style", "width: 100%;");
                __builder.AddAttribute(4, "ChildContent", (global::Microsoft.AspNetCore.Components.RenderFragment)((__builder2) => {
                    __builder2.OpenElement(5, "figure");
                    __builder2.OpenElement(6, "img");
                    __builder2.AddAttribute(7, "src", DisplayImage.MainImage);
                    __builder2.AddAttribute(8, "alt", DisplayImage.ImageHeader);
                    __builder2.CloseElement();
                    __builder2.AddMarkupContent(9, "\r\n\r\n            ");
                    __builder2.OpenElement(10, "figcaption");
                    // displayingImage is selectedIndex plus one and imageCount is the list length,
                    // so index 2 in a list of 7 reads "3 of 7".
                    __builder2.AddContent(11, $"{DisplayImage.ImageHeader} ({displayingImage} of {imageCount})");
                    __builder2.CloseElement();
                    __builder2.CloseElement();
                }
                ));
                __builder.CloseComponent();
            }
        }
    }
}
