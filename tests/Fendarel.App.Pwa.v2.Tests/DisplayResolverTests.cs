/*
 * Checks DisplayResolver.SectionMustBeDisplayed for one booking-driven section against a fixed
 * four-night stay. It tries moments before, during and after the stay, and one case with no
 * booking.
 */
using Fendarel.App.Pwa.v2.Shared.Classes.ODocs;
using Fendarel.App.Pwa.v2.Shared.Classes.ODocs.Guide;
using Fendarel.App.Pwa.v2.Shared.Helpers;
using Xunit;

namespace Fendarel.App.Pwa.v2.Tests;

/// <summary>A guide section shown from arrival day until the day before departure.</summary>
public class DisplayResolverTests
{
    /// <summary>
    /// All three flags are set: the section is tied to the booking and shown on and after arrival.
    /// </summary>
    private static readonly PublishedDocumentPage DuringStay = new() { DisplayBasedOnPMS = true, DisplayOnArrival = true, DisplayPostArrival = true };

    private static readonly BookingInfoDto Booking = new() { ArrivalDate = new DateTime(2025, 6, 10), DepartureDate = new DateTime(2025, 6, 14) };

    [Fact]
    public void Section_is_hidden_before_its_window()
    {
        // The evening before arrival day is still outside the window.
        Assert.False(DisplayResolver.SectionMustBeDisplayed(DuringStay, true, Booking, new DateTime(2025, 6, 9, 18, 0, 0)));
    }

    [Fact]
    public void Section_shows_inside_its_window()
    {
        Assert.True(DisplayResolver.SectionMustBeDisplayed(DuringStay, true, Booking, new DateTime(2025, 6, 12, 9, 30, 0)));
    }

    [Fact]
    public void Section_is_hidden_after_departure()
    {
        // The morning after departure day is past the window.
        Assert.False(DisplayResolver.SectionMustBeDisplayed(DuringStay, true, Booking, new DateTime(2025, 6, 15, 8, 0, 0)));
    }

    [Fact]
    public void Section_tied_to_the_booking_is_hidden_without_one()
    {
        // With the second argument false and a null booking, the booking-tied section stays
        // hidden.
        Assert.False(DisplayResolver.SectionMustBeDisplayed(DuringStay, false, null, new DateTime(2025, 6, 12, 9, 30, 0)));
    }
}
