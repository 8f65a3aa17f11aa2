/*
 * Tests browsing the seed guide through its page components, each rendered on its own. The areas
 * covered are the chapter tiles and their search, the phone screen, chapter and content pages with
 * the chapter footer, and the inserts that list outside items. Further tests cover the place list
 * with its range and name filters, the shop cart, self check-in, the map and the weather widget.
 * PageId turns the short endings used here into full seed page ids, and OpenContentPage takes the
 * chapter from the first digit of the ending. Each test calls OpenStayGuide first and then drives
 * components through Act. Results are checked against the markup, the URI, AppData, or what the
 * stub's Sinks and stores recorded.
 */
using Bunit;
using Fendarel.Api;
using Fendarel.App.Pwa.v2.Client.Pages.Stay.Components;
using Fendarel.App.Pwa.v2.Client.Pages.Stay.Components.Sub_Components;
using Fendarel.App.Pwa.v2.Client.Pages.Stay.Subpage;
using Microsoft.AspNetCore.Components;
using MudBlazor;
using System.Globalization;

namespace Fendarel.App.Pwa.v2.Tests;

/// <summary>Browse the guide, its chapters and content pages with their inserts, the map and the weather.</summary>
public class StayGuideBrowseTests : ClientTest
{
    public StayGuideBrowseTests(StubBackEnd stub) : base(stub)
    {
    }

    /// <summary>A page of the seed guide by the end of its id: "3" is the chapter Explore, "34" its content page Beaches.</summary>
    private static string PageId(string end) => "01000000-0000-4000-8000-" + end.PadLeft(12, '0');

    /// <summary>
    /// The chapter id is the page id of the first character of end, so "34" opens content 34 in
    /// chapter 3. This only works for chapters numbered 1 to 9.
    /// </summary>
    private IRenderedComponent<ViewPageContent> OpenContentPage(string end) => Render<ViewPageContent>(p => p
        .Add(x => x.BrandId, BrandId).Add(x => x.DocumentId, OpenGuideId).Add(x => x.ChapterId, PageId(end[..1])).Add(x => x.ContentId, PageId(end)));

    private IRenderedComponent<StayGuide> OpenGuide() => Render<StayGuide>(p => p.Add(x => x.BrandId, BrandId).Add(x => x.DocumentId, OpenGuideId));

    /// <summary>
    /// Tile captions in render order. The tests compare them as whole arrays, so order matters.
    /// </summary>
    private static string[] Tiles(IRenderedComponent<StayGuide> guide) => guide.FindAll("figcaption").Select(x => x.TextContent).ToArray();

    /// <summary>Acts on the current render of a page that may still be rendering.</summary>
    private static void Act<T>(IRenderedComponent<T> cut, Action action) where T : IComponent => cut.InvokeAsync(action).GetAwaiter().GetResult();

    /// <summary>
    /// Opens the search dialog with the bottom-right button, types the text, presses Save and waits
    /// until the dialog has closed. On a guide that is already searched, the same button clears the
    /// filter instead.
    /// </summary>
    private static void Search(IRenderedComponent<StayGuide> guide, IRenderedComponent<MudDialogProvider> dialogs, string text)
    {
        Act(guide, () => guide.Find(".float-bottom-right").Click());
        dialogs.WaitForElement(".mud-dialog input");
        Act(dialogs, () => dialogs.Find(".mud-dialog input").Input(text));
        Press(dialogs, "Save");
        dialogs.WaitForAssertion(() => Assert.Empty(dialogs.FindAll(".mud-dialog")));
    }

    [Fact]
    public void The_guide_lists_the_seed_chapters_and_the_search_narrows_them()
    {
        OpenStayGuide();
        var dialogs = Render<MudDialogProvider>();
        var guide = OpenGuide();
        // Without a search there are five chapter tiles. "Before you arrive" is among them here,
        // unlike on the phone screen for a guest without a booking.
        guide.WaitForAssertion(() => Assert.Equal(["Welcome", "Eat & drink", "Explore", "Shop & local", "Before you arrive"], Tiles(guide)));

        Search(guide, dialogs, "Beach");

        // A search keeps each chapter that holds a match together with the matching page, so
        // "Beach" leaves Explore and Beaches.
        guide.WaitForAssertion(() => Assert.Equal(["Explore", "Beaches"], Tiles(guide)));
    }

