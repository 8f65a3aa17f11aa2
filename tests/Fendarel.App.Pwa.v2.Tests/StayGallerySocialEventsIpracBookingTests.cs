/*
 * Tests the stay guide's gallery, image viewer, social contact forms, events list, StayIprac tile
 * and booking link against the stub backend. Each test first calls OpenStayGuide to load the open
 * guide, then renders a single page component with BrandId and OpenGuideId. It then checks the
 * markup, the URI navigated to, or what was recorded along the way. That means outgoing mail in
 * the stub's Outbox, logged interactions in Sinks, and browser open calls in
 * JSInterop.Invocations. OpenSocialDialog holds the setup shared by the three form tests and
 * returns the dialog provider once the dialog's inputs exist.
 */
using Bunit;
using Fendarel.Api;
using Fendarel.App.Pwa.v2.Client.Pages.Documents.Showcase;
using Fendarel.App.Pwa.v2.Client.Pages.Stay.Components;
using Fendarel.App.Pwa.v2.Client.Pages.Stay.Subpage;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Routing;
using MudBlazor;

namespace Fendarel.App.Pwa.v2.Tests;

public class StayGallerySocialEventsIpracBookingTests : ClientTest
{
    /// <summary>
    /// Gallery id that a tile click is expected to navigate to, and that the showcase is rendered
    /// with.
    /// </summary>
    private const string HouseGalleryId = "01000000-0000-4000-8000-000000000061";
    /// <summary>
    /// Recipient the host e-mail form is expected to send to.
    /// </summary>
    private const string HostAddress = "stay@otwaycoaststays.example";

    public StayGallerySocialEventsIpracBookingTests(StubBackEnd stub) : base(stub)
    {
    }

    /// <summary>
    /// The dialog provider is rendered before the social page so the dialog opened by the button
    /// can show. The click is retried until the button can be found.
    /// </summary>
    private IRenderedComponent<MudDialogProvider> OpenSocialDialog(string buttonText)
    {
        OpenStayGuide();
        var dialogs = Render<MudDialogProvider>();
        var social = Render<StaySocial>(p => p.Add(x => x.BrandId, BrandId).Add(x => x.DocumentId, OpenGuideId));
        social.WaitForAssertion(() => Button(social, buttonText).Click());
        dialogs.WaitForAssertion(() => Assert.NotEmpty(dialogs.FindAll("input")));
        return dialogs;
    }

    [Fact]
    public void Gallery_lists_the_guides_galleries_and_a_gallery_opens_its_images()
    {
        OpenStayGuide();

        var gallery = Render<StayGallery>(p => p.Add(x => x.BrandId, BrandId).Add(x => x.DocumentId, OpenGuideId));
        Assert.Contains("The house", gallery.Markup);
        Assert.Contains("The coast", gallery.Markup);
        // Clicking a gallery tile navigates to that gallery's showcase route, which ends in /s.
        gallery.Find("img[alt='The house']").Click();
        Assert.EndsWith($"/{BrandId}/{OpenGuideId}/{HouseGalleryId}/s", Navigation.Uri);

        // The showcase is rendered separately, because a navigation in the test renders nothing on
        // its own.
        var showcase = Render<StayShowcaseInfo>(p => p.Add(x => x.BrandId, BrandId).Add(x => x.DocumentId, OpenGuideId).Add(x => x.GalleryId, HouseGalleryId));
        showcase.WaitForAssertion(() => Assert.Equal(2, showcase.FindAll("img").Count));
        Assert.Contains("Living room", showcase.Markup);
        Assert.Contains("Deck", showcase.Markup);
        // Lorne Pier must be absent, which shows the showcase lists only the images of the gallery
        // it was given.
        Assert.DoesNotContain("Lorne Pier", showcase.Markup);
    }

