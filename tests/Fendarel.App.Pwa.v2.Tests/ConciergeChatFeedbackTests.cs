using Bunit;
using Fendarel.Api;
using Fendarel.App.Pwa.v2.Client.Pages.Stay.Components;
using Fendarel.App.Pwa.v2.Client.Shared.Components;
using Fendarel.App.Pwa.v2.Shared.Classes.SignalR;
using Fendarel.App.Pwa.v2.Shared.Collections;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.AspNetCore.SignalR.Client;
using MudBlazor;

namespace Fendarel.App.Pwa.v2.Tests;

/// <summary>Live concierge, chat with the host, guest feedback.</summary>
public class ConciergeChatFeedbackTests : ClientTest
{
    private static readonly TimeSpan Wait = TimeSpan.FromSeconds(10);
    private static readonly Guid SeedBooking = Guid.Parse("b0000000-0000-4000-8000-000000000001");

    public ConciergeChatFeedbackTests(StubBackEnd stub) : base(stub)
    {
    }

    [Fact]
    public void Registration_gives_the_concierge_page_an_itinerary()
    {
        var (dialogs, page, _) = OpenConcierge();

        dialogs.WaitForElement(".mud-dialog", Wait);
        Fill(dialogs, "First name", "Mia");
        Fill(dialogs, "Last name", "Brown");
        Fill(dialogs, "Your email", "mia.brown@mail.example");
        Fill(dialogs, "Your cell number", "0400 000 303");
        dialogs.Find("input[type=checkbox]").Change(true);
        Press(dialogs, "Register");

        page.WaitForAssertion(() =>
        {
            var text = page.Find("main").TextContent;
            Assert.Contains("Your booking reference is", text);
            Assert.True(text.IndexOf("Check-in") < text.IndexOf("Southern Swell Surf School"));
            Assert.True(text.IndexOf("Southern Swell Surf School") < text.IndexOf("Erskine Falls"));
            Assert.True(text.IndexOf("Erskine Falls") < text.IndexOf("Check-out"));
        }, Wait);
        Assert.Contains(StubService<GuestRegistrations>().Registered, r => r.Email == "mia.brown@mail.example");
    }

    [Fact]
    public void An_unknown_booking_code_is_told_and_a_known_one_shows_its_itinerary()
    {
        var (dialogs, page, snackbar) = OpenConcierge();
        dialogs.WaitForElement(".mud-dialog", Wait);
        Press(dialogs, "Cancel");

        EnterBookingCode(dialogs, page, "NOPE99");
        snackbar.WaitForAssertion(() => Assert.Contains("We could not locate that booking ID", snackbar.Markup), Wait);
        Assert.DoesNotContain("Your booking reference is", page.Markup);

        EnterBookingCode(dialogs, page, "otway1");
        page.WaitForAssertion(() =>
        {
            Assert.Contains("Your booking reference is OTWAY1", page.Find("main").TextContent);
            Assert.Contains("Southern Swell Surf School", page.Markup);
        }, Wait);
    }

    [Fact]
    public void Directions_of_an_itinerary_item_open_the_map_at_its_address()
    {
        var (dialogs, page, _) = OpenConcierge();
        dialogs.WaitForElement(".mud-dialog", Wait);
        Press(dialogs, "Cancel");
        EnterBookingCode(dialogs, page, "OTWAY1");
        page.WaitForElement(".mud-timeline-item button", Wait).Click();
        Press(dialogs, "Get Directions");

        OpenStayGuide();

        Assert.EndsWith($"/{BrandId}/{OpenGuideId}/10 Mountjoy Parade, Lorne VIC 3232, Australia/p", Uri.UnescapeDataString(Navigation.Uri));
    }

    [Fact]
    public async Task A_chat_message_reaches_the_chat_store_and_the_booking_messages_are_listed_in_order()
    {
        var chat = StubService<ChatStore>();
        chat.Add(new ChatMessageDto { BookingId = SeedBooking, UserInfo = "Your host", Message = "See you at check-in!", CreatedDate = DateTimeOffset.Now.AddMinutes(-5), CommunicationDirection = CommunicationDirection.Inbound });
        chat.Add(new ChatMessageDto { BookingId = SeedBooking, UserInfo = "Olivia Walker", Message = "Arriving at 3pm.", CreatedDate = DateTimeOffset.Now.AddMinutes(-10), CommunicationDirection = CommunicationDirection.FromClientToSender });
        await using var hub = await StubHub("/StayChatHub");

        var page = OpenChat(hub);
        page.WaitForAssertion(() => Assert.True(page.Markup.IndexOf("Arriving at 3pm.") is >= 0 and var first && first < page.Markup.IndexOf("See you at check-in!")), Wait);
        page.Find("input").Change("Is early check-in possible?");
        Press(page, "Send");

        page.WaitForAssertion(() =>
        {
            var sent = chat.Read(SeedBooking).Last();
            Assert.Equal("Is early check-in possible?", sent.Message);
            Assert.Equal("Olivia Walker", sent.UserInfo);
            Assert.Equal(Guid.Parse(OpenGuideId), sent.GuideId);
        }, Wait);
    }

