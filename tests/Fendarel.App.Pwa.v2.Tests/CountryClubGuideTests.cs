/*
 * Walks a member through the club guide in bUnit. The app's Router is rendered only to report
 * which page type serves the current address, while each page under test is rendered separately
 * with its parameters and driven by clicks. Most tests start from OpenClubWelcome, which opens the
 * host FendarelClub at the member's address and waits until it has moved on to the welcome page;
 * by then AppData holds the loaded club. The checks then compare the address and the routed page,
 * the markup, JS interop calls and what the stub's services recorded.
 */
using Bunit;
using Fendarel.Api;
using Fendarel.App.Pwa.v2.Client.Pages.CountryClub;
using Fendarel.App.Pwa.v2.Client.Pages.CountryClub.Components;
using Fendarel.App.Pwa.v2.Client.Pages.CountryClub.Showcase;
using Fendarel.App.Pwa.v2.Client.Pages.CountryClub.SubPage;
using Fendarel.App.Pwa.v2.Shared.Classes.ODocs;
using Fendarel.App.Pwa.v2.Shared.Collections;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Routing;
using MudBlazor;

namespace Fendarel.App.Pwa.v2.Tests;

/// <summary>A member opens the club guide and moves through its pages.</summary>
public class CountryClubGuideTests : ClientTest
{
    /// <summary>
    /// Ids of the club and of chapters, pages and a gallery in it. They appear as path segments in
    /// the expected addresses.
    /// </summary>
    private const string ClubId = "6a1d0c4e-2f3b-4a5c-8d9e-0f1a2b3c4d04";
    private const string Golf = "04000000-0000-4000-8000-000000000001";
    private const string Dining = "04000000-0000-4000-8000-000000000002";
    private const string TeeTimes = "04000000-0000-4000-8000-000000000011";
    private const string DressCode = "04000000-0000-4000-8000-000000000012";
    private const string Course = "04000000-0000-4000-8000-000000000061";

    /// <summary>
    /// Set by Routes and read by AssertPage, so Routes must run before any AssertPage.
    /// </summary>
    private IRenderedComponent<Router> router;

    public CountryClubGuideTests(StubBackEnd stub) : base(stub)
    {
    }


    /// <summary>The app's router, showing the name of the page that serves the current address.</summary>
    private void Routes() => router = Render<Router>(p => p
        .Add(r => r.AppAssembly, typeof(FendarelClub).Assembly)
        .Add(r => r.Found, (RenderFragment<RouteData>)(route => b => b.AddContent(0, route.PageType.Name)))
        .Add(r => r.NotFound, b => b.AddContent(0, "no page")));

    /// <summary>
    /// Passes only when the current address equals the path made absolute and the router renders
    /// TPage's name for it. It is retried for up to ten seconds while navigation and loading
    /// finish.
    /// </summary>
    private void AssertPage<TPage>(string path) => router.WaitForAssertion(() =>
    {
        Assert.Equal(Navigation.ToAbsoluteUri(path).ToString(), Navigation.Uri);
        Assert.Equal(typeof(TPage).Name, router.Markup.Trim());
    }, TimeSpan.FromSeconds(10));

    /// <summary>Opens the address a member is given (or its preview form), through the host page.</summary>
    private IRenderedComponent<FendarelClub> OpenClub(string documentId = ClubId, string previewCode = null)
    {
        // Members get the information address. The preview form appends /welcome/preview/ and the
        // code.
        var address = previewCode == null ? $"/club/information/{documentId}" : $"/club/information/{documentId}/welcome/preview/{previewCode}";
        AnswerBrowser();
        Routes();
        Navigation.NavigateTo(address);
        AssertPage<FendarelClub>(address);
        // The router shows only a page name, so the host itself is rendered here with the route's
        // values to do its loading and move on.
        return Render<FendarelClub>(p => p.Add(c => c.DocumentId, documentId).Add(c => c.PreviewCode, previewCode));
    }