    [Fact]
    public void Image_viewer_steps_through_the_gallery_and_stops_at_its_ends()
    {
        OpenStayGuide();
        var dialogs = Render<MudDialogProvider>();
        var showcase = Render<StayShowcaseInfo>(p => p.Add(x => x.BrandId, BrandId).Add(x => x.DocumentId, OpenGuideId).Add(x => x.GalleryId, HouseGalleryId));

        showcase.WaitForAssertion(() => showcase.Find("img[alt='Living room']").Click());
        // The caption numbers the image among the gallery's two, starting at 1 of 2. The previous
        // button (.float-left) is disabled at the first image.
        dialogs.WaitForAssertion(() => Assert.Contains("Living room (1 of 2)", dialogs.Find("figcaption").TextContent));
        Assert.True(dialogs.Find(".float-left").HasAttribute("disabled"));

        // Next moves to 2 of 2, where the next button is disabled in turn, so the viewer does not
        // wrap around at either end.
        dialogs.Find(".float-right").Click();
        Assert.Contains("Deck (2 of 2)", dialogs.Find("figcaption").TextContent);
        Assert.True(dialogs.Find(".float-right").HasAttribute("disabled"));

        // .float-top-right closes the viewer, and no caption remains once the dialog is gone.
        dialogs.Find(".float-top-right").Click();
        dialogs.WaitForAssertion(() => Assert.Empty(dialogs.FindAll("figcaption")));
    }

    [Fact]
    public void Showcase_footer_has_no_previous_or_next_page_outside_a_chapter()
    {
        OpenStayGuide();

        // ChapterFooter is rendered without any chapter or content page, so both of its middle
        // links are expected to be disabled.
        var footer = Render<ChapterFooter>();

        Assert.Equal(2, footer.FindAll(".middle-buttons a.disabled-link").Count);
    }

    [Fact]
    public void Email_form_sends_a_complete_message_that_the_stub_keeps()
    {
        // The three inputs are name, e-mail and phone in that order, followed by the message
        // textarea.
        var dialogs = OpenSocialDialog("E-mail the host");
        var snackbars = Render<MudSnackbarProvider>();
        var inputs = dialogs.FindAll("input");
        inputs[0].Change("Ann Guest");
        inputs[1].Change("ann@example.com");
        inputs[2].Change("0412 345 678");
        dialogs.Find("textarea").Change("Can we check in early?");

        Press(dialogs, "Send message");

        // The stub's Outbox keeps each sent message. The subject must be the button's text, and
        // the body must hold the sender as name <address> and the message text.
        dialogs.WaitForAssertion(() => Assert.Contains(StubService<Outbox>().Messages,
            m => m.To == HostAddress && m.Subject == "E-mail the host" && m.Body.Contains("Ann Guest <ann@example.com>") && m.Body.Contains("Can we check in early?")));
        snackbars.WaitForAssertion(() => Assert.Contains("Your message has been sent successfully!", snackbars.Markup));
    }

    [Fact]
    public void Social_page_links_a_content_interaction_to_its_address()
    {
        OpenStayGuide();

        var social = Render<StaySocial>(p => p.Add(x => x.BrandId, BrandId).Add(x => x.DocumentId, OpenGuideId));

        // The link's href must equal the configured site address exactly, trailing slash included.
        social.WaitForAssertion(() => Assert.Equal("https://otwaycoaststays.example/", social.FindAll("a").Single(a => a.TextContent.Contains("Our website")).GetAttribute("href")));
    }

    [Fact]
    public void Email_form_refuses_an_empty_name_and_an_invalid_address()
    {
        var dialogs = OpenSocialDialog("E-mail the host");
        var inputs = dialogs.FindAll("input");
        // Blur on the untouched name field triggers its required-field check without anything
        // being typed.
        inputs[0].Blur();
        inputs[1].Change("not-an-email");
        inputs[2].Change("0412 345 678");

        dialogs.WaitForAssertion(() => Assert.Contains("Your name is required!", dialogs.Markup));
        Assert.Contains("The email address is invalid", dialogs.Markup);
        // While a field shows an error, the send button stays disabled.
        Assert.True(Button(dialogs, "Send message").HasAttribute("disabled"));
    }