    [Fact]
    public async Task A_message_from_the_host_appears_in_the_open_chat()
    {
        var chat = StubService<ChatStore>();
        await using var hub = await StubHub("/StayChatHub");
        var page = OpenChat(hub);
        page.WaitForElement("input");

        var message = new ChatMessageDto { BookingId = SeedBooking, UserInfo = "Your host", Message = "The spa is warm now.", CreatedDate = DateTimeOffset.Now, CommunicationDirection = CommunicationDirection.Inbound };
        chat.Add(message);
        await hub.SendAsync("SendChatMessageAsync", message, SeedBooking);

        page.WaitForAssertion(() => Assert.Contains("The spa is warm now.", page.Markup), Wait);
    }

    [Fact]
    public async Task A_visitor_without_a_booking_reads_and_posts_into_no_shared_conversation()
    {
        var chat = StubService<ChatStore>();
        var sharedBooking = Guid.Parse("caa45c9e-3032-4fba-a20f-ea190393ee7f");
        chat.Add(new ChatMessageDto { BookingId = sharedBooking, UserInfo = "Alex Example", Message = "Another visitor's note", CreatedDate = DateTimeOffset.Now, CommunicationDirection = CommunicationDirection.FromClientToSender });
        await using var hub = await StubHub("/StayChatHub");
        OpenStayGuide();
        AppData.BookingInfoDto = null;

        var page = RenderChat(hub);
        page.Find("input").Change("Is anyone there?");
        await page.InvokeAsync(() => Button(page, "Send").ClickAsync(new MouseEventArgs()));

        Assert.Single(chat.Read(sharedBooking));
        Assert.DoesNotContain("Another visitor's note", page.Markup);
    }

    [Fact]
    public async Task A_message_sent_offline_stays_in_the_box_and_reaches_no_store()
    {
        var chat = StubService<ChatStore>();
        await using var hub = await StubHub("/StayChatHub");
        var page = OpenChat(hub);
        page.WaitForElement("input");
        var sent = chat.Read(SeedBooking).Count;
        AppData.IsOnline = false;

        page.Find("input").Change("Sent while offline");
        await page.InvokeAsync(() => Button(page, "Send").ClickAsync(new MouseEventArgs()));

        Assert.Equal(sent, chat.Read(SeedBooking).Count);
        Assert.Equal("Sent while offline", page.Find("input").GetAttribute("value"));
    }

    /// <summary>The chat page of the seed booking's device, on this hub connection.</summary>
    private IRenderedComponent<CascadingValue<HubConnection>> OpenChat(HubConnection hub)
    {
        RecogniseGuest("chat-device", SeedBooking.ToString());
        OpenStayGuide();
        return RenderChat(hub);
    }

    /// <summary>The chat page of the open guide, on this hub connection.</summary>
    private IRenderedComponent<CascadingValue<HubConnection>> RenderChat(HubConnection hub)
    {
        return Render<CascadingValue<HubConnection>>(p => p
            .Add(c => c.Value, hub)
            .AddChildContent<StayChat>(c => c.Add(x => x.BrandId, BrandId).Add(x => x.DocumentId, OpenGuideId)));
    }

    [Fact]
    public void The_feedback_dialog_posts_the_chosen_rating_and_closes()
    {
        OpenStayGuide();
        var dialogs = Render<MudDialogProvider>();
        AppData.OpenDrawer = true;
        var drawer = Render<SlideInDrawer>(p => p.Add(d => d.documentName, "Driftwood House"));

        drawer.FindAll(".mud-nav-link").First(l => l.TextContent.Trim() == "Rate our app").Click();
        dialogs.WaitForElement(".mud-rating-item", Wait);
        dialogs.FindAll(".mud-rating-item")[1].Click();
        dialogs.Find("textarea").Change("The beach map was handy.");
        Press(dialogs, "Send");

        dialogs.WaitForAssertion(() => Assert.Empty(dialogs.FindAll(".mud-dialog")), Wait);
        var (sqlCacheId, rating) = StubService<Sinks>().Feedback.Last(f => f.Rating.RatingComment == "The beach map was handy.");
        Assert.Equal(2, rating.Rating);
        Assert.Equal(Guid.Parse(OpenGuideId), rating.ProjectId);
        Assert.Equal(Guid.Parse("3f6c2a9e-8b1d-4e7a-9c35-1a2b3c4d5e03"), sqlCacheId);
    }

    private (IRenderedComponent<MudDialogProvider>, IRenderedComponent<StayConcierge>, IRenderedComponent<MudSnackbarProvider>) OpenConcierge()
    {
        OpenStayGuide();
        Render<MudPopoverProvider>();
        var dialogs = Render<MudDialogProvider>();
        var snackbar = Render<MudSnackbarProvider>();
        var page = Render<StayConcierge>(p => p.Add(c => c.BrandId, BrandId).Add(c => c.DocumentId, OpenGuideId));
        return (dialogs, page, snackbar);
    }

    private static void EnterBookingCode(IRenderedComponent<MudDialogProvider> dialogs, IRenderedComponent<StayConcierge> page, string code)
    {
        page.WaitForElement(".mud-link", Wait).Click();
        dialogs.WaitForElement(".mud-dialog", Wait);
        Fill(dialogs, "Your booking code", code);
        dialogs.Find("input[type=checkbox]").Change(true);
        Press(dialogs, "Validate");
    }

    private static void Fill<T>(IRenderedComponent<T> cut, string label, string value)
        where T : IComponent =>
        cut.FindAll(".mud-input-control").First(c => c.QuerySelector("label")?.TextContent.StartsWith(label) == true).QuerySelector("input").Change(value);
}