    /// <summary>Opens the seed club until the host has sent the member on to its welcome page.</summary>
    private void OpenClubWelcome()
    {
        OpenClub();
        AssertPage<ClubWelcome>($"/club/{ClubId}/h");
    }

    [Fact]
    public void The_host_loads_the_club_and_lands_on_its_welcome_page()
    {
        OpenClubWelcome();

        Assert.Equal("Lorne Country Club", AppData.PublicDocumentDto.Name);
        Assert.NotNull(AppData.AvailableLanguage);
    }

    [Fact]
    public void The_preview_form_loads_the_clubs_preview_copy()
    {
        OpenClub(ClubId, "preview4");

        AssertPage<ClubWelcome>($"/club/{ClubId}/h");
        Assert.True(AppData.PublicDocumentDto.InPreview);
    }

    [Fact]
    public void A_protected_club_goes_on_only_once_its_pin_is_entered()
    {
        // Rendered before the host so the pin dialog has a provider to appear in.
        var dialogs = Render<MudDialogProvider>();
        OpenClub(PinGuideId);
        var pin = dialogs.WaitForElement("input[type=password]");

        // A wrong pin followed by key-up must leave the address on the host's information page.
        pin.Input("1234");
        pin.KeyUp();
        Assert.EndsWith($"/club/information/{PinGuideId}", Navigation.Uri);

        // The field is found again rather than reusing pin, so input goes to the element of the
        // current render. The right pin sends the host on to the welcome page.
        dialogs.Find("input[type=password]").Input("4321");
        dialogs.Find("input[type=password]").KeyUp();
        AssertPage<ClubWelcome>($"/club/{PinGuideId}/h");
    }

    [Fact]
    public void An_unknown_club_shows_that_it_is_unavailable()
    {
        // An id the stub is expected not to know, so the host shows its unavailable message and
        // stays put.
        var host = OpenClub("6a1d0c4e-2f3b-4a5c-8d9e-0f1a2b3c4d99");

        host.WaitForAssertion(() => Assert.Contains("This guide is currently unavailable!", host.Markup));
        Assert.EndsWith("/club/information/6a1d0c4e-2f3b-4a5c-8d9e-0f1a2b3c4d99", Navigation.Uri);
    }

    [Fact]
    public void A_club_page_opened_first_goes_through_the_host_and_back()
    {
        AnswerBrowser();
        Routes();
        // A page rendered before the host is expected to send the browser to the host's address.
        // Once rendered, the host returns to the page, with Address as the segment before /p.
        Render<ClubPlaces>(p => p.Add(c => c.DocumentId, ClubId).Add(c => c.Address, "Lorne"));
        AssertPage<FendarelClub>($"/club/{ClubId}");

        Render<FendarelClub>(p => p.Add(c => c.DocumentId, ClubId));

        AssertPage<ClubPlaces>($"/club/{ClubId}/Lorne/p");
    }

    [Fact]
    public void A_showcase_opened_first_goes_through_the_host_and_back()
    {
        AnswerBrowser();
        Routes();
        // Same round trip for a showcase; the gallery id becomes the segment before /s.
        Render<ClubShowcaseInfo>(p => p.Add(c => c.DocumentId, ClubId).Add(c => c.GalleryId, Course));
        AssertPage<FendarelClub>($"/club/{ClubId}");

        Render<FendarelClub>(p => p.Add(c => c.DocumentId, ClubId));

        AssertPage<ClubShowcaseInfo>($"/club/{ClubId}/{Course}/s");
    }

    [Fact]
    public void The_welcome_page_shows_the_club_and_leads_to_its_guide()
    {
        OpenClubWelcome();
        var cut = Render<ClubWelcome>(p => p.Add(c => c.DocumentId, ClubId));

        cut.WaitForAssertion(() => Assert.Contains("Golf, tennis and the best sunset bar on the coast.", cut.Markup));
        Assert.Contains("8 Holiday Road, Lorne VIC 3232, Australia", cut.Markup);
        Assert.Contains("tel:03 5289 0109", cut.Markup);
        cut.FindAll("button").First(b => b.TextContent.Contains("Club Guide")).Click();

        AssertPage<ClubGuide>($"/club/{ClubId}/g");
    }

