using System.Text;
using Blazorise.SignaturePad;
using Bunit;
using Fendarel.Api;
using Fendarel.App.Pwa.v2.Client.Pages.Stay;
using Fendarel.App.Pwa.v2.Client.Pages.Stay.Forms;
using Fendarel.App.Pwa.v2.Shared.Classes.Form;
using Fendarel.App.Pwa.v2.Shared.Collections;
using Microsoft.AspNetCore.Components.Forms;
using MudBlazor;
using Newtonsoft.Json;

namespace Fendarel.App.Pwa.v2.Tests;

/// <summary>The guest's booking (/pms, /guest), the pre-arrival form and its review.</summary>
public class StayBookingPrearrivalTests(StubBackEnd stub) : ClientTest(stub)
{
    private const string FormId = "f0000000-0000-4000-8000-000000000001";
    private const string WalkerBooking = "b0000000-0000-4000-8000-000000000001";
    private const string NguyenBooking = "b0000000-0000-4000-8000-000000000002";
    private const string FormsKey = $"GuestForms_{PinGuideId}_{NguyenBooking}";
    private static readonly TimeSpan Wait = TimeSpan.FromSeconds(20);


    [Fact]
    public void A_pin_and_last_name_that_the_stub_holds_load_the_booking_and_open_its_guide()
    {
        AnswerBrowser();
        var page = FindBooking("2002", " Nguyen ");

        page.WaitForAssertion(() => Assert.Contains("Welcome Liam", page.Markup), Wait);
        Assert.Contains("You are booking to stay at Saltbush Cottage", page.Markup);
        Assert.Contains("Arriving in", page.Markup);
        OpenTheGuide(page);

        Assert.Equal(Guid.Parse(NguyenBooking), AppData.BookingInfoDto.BookingRecordId);
    }

    [Fact]
    public void A_wrong_pin_and_last_name_are_told_so_and_load_no_booking()
    {
        AnswerBrowser();
        var snackbar = Render<MudSnackbarProvider>();
        var page = FindBooking("2002", "walker");

        snackbar.WaitForAssertion(() => Assert.Contains("We could not find an active booking for that combination", snackbar.Markup), Wait);
        page.WaitForAssertion(() => Assert.Contains("Retrieve My Booking", page.Markup), Wait);
        Assert.False(AppData.IsBookingLoaded);
    }

    [Fact]
    public void The_guest_link_loads_its_booking_and_opens_the_guide()
    {
        AnswerBrowser("guest-link-device");
        var cipher = StubService<EncryptionService>().Encrypt(WalkerBooking);
        Navigation.NavigateTo($"/{BrandId}/guest?guest={Convert.ToHexString(Encoding.UTF8.GetBytes(cipher))}");

        Render<FendarelStayGuest>(p => p.Add(x => x.BrandId, BrandId));

        WaitForUri($"/{BrandId}/{OpenGuideId}");
        Assert.True(AppData.IsBookingLoaded);
        Assert.Equal(Guid.Parse(WalkerBooking), AppData.BookingInfoDto.BookingRecordId);
    }

    [Fact]
    public void The_form_does_not_leave_step_one_before_its_required_fields_are_validated()
    {
        var form = OpenPrearrivalForm();

        Press(form, "Next");

        Assert.Contains("Number of Guests?", form.Markup);
        Assert.DoesNotContain("Signature pad", form.Markup);
    }

    [Fact]
    public async Task The_completed_form_reaches_the_stub_is_marked_completed_and_waits_for_review()
    {
        var form = OpenPrearrivalForm();
        Assert.Contains("value=\"Liam Nguyen\"", form.Markup);
        form.FindAll("input")[2].Change("liam.nguyen@mail.example");
        form.Find("input[type=time]").Change("16:30");
        await form.InvokeAsync(() => form.FindComponent<MudSelect<string>>().Instance.SelectOption("Car"));
        form.WaitForAssertion(() => Assert.True(form.FindComponent<MudForm>().Instance.IsValid), Wait);

        Press(form, "Next");
        await form.InvokeAsync(() => form.FindComponent<SignaturePad>().Instance.OnStroke("data:image/png;base64,iVBORw0KGgo="));
        Press(form, "Next");
        Assert.DoesNotContain("payment method", form.Markup); // an Airbnb booking shows no card, and no selfie
        Assert.DoesNotContain("selfie", form.Markup);
        form.FindComponent<InputFile>().UploadFiles(InputFileContent.CreateFromBinary([0x89, 0x50, 0x4E, 0x47, 1, 2, 3], "id.png"));
        form.WaitForAssertion(() => Assert.Contains("permanently deleted 2 days after your stay", form.Markup), Wait);
        Press(form, "Next");
        Press(form, "Complete");

        WaitForUri($"/{BrandId}/{PinGuideId}");
        var sent = StubService<GuestForms>().Submitted.Last(s => s.Form.BookingId == Guid.Parse(NguyenBooking));
        Assert.True(sent.AwaitingReview);
        Assert.Equal(new byte[] { 0x89, 0x50, 0x4E, 0x47 }, sent.Form.Signature[..4]);
        Assert.StartsWith($"guest_document_{PinGuideId}_{NguyenBooking}_", sent.Form.IdSource);
        var matrix = JsonConvert.DeserializeObject<List<GuestFormTracking>>(
            StubService<EncryptionService>().Decrypt(StubService<SqlCacheStore>().Get(FormsKey))).Single();
        Assert.True(matrix.FormCompleted);
        Assert.False(matrix.FormViewAuthorized);

        OpenHost();
        WaitForUri($"/{PinGuideId}/reviewpending");
    }

