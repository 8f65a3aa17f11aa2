/*
 * Renders the guest entry route as exclusive states, read from inherited members and AppData. A
 * load failure shows NoDocument; a loaded booking and document hand over to a booking component; a
 * running load shows a spinner; anything else shows the booking lookup. The BrowserDetect child
 * writes the detected browser back into AppData. The page title shows the brand's name once
 * AppData has one, and "Fendarel Stay" before that.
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

/// <summary>The guest's start address (manifest, ?guest= link): the booking it recognises opens its guide, else the booking lookup.</summary>
[AllowAnonymous]
[Layout(typeof(FendarelStayLayout))]
[Route("/{BrandId}/guest")]
public class FendarelStayGuest : FendarelStayGuestClass
{
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        // BrowserDetect and the title render before any branch returns, so they stay on the page
        // whatever state follows.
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

        if (FailedToLoad)
        {
            builder.OpenComponent<NoDocument>(6);
            builder.CloseComponent();
            return;
        }

        // This check comes before IsLoading, so once both booking and document are in AppData the
        // booking component shows even while IsLoading is still true.
        if (AppData.IsBookingLoaded && AppData.IsDocumentLoaded)
        {
            // a booking recognised from the link or the device goes on to its guide by itself
            if (AppData.BookingAutomationDto != null)
            {
                builder.OpenComponent<StayPmsGuestPreLoadBooking>(7);
            }
            else
            {
                builder.OpenComponent<StayPmsBooking>(8);
            }
            // Sequence numbers 9 and 10 attach to whichever of the two components was opened
            // above, so both get the same BookingInfo and BrandId.
            builder.AddComponentParameter(9, "BookingInfo", AppData.BookingInfoDto);
            builder.AddComponentParameter(10, "BrandId", BrandId);
            builder.CloseComponent();
            return;
        }

        if (IsLoading)
        {
            builder.OpenComponent<PageLoader>(11);
            builder.CloseComponent();
            return;
        }

        // OnBookingLoaded, an inherited member, receives the BookingInfoDto that the lookup
        // reports through OnBookingFound.
        builder.OpenComponent<StayPmsGetBooking>(12);
        builder.AddComponentParameter(13, "BrandId", BrandId);
        builder.AddComponentParameter(14, "OnBookingFound", EventCallback.Factory.Create<BookingInfoDto>(this, OnBookingLoaded));
        builder.CloseComponent();
    }
}