    [Fact]
    public void An_empty_search_and_the_search_button_of_a_searched_guide_show_every_chapter()
    {
        OpenStayGuide();
        var dialogs = Render<MudDialogProvider>();
        var guide = OpenGuide();

        // An empty search leaves AppData.GuideIsFiltered false and all five tiles showing.
        Search(guide, dialogs, "");
        Assert.False(AppData.GuideIsFiltered);
        Assert.Equal(5, Tiles(guide).Length);

        // Lower-case "beach" narrows the tiles to two, as "Beach" does, so the search ignores
        // case.
        Search(guide, dialogs, "beach");
        guide.WaitForAssertion(() => Assert.Equal(2, Tiles(guide).Length));
        // On a filtered guide, the search button brings back all five tiles without any dialog
        // input.
        Act(guide, () => guide.Find(".float-bottom-right").Click());
        guide.WaitForAssertion(() => Assert.Equal(5, Tiles(guide).Length));
    }

    [Fact]
    public void A_phone_hides_the_pre_arrival_chapter_from_a_guest_without_booking_and_counts_a_banner_click()
    {
        OpenStayGuide();
        // Top-level pages (those with no ParentId) are the chapters the phone screen is given. The
        // banner's click count is read first, so clicks left over from other tests do not matter.
        var chapters = AppData.PublicDocumentDto.Pages.Where(x => x.ParentId == null).ToList();
        var banner = Guid.Parse("3a000000-0000-4000-8000-000000000001");
        var clicks = StubService<Sinks>().Clicks.GetValueOrDefault(banner);

        var screen = Render<MobileScreen>(p => p.Add(x => x.DocumentChapters, chapters));

        screen.WaitForAssertion(() => Assert.Equal(2, screen.FindAll(".mud-carousel").Count), TimeSpan.FromSeconds(10)); // the events and the guide's banners
        // Four content boxes remain: the pre-arrival chapter is left out because no booking is
        // loaded.
        Assert.Equal(["Welcome", "Eat & drink", "Explore", "Shop & local"], screen.FindAll(".content-box").Select(x => x.TextContent));
        Assert.Contains("Rate our App", screen.Markup);
        // Clicking the first link in the second carousel must add exactly one click for the
        // banner's id.
        Act(screen, () => screen.FindAll(".mud-carousel")[1].QuerySelector("a")!.Click());
        screen.WaitForAssertion(() => Assert.Equal(clicks + 1, StubService<Sinks>().Clicks[banner]), TimeSpan.FromSeconds(10));
    }

    [Fact]
    public void The_chapter_page_lists_its_content_pages_and_opens_one()
    {
        OpenStayGuide();
        var chapter = Render<ViewChapter>(p => p.Add(x => x.BrandId, BrandId).Add(x => x.DocumentId, OpenGuideId).Add(x => x.ChapterId, PageId("3")));

        // The content pages of chapter 3 in their order. The fourth box, at index 3, is Beaches,
        // whose id ends in 34.
        chapter.WaitForAssertion(() => Assert.Equal(["Things to do", "Tours", "What's on", "Beaches", "Book a tour"], chapter.FindAll(".box .text").Select(x => x.TextContent.Trim())));
        Act(chapter, () => chapter.FindAll(".box")[3].Click());

        Assert.EndsWith($"/{PageId("3")}/{PageId("34")}/c", Navigation.Uri);
    }

    [Fact]
    public void A_search_hit_that_is_a_page_opens_its_content_page()
    {
        OpenStayGuide();

        // Rendering ViewChapter with a content page's id (23) in place of a chapter sends the
        // guest on to that page's content route under chapter 2.
        Render<ViewChapter>(p => p.Add(x => x.BrandId, BrandId).Add(x => x.DocumentId, OpenGuideId).Add(x => x.ChapterId, PageId("23")));

        Assert.EndsWith($"/{PageId("2")}/{PageId("23")}/c", Navigation.Uri);
    }

