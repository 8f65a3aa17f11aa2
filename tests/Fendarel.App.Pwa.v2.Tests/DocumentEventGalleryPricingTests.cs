using Bunit;
using Fendarel.Api;
using Fendarel.App.Pwa.v2.Client.Pages.Documents;
using Fendarel.App.Pwa.v2.Client.Pages.Gallery;
using Fendarel.App.Pwa.v2.Client.Pages.Pricing;
using Fendarel.App.Pwa.v2.Shared.Collections;
using MudBlazor;
using Newtonsoft.Json.Linq;

namespace Fendarel.App.Pwa.v2.Tests;

public class DocumentEventGalleryPricingTests : ClientTest
{
    private const string GalleryId = "6a1d0c4e-2f3b-4a5c-8d9e-0f1a2b3c4d05";
    private const string DocumentId = "6a1d0c4e-2f3b-4a5c-8d9e-0f1a2b3c4d06";
    private const string EventId = "6a1d0c4e-2f3b-4a5c-8d9e-0f1a2b3c4d07";

    public DocumentEventGalleryPricingTests(StubBackEnd stub) : base(stub)
    {
    }

    [Fact]
    public void Document_page_loads_the_seed_document_registers_its_manifest_and_logs_the_open()
    {
        AnswerBrowser();
        var opened = () => StubService<Sinks>().DocsEvents.Count(e => e.DocumentId == Guid.Parse(DocumentId) && e.EventType == DocsEventTrackingType.DocumentOpened);
        var before = opened();

        var cut = Render<Main>(p => p.Add(x => x.BrandId, BrandId).Add(x => x.DocumentId, DocumentId));

        cut.WaitForAssertion(() => Assert.True(opened() > before), TimeSpan.FromSeconds(10));
        cut.Find("div.col-lg-12");
        JSInterop.VerifyInvoke("RegisterManifest");
    }

    [Theory]
    [InlineData("6a1d0c4e-2f3b-4a5c-8d9e-0f1a2b3c4d99", "The document is not available!")]
    [InlineData(PinGuideId, "Fendarel_Security_Challenge.jpg")]
    public void Document_page_shows_NoDocument_for_an_unknown_id_and_the_challenge_for_a_secured_one(string documentId, string shown)
    {
        AnswerBrowser();

        var cut = Render<Main>(p => p.Add(x => x.BrandId, BrandId).Add(x => x.DocumentId, documentId));

        cut.WaitForAssertion(() => Assert.Contains(shown, cut.Markup), TimeSpan.FromSeconds(10));
    }

    [Fact]
    public void Event_page_renders_the_seed_event_document_with_its_footer()
    {
        AnswerBrowser();

        var cut = Render<FendarelEvent>(p => p.Add(x => x.BrandId, BrandId).Add(x => x.DocumentId, EventId).Add(x => x.PageId, "intro"));

        cut.WaitForAssertion(() => Assert.Equal(2, cut.FindAll("#footer-bar").Count), TimeSpan.FromSeconds(10));
        cut.Find("#footer-bar").QuerySelectorAll("a").First(a => a.TextContent.Contains("Guide")).Click();

        cut.WaitForAssertion(() => Assert.Equal(Navigation.BaseUri + $"{BrandId}/{EventId}/g", Navigation.Uri));
    }

    [Fact]
    public void Gallery_showcase_shows_the_images_of_the_chosen_gallery()
    {
        AnswerBrowser();
        var cut = Render<FendarelGallery>(p => p.Add(x => x.DocumentId, GalleryId));
        cut.WaitForAssertion(() => Assert.Contains("Otway Coast Showcase", cut.Markup), TimeSpan.FromSeconds(10));

        cut.Find("#gallery-tooltip").Click();
        cut.FindAll("figure img")[0].Click();

        var images = cut.FindAll(".container img").Select(i => i.GetAttribute("alt")).ToList();
        Assert.Equal(["Living room", "Deck"], images);
        var manifest = JObject.Parse((string)JSInterop.VerifyInvoke("RegisterManifest").Arguments[0]);
        Assert.Equal(Navigation.BaseUri + $"gallery/showcase/{GalleryId}", (string)manifest["start_url"]); // the installed app opens this page again
    }

    [Fact]
    public void Secured_gallery_opens_only_with_the_right_pin()
    {
        AnswerBrowser();
        var dialogs = Render<MudDialogProvider>();
        var cut = Render<FendarelGallery>(p => p.Add(x => x.DocumentId, PinGuideId));
        var pin = dialogs.WaitForElement("input[type=password]", TimeSpan.FromSeconds(10));

        pin.Input("1234");
        pin.KeyUp();
        Assert.Contains("Fendarel_Security_Challenge.jpg", cut.Markup);

        dialogs.Find("input[type=password]").Input("4321");
        dialogs.Find("input[type=password]").KeyUp();
        cut.WaitForAssertion(() => Assert.Contains("Saltbush Cottage", cut.Markup));
    }

    [Fact]
    public async Task Pricing_gives_the_annual_and_monthly_cost_for_the_chosen_candidates_and_salary_band()
    {
        Render<MudPopoverProvider>();
        var cut = Render<FendarelRecruit_Pricing>();

        cut.Find(".mud-input-numeric input, input[inputmode=numeric]").Change("3");
        await cut.InvokeAsync(() => cut.FindComponent<MudSelect<int>>().Instance.ValueChanged.InvokeAsync(150000));

        Assert.Contains("45,000", cut.Find(".price-value").TextContent);
        Assert.Contains("9 recruit credits", cut.Markup);

        cut.FindAll("input[type=radio]")[0].Click();
        Assert.Contains("4,500", cut.Find(".price-value").TextContent);
        Assert.Contains("3 employs over 12 months", cut.Find(".price-value").TextContent);
    }

    [Fact]
    public void Pricing_info_button_opens_its_message()
    {
        Render<MudPopoverProvider>();
        var dialogs = Render<MudDialogProvider>();
        var cut = Render<FendarelRecruit_Pricing>();

        cut.FindAll("button[aria-label=delete]")[1].Click();

        dialogs.WaitForAssertion(() => Assert.Contains("Recruit credits never expire", dialogs.Markup));
    }

    [Theory]
    [InlineData("jane@otwaystays.example", "We have successfully received your enquiry")]
    [InlineData("jane-at-otwaystays", "please email us at info@company.example")]
    public void Quote_form_sends_a_complete_enquiry_and_is_refused_an_invalid_email(string email, string shown)
    {
        Render<MudPopoverProvider>();
        var dialogs = Render<MudDialogProvider>();
        var snackbars = Render<MudSnackbarProvider>();
        var cut = Render<FendarelRecruit_Pricing>();

        cut.FindAll("button").Single(b => b.TextContent.Contains("Talk to us Today")).Click();
        string[] values = ["Otway Stays", "Jane Host", email, "0400 000 000"];
        for (var i = 0; i < values.Length; i++)
        {
            dialogs.FindAll(".mud-dialog input")[i].Change(values[i]);
        }

        dialogs.FindAll(".mud-dialog button").Single(b => b.TextContent.Contains("Let's Talk")).Click();

        snackbars.WaitForAssertion(() => Assert.Contains(shown, snackbars.Markup), TimeSpan.FromSeconds(10));
        Assert.Equal(email.Contains('@'), StubService<Sinks>().Deals.Any(d => d.EnquiryEmail == email && d.TotalLocations == 1 && d.Currency == "AUD"));
    }
}
