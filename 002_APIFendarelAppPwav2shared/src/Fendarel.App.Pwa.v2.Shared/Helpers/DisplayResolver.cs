using Fendarel.App.Pwa.v2.Shared.Classes.ODocs;
using Fendarel.App.Pwa.v2.Shared.Classes.ODocs.Guide;

namespace Fendarel.App.Pwa.v2.Shared.Helpers;

public static class DisplayResolver
{
    /// <summary>
    /// Whether a guide section shows now. A section not tied to the booking (DisplayBasedOnPMS off) always shows;
    /// one tied to it shows only with a booking loaded, and only in the stages of the stay it is set for
    /// (before arrival, arrival day, during the stay, departure day, after departure) on the brand's local date.
    /// </summary>
    public static bool SectionMustBeDisplayed(PublishedDocumentPage chapter, bool isBookingLoaded, BookingInfoDto bookingInfoDto, DateTime localTime)
    {
        if (!chapter.DisplayBasedOnPMS)
        {
            return true;
        }

        if (!isBookingLoaded || bookingInfoDto == null)
        {
            return false;
        }

        var today = localTime.Date;
        var arrival = bookingInfoDto.ArrivalDate.Date;
        var departure = bookingInfoDto.DepartureDate.Date;

        return (chapter.DisplayPreArrival && today < arrival)
            || (chapter.DisplayOnArrival && today == arrival)
            || (chapter.DisplayPostArrival && today > arrival && today < departure)
            || (chapter.DisplayOnDeparture && today == departure)
            || (chapter.DisplayPostDeparture && today > departure);
    }
}