    [Fact]
    public void A_content_page_shows_its_text_and_the_chapter_footer_goes_on_to_the_next_page()
    {
        OpenStayGuide();
        // Content page 11 comes first in chapter 1, so Prev is disabled and Next leads to 12.
        var page = OpenContentPage("11");
        var footer = Render<ChapterFooter>();

        // The page text is rendered as HTML, so the list item appears as markup rather than
        // escaped text.
        page.WaitForAssertion(() => Assert.Contains("<li>No smoking inside.</li>", page.Markup));
        Assert.Contains("House rules", page.Markup);
        Assert.Contains("disabled-link", footer.FindAll("#footer-bar a").Single(a => a.TextContent.Contains("Prev")).GetAttribute("class"));
        Act(footer, () => footer.FindAll("#footer-bar a").Single(a => a.TextContent.Contains("Next")).Click());

        Assert.EndsWith($"/{PageId("1")}/{PageId("12")}/c", Navigation.Uri);
    }

    /// <summary>
    /// Each row pairs a content-page ending with one item that the stub's seed returns for that
    /// page's insert.
    /// </summary>
    [Theory]
    [InlineData("22", "Ocean Road Pizza")]          // Yelp restaurants
    [InlineData("31", "Kennett River Koala Walk")]  // TripAdvisor attractions
    [InlineData("32", "Southern Swell Surf School")] // Yelp attractions
    [InlineData("33", "Sunset Sessions on the Pier")] // Yelp events
    [InlineData("35", "Surf lesson")]               // FareHarbor
    [InlineData("42", "Tours and Activities")]      // member directory
    public void Each_insert_lists_its_seed_items(string contentPage, string item)
    {
        OpenStayGuide();

        var page = OpenContentPage(contentPage);

        // An explicit five-second wait, since the insert's items arrive from the stub after the
        // page has rendered.
        page.WaitForAssertion(() => Assert.Contains(item, page.Markup), TimeSpan.FromSeconds(5));
    }

    [Fact]
    public void The_restaurant_filter_queries_again_with_the_chosen_category()
    {
        OpenStayGuide();
        var dialogs = Render<MudDialogProvider>();
        var page = OpenContentPage("21");
        page.WaitForAssertion(() => Assert.Contains("Ocean Road Pizza", page.Markup));

        // The bottom-right button opens the category filter. Choosing Bars & Pubs and pressing
        // Filter must replace the results rather than add to them.
        Act(page, () => page.Find(".float-bottom-right").Click());
        dialogs.WaitForElement(".mud-dialog");
        Act(dialogs, () => dialogs.FindAll(".mud-radio").Single(r => r.TextContent.Contains("Bars & Pubs")).QuerySelector("input")!.Click());
        Press(dialogs, "Filter");

        page.WaitForAssertion(() =>
        {
            Assert.Contains("Lorne Hotel", page.Markup);
            Assert.DoesNotContain("Ocean Road Pizza", page.Markup);
        });
    }

    [Fact]
    public void The_attraction_filter_labels_its_tour_categories_in_a_guest_language()
    {
        OpenStayGuide();
        // The guest language is switched before the page renders, so the filter labels go through
        // translation. The expected texts are what that path yields against the stub.
        AppData.UserLanguage = "fr";
        var dialogs = Render<MudDialogProvider>();
        var page = OpenContentPage("31");
        page.WaitForElement(".float-bottom-right");

        Act(page, () => page.Find(".float-bottom-right").Click());

        dialogs.WaitForAssertion(() => Button(dialogs, "Save")); // the labels are translated by then
        Assert.Equal(["Tours", "Day Trips", "Outdoor Activities", "Shopping", "Concerts & Shows"], dialogs.FindAll(".mud-radio").Select(r => r.TextContent.Trim()));
    }