    [Fact]
    public void The_guide_lists_the_chapters_and_logs_a_file_download()
    {
        OpenClubWelcome();
        // A PDF export is added to the loaded document before the guide renders, so there is a
        // download link to click.
        AppData.PublicDocumentDto.ExportedFiles.Add(new ExportedDocumentDto { ExportedFileType = ExportFileType.Pdf, FilePath = "files/club.pdf" });
        var cut = Render<ClubGuide>(p => p.Add(c => c.DocumentId, ClubId));

        // The chapter captions must be exactly Golf then Dining.
        cut.WaitForAssertion(() => Assert.Equal(["Golf", "Dining"], cut.FindAll("figcaption").Select(f => f.TextContent)));
        cut.Find("figure img").Click();
        AssertPage<ClubViewChapter>($"/club/{ClubId}/{Golf}/v");

        // The download must record a PdfDownloaded event whose message names the file path.
        cut.Find("a[href='files/club.pdf']").Click();
        cut.WaitForAssertion(() => Assert.Contains(StubService<Sinks>().DocsEvents,
            e => e.EventType == DocsEventTrackingType.PdfDownloaded && e.Message == "files/club.pdf has been downloaded"));
    }

    [Fact]
    public void A_chapter_lists_its_pages_and_goes_on_to_the_next_chapter()
    {
        OpenClubWelcome();
        var cut = Render<ClubViewChapter>(p => p.Add(c => c.DocumentId, ClubId).Add(c => c.ChapterId, Golf));

        cut.WaitForAssertion(() => Assert.Contains("An 18-hole course above the bay.", cut.Markup));
        // On the first chapter the first floating button must be disabled. The second goes on to
        // Dining.
        Assert.True(cut.FindAll("button.mud-fab")[0].HasAttribute("disabled"));
        // A page tile is picked by its exact trimmed text and opens the content page at chapter
        // and page ids before /c.
        cut.FindAll(".mud-paper").First(p => p.TextContent.Trim() == "Tee times").Click();
        AssertPage<ClubViewPageContent>($"/club/{ClubId}/{Golf}/{TeeTimes}/c");

        cut.FindAll("button.mud-fab")[1].Click();
        AssertPage<ClubViewChapter>($"/club/{ClubId}/{Dining}/v");
    }

    [Fact]
    public void A_content_page_shows_its_text_and_goes_on_to_the_next_page()
    {
        OpenClubWelcome();
        var cut = Render<ClubViewPageContent>(p => p.Add(c => c.DocumentId, ClubId).Add(c => c.ChapterId, Golf).Add(c => c.ContentId, TeeTimes));

        cut.WaitForAssertion(() => Assert.Contains("Members book from 7 am; visitors after 10 am.", cut.Markup));
        // On the chapter's first page the first floating button is disabled, and the second moves
        // on to DressCode.
        Assert.True(cut.FindAll("button.mud-fab")[0].HasAttribute("disabled"));
        cut.FindAll("button.mud-fab")[1].Click();

        AssertPage<ClubViewPageContent>($"/club/{ClubId}/{Golf}/{DressCode}/c");
    }

    [Fact]
    public void The_gallery_lists_its_galleries_and_opens_one()
    {
        OpenClubWelcome();
        var cut = Render<ClubImages>(p => p.Add(c => c.DocumentId, ClubId));

        Assert.Contains("Gallery Count : 2", cut.Markup);
        Assert.Equal("The course", cut.Find("figcaption").TextContent);
        cut.FindAll("button").First(b => b.TextContent == "View Gallery").Click();

        AssertPage<ClubShowcaseInfo>($"/club/{ClubId}/{Course}/s");
    }

