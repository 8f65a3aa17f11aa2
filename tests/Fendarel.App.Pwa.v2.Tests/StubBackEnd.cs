using AngleSharp.Dom;
using Bunit;
using Fendarel.App.Pwa.v2.Client;
using Fendarel.App.Pwa.v2.Client.Pages.Stay;
using Fendarel.App.Pwa.v2.Client.Services;
using Fendarel.App.Pwa.v2.Shared.Classes.ODocs.EventLogs;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Http.Connections;
using Microsoft.AspNetCore.Mvc.Testing;
using Microsoft.AspNetCore.SignalR.Client;
using Microsoft.Extensions.DependencyInjection;

namespace Fendarel.App.Pwa.v2.Tests;

/// <summary>The stub back end, started in-process once for the tests of the collection.</summary>
public class StubBackEnd : WebApplicationFactory<Program>
{
}

/// <summary>
/// All tests in the "stub" collection share one StubBackEnd instance and run one after another,
/// never in parallel.
/// </summary>
[CollectionDefinition("stub")]
public class StubCollection : ICollectionFixture<StubBackEnd>
{
}

/// <summary>A bUnit context with the services that Program.cs registers, its HttpClient on the stub back end.</summary>
[Collection("stub")]
public abstract class ClientTest : BunitContext, IAsyncLifetime
{
    public const string BrandId = "3f6c2a9e-8b1d-4e7a-9c35-1a2b3c4d5e01";
    public const string OpenGuideId = "6a1d0c4e-2f3b-4a5c-8d9e-0f1a2b3c4d01";
    public const string PinGuideId = "6a1d0c4e-2f3b-4a5c-8d9e-0f1a2b3c4d02";

    protected ClientTest(StubBackEnd stub)
    {
        Stub = stub;
        // Every HttpClient the client asks for comes from the stub, so its calls stay in-process.
        Services.AddFendarelClient(() => stub.CreateClient());
        // Loose mode returns defaults for JS calls that aren't set up, instead of throwing.
        JSInterop.Mode = JSRuntimeMode.Loose;
    }

    protected StubBackEnd Stub { get; }

    public Task InitializeAsync() => Task.CompletedTask;

    // MudBlazor's services can only be disposed asynchronously.
    Task IAsyncLifetime.DisposeAsync() => DisposeAsync().AsTask();

    protected NavigationManager Navigation => Services.GetRequiredService<NavigationManager>();

    protected AppData AppData => Services.GetRequiredService<AppData>();

    /// <summary>The stub's own service, e.g. its outbox or sinks.</summary>
    protected T StubService<T>() => Stub.Services.GetRequiredService<T>();

    /// <summary>Answers the browser-side calls as an online browser does.</summary>
    protected void AnswerBrowser(string fingerprint = "test-fingerprint")
    {
        JSInterop.Setup<bool>("SetFendarelDotnetInstance", _ => true).SetResult(true);
        JSInterop.Setup<IPInfoDto>("GetClientAddress").SetResult(new IPInfoDto { IP = "127.0.0.1", City = "Melbourne", Region = "Victoria", Country = "AU" });
        JSInterop.Setup<object>("GetClientFingerprint", _ => true).SetResult(fingerprint);
    }

    /// <summary>Clicks the button with this text once it is enabled, on the current render of a page that may still be rendering.</summary>
    protected static void Press<T>(IRenderedComponent<T> cut, string text)
        where T : IComponent
    {
        // Waits up to 10 seconds for the button to be enabled; it is looked up again for the click
        // because a render may have replaced the element.
        cut.WaitForAssertion(() => Assert.False(Button(cut, text).HasAttribute("disabled")), TimeSpan.FromSeconds(10));
        cut.InvokeAsync(() => Button(cut, text).Click()).GetAwaiter().GetResult();
    }

    protected static IElement Button<T>(IRenderedComponent<T> cut, string text)
        where T : IComponent =>
        cut.FindAll("button").First(b => string.Equals(b.TextContent.Trim(), text, StringComparison.OrdinalIgnoreCase));

    /// <summary>Opens the open stay guide as a guest does, through its host page, until the host sends the guest on.</summary>
    protected IRenderedComponent<FendarelStay> OpenStayGuide()
    {
        AnswerBrowser();
        var start = Navigation.Uri;
        var host = Render<FendarelStay>(parameters => parameters
            .Add(p => p.BrandId, BrandId)
            .Add(p => p.DocumentId, OpenGuideId));
        // The host has sent the guest on once the URI changes; if it never does, this fails after
        // 10 seconds.
        host.WaitForAssertion(() => Assert.NotEqual(start, Navigation.Uri), TimeSpan.FromSeconds(10));
        return host;
    }

    /// <summary>A started connection to a hub of the in-process stub (a client-built one would dial the app's own address).</summary>
    protected async Task<HubConnection> StubHub(string path)
    {
        var hub = new HubConnectionBuilder()
            .WithUrl(new Uri(Stub.Server.BaseAddress, path), o => { o.Transports = HttpTransportType.LongPolling; o.HttpMessageHandlerFactory = _ => Stub.Server.CreateHandler(); })
            .Build();
        await hub.StartAsync();
        return hub;
    }

    /// <summary>The browser keeps this fingerprint, which the stub knows as the guest of the booking: the host loads the booking when the guide opens.</summary>
    protected void RecogniseGuest(string fingerprint, string bookingRecordId)
    {
        // Only the "StayFingerprint" lookup answers with the fingerprint.
        JSInterop.Setup<string>("GetPublishedDocument", i => Equals(i.Arguments[0], "StayFingerprint")).SetResult(fingerprint);
        // The booking id is stored encrypted under the fingerprint's automation key.
        StubService<Fendarel.Api.SqlCacheStore>().Set($"guest_automation_{BrandId}_{fingerprint}", StubService<Fendarel.Api.EncryptionService>().Encrypt(bookingRecordId));
    }
}
