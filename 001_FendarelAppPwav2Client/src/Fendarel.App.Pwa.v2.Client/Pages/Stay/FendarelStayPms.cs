/*
 * Renders the brand's PMS route after the BrowserDetect child and the brand-named title. It shows
 * a spinner while loading, NoDocument on a load failure, the stored booking once booking and
 * document are both loaded, and the booking lookup otherwise.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Fendarel.App.Pwa.v2.Client.Pages.Common;
using Fendarel.App.Pwa.v2.Client.Pages.Stay.Pms;
using Fendarel.App.Pwa.v2.Client.Shared;
using Fendarel.App.Pwa.v2.Shared.Classes.ODocs.Guide;
using PSC.Blazor.Components.BrowserDetect;

namespace Fendarel.App.Pwa.v2.Client.Pages.Stay;

/// <summary>Where the welcome page sends a guest whose stay is over: the stored booking, or the booking lookup.</summary>
[AllowAnonymous]
[Layout(typeof(FendarelStayLayout))]
[Route("/{BrandId}/pms")]
public class FendarelStayPms : FendarelStayPmsClass
{
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<BrowserDetect>(0);
        builder.AddComponentParameter(1, "BrowserInfo", AppData.BrowserInfo);
        builder.AddComponentParameter(2, "BrowserInfoChanged",
            EventCallback.Factory.Create<BrowserInfo>(this, value => AppData.BrowserInfo = value));
        builder.CloseComponent();

        builder.OpenComponent<PageTitle>(3);
        builder.AddAttribute(4, "ChildContent", (RenderFragment)(titleBuilder =>
        {
            titleBuilder.AddContent(5, AppData.BrandDto == null ? "Fendarel Stay" : AppData.BrandDto.Name);
        }));
        builder.CloseComponent();

        // IsLoading is checked first here, so the spinner hides both the failure view and an
        // already loaded booking until loading ends.
        if (IsLoading)
        {
            builder.OpenComponent<PageLoader>(6);
            builder.CloseComponent();
            return;
        }

        if (FailedToLoad)
        {
            builder.OpenComponent<NoDocument>(7);
            builder.CloseComponent();
            return;
        }

        // There is no recognised-booking branch on this route: a loaded booking opens
        // StayPmsBooking even when AppData holds a BookingAutomationDto.
        if (AppData.IsBookingLoaded && AppData.IsDocumentLoaded)
        {
            builder.OpenComponent<StayPmsBooking>(8);
            builder.AddComponentParameter(9, "BookingInfo", AppData.BookingInfoDto);
            builder.AddComponentParameter(10, "BrandId", BrandId);
            builder.CloseComponent();
            return;
        }

        // Reached only when nothing is loading, nothing failed, and the booking or the document is
        // missing; OnBookingLoaded takes the booking the lookup finds.
        builder.OpenComponent<StayPmsGetBooking>(11);
        builder.AddComponentParameter(12, "BrandId", BrandId);
        builder.AddComponentParameter(13, "OnBookingFound", EventCallback.Factory.Create<BookingInfoDto>(this, OnBookingLoaded));
        builder.CloseComponent();
    }
}