    [Fact]
    public void Places_are_listed_nearest_first_and_a_smaller_range_drops_the_far_ones()
    {
        // The saved range is read through the GetPublishedDocument interop under the key
        // FilterRange- plus the guide id. Answering 20 keeps both beaches, nearest first.
        var savedRange = JSInterop.Setup<string>("GetPublishedDocument", i => Equals(i.Arguments[0], $"FilterRange-{OpenGuideId}")).SetResult("20");
        OpenStayGuide();
        var page = OpenContentPage("34");
        page.WaitForAssertion(() => Assert.Equal(["Lorne Beach", "Wye River Beach"], page.FindAll(".card h3").Select(x => x.TextContent)));

        savedRange.SetResult(null); // the toggle clears the saved range: the brand's 5 km apply
        // Clear filter falls back to the brand's range, after which the farther beach is dropped.
        Act(page, () => page.Find("button[title='Clear filter']").Click());

        page.WaitForAssertion(() => Assert.Equal(["Lorne Beach"], page.FindAll(".card h3").Select(x => x.TextContent)));
    }

    [Fact]
    public void The_place_name_filter_keeps_the_matching_places()
    {
        // The same saved range of 20 keeps both beaches, so the name filter has two to choose
        // from. "wye" still matches, so the name filter ignores case.
        JSInterop.Setup<string>("GetPublishedDocument", i => Equals(i.Arguments[0], $"FilterRange-{OpenGuideId}")).SetResult("20");
        OpenStayGuide();
        var page = OpenContentPage("34");
        page.WaitForAssertion(() => Assert.Equal(2, page.FindAll(".card h3").Count));

        Act(page, () => page.Find(".card-container input").Input("wye"));

        page.WaitForAssertion(() => Assert.Equal(["Wye River Beach"], page.FindAll(".card h3").Select(x => x.TextContent)));
    }

    [Fact]
    public void A_shop_item_shows_more_info_and_a_second_add_raises_its_quantity()
    {
        OpenStayGuide();
        var dialogs = Render<MudDialogProvider>();
        var page = OpenContentPage("41");
        page.WaitForAssertion(() => Assert.Contains("Otway produce hamper", page.Markup));

        Press(page, "More Info");
        dialogs.WaitForAssertion(() => Assert.Contains("Left in the kitchen before you arrive.", dialogs.Markup));
        Assert.DoesNotContain("&lt;p&gt;", dialogs.Markup); // the item's text is plain text, not HTML shown as tags
        Press(page, "Add to Cart");
        page.WaitForAssertion(() => Assert.Contains("View shopping cart", page.Markup));
        // A second add of the same item raises its quantity instead of adding a second line, so
        // the cart holds one item with quantity 2 and the count is 2.
        Press(page, "Add to Cart");

        Assert.Equal(2, Assert.Single(AppData.ShoppingItems).Quantity);
        Assert.Equal(2, AppData.ShoppingCardCount);
    }

    [Fact]
    public void A_check_in_page_without_a_booking_shows_its_text_and_no_check_in_button()
    {
        OpenStayGuide();

        var page = OpenContentPage("12");

        // With no booking loaded, the check-in time and date are empty, which leaves the double
        // space and the bare " on ." in the text.
        page.WaitForAssertion(() => Assert.Contains("Self check-in opens at  on .", page.Markup));
        // The button is matched together with its closing tags, so other mentions of Check-in Now
        // in the page text do not count.
        Assert.DoesNotContain("Check-in Now</span></button>", page.Markup);
    }