    [Fact]
    public void Template_email_form_refuses_an_invalid_address()
    {
        // The template form's third input is the recipient. An address with no @ gets the required
        // message, not the invalid-address one that the plain e-mail form shows.
        var dialogs = OpenSocialDialog("Ask for a late check-out");
        var inputs = dialogs.FindAll("input");
        inputs[0].Change("Ann Guest");
        inputs[1].Change("Otway Coast Stays");
        inputs[2].Change("host-at-example");

        dialogs.WaitForAssertion(() => Assert.Contains("The email to is required!", dialogs.Markup));
        Assert.True(Button(dialogs, "Send message").HasAttribute("disabled"));
    }

    [Fact]
    public void Event_list_shows_the_first_page_and_the_pager_the_second()
    {
        OpenStayGuide();

        var events = Render<StayEvent>(p => p.Add(x => x.BrandId, BrandId).Add(x => x.DocumentId, OpenGuideId));
        // The first page of the pager shows four events.
        events.WaitForAssertion(() => Assert.Equal(4, events.FindAll(".event-title").Count));
        Assert.Contains("Sunset Sessions on the Pier", events.Markup);

        // The pager button is found by its aria-label. The event checked on page one must be gone
        // once page two shows.
        events.Find("button[aria-label='Page 2']").Click();

        events.WaitForAssertion(() => Assert.Contains("Pier to Pub Swim", events.Markup));
        Assert.DoesNotContain("Sunset Sessions on the Pier", events.Markup);
    }

    [Fact]
    public void Iprac_tile_opens_its_address_and_logs_the_open()
    {
        OpenStayGuide();

        var iprac = Render<StayIprac>(p => p.Add(x => x.BrandId, BrandId).Add(x => x.DocumentId, OpenGuideId));
        iprac.WaitForAssertion(() => iprac.FindAll("a").First(a => a.TextContent.Contains("Register Your Stay")).Click());

        // JSInterop.Invocations records each call to the browser's open function, whose first
        // argument is the address opened. The tile must also log its title as the tracking url,
        // for this guide, in the stub's Sinks.
        Assert.Contains(JSInterop.Invocations["open"], i => (string)i.Arguments[0] == "https://www.i-prac.com/register-booking/application-form/?iprac_id=IPRAC-24017");
        iprac.WaitForAssertion(() => Assert.Contains(StubService<Sinks>().UserInteractions,
            u => u.TrackingUrl == "Register Your Stay" && u.DocumentId == Guid.Parse(OpenGuideId)));
    }

    [Fact]
    public void Booking_link_opened_in_a_new_browser_goes_through_the_host_then_logs_the_click_for_the_guide_and_opens_the_link()
    {
        // The booking route carries the link escaped into a single path segment, followed by
        // _blank as the window target and a final true segment.
        const string link = "https://otwaycoaststays.example/book?from=booking-test";
        Navigation.NavigateTo($"/{BrandId}/{OpenGuideId}/Booking/{Uri.EscapeDataString(link)}/_blank/true");
        // A Router limited to StayBooking resolves the route from the current URI. Any other page
        // type matched would render nothing.
        var booking = Render<Router>(p => p.Add(x => x.AppAssembly, typeof(StayBooking).Assembly)
            .Add(x => x.Found, route => b =>
            {
                if (route.PageType == typeof(StayBooking))
                {
                    b.OpenComponent<RouteView>(0); b.AddAttribute(1, "RouteData", route); b.CloseComponent();
                }
            }));
        // The booking page first navigates to the guide itself. The open call and the logged click
        // are only checked after OpenStayGuide has loaded the guide.
        Assert.EndsWith($"/{BrandId}/{OpenGuideId}", Navigation.Uri);

        OpenStayGuide();

        booking.WaitForAssertion(() => Assert.Contains(JSInterop.Invocations["open"], i => (string)i.Arguments[0] == link && (string)i.Arguments[1] == "_blank"));
        // The logged interaction must carry the link, the guide's id and this fixed cache id from
        // the seed.
        Assert.Contains(StubService<Sinks>().UserInteractions,
            u => u.TrackingUrl == link && u.DocumentId == Guid.Parse(OpenGuideId) && u.SqlCacheId == Guid.Parse("3f6c2a9e-8b1d-4e7a-9c35-1a2b3c4d5e03"));
    }
}