    [Fact]
    public void The_review_page_brings_the_guest_into_the_guide_once_the_form_is_authorised()
    {
        WriteForms(authorised: false);
        OpenGuideWithBooking("/reviewpending");
        WriteForms(authorised: true);

        Render<GuestReviewPending>(p => p.Add(x => x.BrandId, BrandId).Add(x => x.DocumentId, PinGuideId));
        WaitForUri($"/{BrandId}/{PinGuideId}");

        OpenHost();
        WaitForUri($"/{PinGuideId}/h");
    }

    [Theory]
    [InlineData(NguyenBooking, "/prearrival")]
    [InlineData(WalkerBooking, "/h")] // a booking of the brand's other guide is not loaded here
    public void A_device_that_loads_its_booking_on_opening_its_own_guide_is_sent_to_the_unsent_form(string booking, string sentTo)
    {
        StubService<SqlCacheStore>().Set(FormsKey, null);
        AnswerBrowser();
        RecogniseGuest($"device-of-{booking}", booking);

        OpenHostWithPin(sentTo);
        Assert.Equal(booking == NguyenBooking, AppData.IsBookingLoaded);
    }

    private IRenderedComponent<FendarelStayPms> FindBooking(string pin, string lastName)
    {
        var page = Render<FendarelStayPms>(p => p.Add(x => x.BrandId, BrandId));
        page.WaitForAssertion(() => Assert.Equal(2, page.FindAll("input").Count), Wait);
        page.FindAll("input")[0].Input(pin);
        page.FindAll("input")[1].Input(lastName);
        page.Find("button").Click();
        return page;
    }

    private void OpenTheGuide(IRenderedComponent<FendarelStayPms> page) => page.WaitForAssertion(() =>
    {
        page.FindAll("button").Single(b => b.TextContent.Contains("View Saltbush Cottage")).Click();
        Assert.EndsWith($"/{BrandId}/{PinGuideId}", Navigation.Uri);
    }, Wait);

    /// <summary>Nguyen's booking found on /pms, its PIN guide opened and its PIN typed, until the host sends the guest on.</summary>
    private void OpenGuideWithBooking(string sentTo)
    {
        AnswerBrowser();
        var page = FindBooking("2002", "nguyen");
        OpenTheGuide(page);
        OpenHostWithPin(sentTo);
    }

    /// <summary>The PIN guide's host opened and its PIN typed, until the host sends the guest on.</summary>
    private void OpenHostWithPin(string sentTo)
    {
        var dialogs = Render<MudDialogProvider>();
        OpenHost();
        dialogs.WaitForElement("input[type=password]", Wait).Input("4321");
        dialogs.Find("input[type=password]").KeyUp();
        WaitForUri($"/{PinGuideId}{sentTo}");
    }

    /// <summary>The form of a booking that has sent none yet.</summary>
    private IRenderedComponent<GuestPrearrivalForm> OpenPrearrivalForm()
    {
        StubService<SqlCacheStore>().Set(FormsKey, null);
        OpenGuideWithBooking("/prearrival");
        Render<MudPopoverProvider>();
        var form = Render<GuestPrearrivalForm>(p => p.Add(x => x.BrandId, BrandId).Add(x => x.DocumentId, PinGuideId));
        form.WaitForAssertion(() => Assert.Contains("Number of Guests?", form.Markup), Wait);
        return form;
    }

    private void OpenHost() => Render<FendarelStay>(p => p.Add(x => x.BrandId, BrandId).Add(x => x.DocumentId, PinGuideId));

    // a navigation renders nothing that a WaitFor would see
    private void WaitForUri(string end) =>
        Assert.True(SpinWait.SpinUntil(() => Navigation.Uri.EndsWith(end), Wait), $"{Navigation.Uri} does not end with {end}");

    private void WriteForms(bool authorised)
    {
        var forms = new List<GuestFormTracking>
        {
            new()
            {
                GuestFormType = GuestFormType.PreArrival, DocumentId = Guid.Parse(PinGuideId), BookingId = Guid.Parse(NguyenBooking),
                FormId = Guid.Parse(FormId), FormCompleted = true, FormViewAuthorized = authorised, PrimaryGuestFingerprint = "test-fingerprint"
            }
        };
        StubService<SqlCacheStore>().Set(FormsKey, StubService<EncryptionService>().Encrypt(JsonConvert.SerializeObject(forms)));
    }
}