    [Fact]
    public void Check_in_marks_the_seed_booking_checked_in_and_shows_the_door_codes()
    {
        // The seed booking's state and its two cache entries are saved first and restored in
        // finally, because check-in changes the stub. Later tests therefore see the seed state
        // again.
        var store = StubService<SqlCacheStore>();
        var walker = StubService<OwnerRez>().Bookings.Single(b => b.PmsBookingId == "70001");
        var keys = new[] { $"guest_booking_{BrandId}_{walker.BookingRecordId}", $"guest_booking_{BrandId}_1001_walker" };
        var stored = keys.Select(store.Get).ToArray();
        try
        {
            // The browser is recognised as this booking's guest, so the content page offers the
            // check-in button.
            RecogniseGuest("browse-tests-walker", walker.BookingRecordId.ToString());
            OpenStayGuide();
            var dialogs = Render<MudDialogProvider>();
            var page = OpenContentPage("12");

            page.WaitForAssertion(() => Assert.Contains("Check-in Now</span></button>", page.Markup));
            Press(page, "Check-in Now");
            dialogs.WaitForElement(".mud-dialog");
            Press(dialogs, "Checkin");

            // The door codes show once the booking is checked in, and the stub's booking object
            // itself records the check-in.
            page.WaitForAssertion(() => Assert.Contains("Front door: 4827", page.Markup));
            Assert.True(walker.BookingIsCheckedIn);
        }
        finally
        {
            // Restored even when an assertion fails.
            walker.BookingIsCheckedIn = false;
            store.Set(keys[0], stored[0]);
            store.Set(keys[1], stored[1]);
        }
    }

    [Theory]
    [InlineData(null, null, null, "-38.5417,143.9756")]             // the guide's own address
    [InlineData("Erskine Falls", null, null, "-38.5067,143.9233")]  // an address, geocoded by the stub
    [InlineData(null, "-38.636", "143.89", "-38.636,143.89")]       // a coordinate
    public void The_map_page_centres_on_the_position_of_its_route(string address, string latitude, string longitude, string position)
    {
        OpenStayGuide();

        var map = Render<StayPlaces>(p => p.Add(x => x.BrandId, BrandId).Add(x => x.DocumentId, OpenGuideId)
            .Add(x => x.Address, address).Add(x => x.Latitude, latitude).Add(x => x.Longitude, longitude));

        // The expected position is checked three ways: in the embedded map's center parameter, in
        // the directions link's daddr, and as the first two arguments of initializeMaps.
        map.WaitForAssertion(() => Assert.Contains($"center={position}&", map.Find("iframe").GetAttribute("src")));
        Assert.Contains($"daddr={position}&", map.Find("a[href*='daddr']").GetAttribute("href"));
        // The first two arguments joined with a comma must give the same text, so they are
        // latitude then longitude.
        Assert.Equal(position, string.Join(",", JSInterop.VerifyInvoke("initializeMaps").Arguments.Take(2)));
    }

    [Fact]
    public void A_comma_decimal_browser_reads_and_writes_the_route_coordinates_with_points()
    {
        var culture = CultureInfo.CurrentCulture;
        // A culture with a decimal comma would make the coordinates come out with commas if they
        // were parsed or formatted with the current culture. The original culture is restored in
        // finally.
        CultureInfo.CurrentCulture = new CultureInfo("de-DE");
        try
        {
            OpenStayGuide();

            var map = Render<StayPlaces>(p => p.Add(x => x.BrandId, BrandId).Add(x => x.DocumentId, OpenGuideId)
                .Add(x => x.Latitude, "-38.636").Add(x => x.Longitude, "143.89"));

            map.WaitForAssertion(() => Assert.Contains("center=-38.636,143.89&", map.Find("iframe").GetAttribute("src")));
            Assert.Contains("daddr=-38.636,143.89&", map.Find("a[href*='daddr']").GetAttribute("href"));
            // Here the interop arguments are compared as numbers, so they must have been parsed to
            // -38.636 and 143.89 despite the culture.
            Assert.Equal([-38.636, 143.89], JSInterop.VerifyInvoke("initializeMaps").Arguments.Take(2));
        }
        finally
        {
            CultureInfo.CurrentCulture = culture;
        }
    }

    [Fact]
    public void The_weather_widget_names_the_city_nearest_to_the_guide()
    {
        OpenStayGuide();

        var weather = Render<StayWeather>(p => p.Add(x => x.BrandId, BrandId).Add(x => x.DocumentId, OpenGuideId));

        // Only the city's path segment of the iframe address is checked; the rest of its query is
        // not compared.
        weather.WaitForAssertion(() => Assert.Contains("/widget/daily/melbourne_australia_2158177?", weather.Find("iframe").GetAttribute("src")));
    }
}