    [Fact]
    public void The_showcase_shows_its_images_and_opens_one_full_screen()
    {
        var dialogs = Render<MudDialogProvider>();
        OpenClubWelcome();
        var cut = Render<ClubShowcaseInfo>(p => p.Add(c => c.DocumentId, ClubId).Add(c => c.GalleryId, Course));

        Assert.Equal(["The 9th", "Clubhouse"], cut.FindAll(".container img").Select(i => i.GetAttribute("alt")));
        cut.FindAll(".container img")[1].Click();

        // The caption gives the clicked image's 1-based position out of the total: index 1 of two
        // images reads 2 of 2.
        dialogs.WaitForAssertion(() => Assert.Contains("Clubhouse (2 of 2)", dialogs.Find("figcaption").TextContent));
    }

    [Fact]
    public void The_weather_page_names_the_clubs_city()
    {
        OpenClubWelcome();
        var cut = Render<ClubWeather>(p => p.Add(c => c.DocumentId, ClubId));

        // 2158177 is Melbourne's id in FutureWeather's city table, so this holds only if the
        // club's position is nearer Melbourne than to any other city listed there.
        cut.WaitForAssertion(() => Assert.Contains("/melbourne_australia_2158177?", cut.Find("iframe").GetAttribute("src")));
    }

    [Fact]
    public void The_places_page_shows_the_geocoded_position_of_an_address()
    {
        OpenClubWelcome();
        var cut = Render<ClubPlaces>(p => p.Add(c => c.DocumentId, ClubId).Add(c => c.Address, "Lorne Pier"));

        // VerifyInvoke throws until initializeMaps is called, so waiting on it lets the geocoding
        // of Lorne Pier finish. The call is then read for its first two arguments.
        cut.WaitForAssertion(() => JSInterop.VerifyInvoke("initializeMaps"));
        var map = JSInterop.VerifyInvoke("initializeMaps");
        Assert.Equal(-38.5472, map.Arguments[0]);
        Assert.Equal(143.9813, map.Arguments[1]);
    }

    [Fact]
    public void The_social_page_sends_the_email_form_to_the_club()
    {
        var dialogs = Render<MudDialogProvider>();
        OpenClubWelcome();
        var cut = Render<ClubSocial>(p => p.Add(c => c.DocumentId, ClubId));

        cut.FindAll("button").First(b => b.TextContent.Contains("E-mail the club")).Click();
        dialogs.WaitForElement("textarea").Change("A tee time on Saturday, please.");
        // The dialog's inputs are filled by position: name, email, phone.
        dialogs.FindAll("input")[0].Change("Ann Member");
        dialogs.FindAll("input")[1].Change("ann@example.com");
        dialogs.FindAll("input")[2].Change("0400 111 222");
        Press(dialogs, "Send message");

        // The message must reach the stub's Outbox, addressed to the club with the typed text in
        // its body.
        dialogs.WaitForAssertion(() => Assert.Contains(StubService<Outbox>().Messages,
            m => m.To == "members@lornecountryclub.example" && m.Body.Contains("A tee time on Saturday, please.")));
    }

    [Fact]
    public void Every_footer_item_reaches_its_page()
    {
        Render<MudPopoverProvider>();
        OpenClubWelcome();
        var footer = Render<ClubFooter>();

        // Footer items are found by their title attribute, and each click must land on the
        // matching page.
        footer.Find("[title=Guide]").Click();
        AssertPage<ClubGuide>($"/club/{ClubId}/g");
        footer.Find("[title=Gallery]").Click();
        AssertPage<ClubImages>($"/club/{ClubId}/i");
        footer.Find("[title='Share the Love']").Click();
        AssertPage<ClubSocial>($"/club/{ClubId}/s");
        footer.Find("[title=Home]").Click();
        AssertPage<ClubWelcome>($"/club/{ClubId}/h");

        // ClubChapterFooter's Home is expected to return to AppData.PreviousURI, here a chapter
        // page, instead of the welcome page.
        AppData.PreviousURI = $"/club/{ClubId}/{Golf}/v";
        Render<ClubChapterFooter>().Find("[title=Home]").Click();
        AssertPage<ClubViewChapter>($"/club/{ClubId}/{Golf}/v");
    }
}
