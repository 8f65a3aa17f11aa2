using Bunit;
using Fendarel.App.Pwa.v2.Client.Pages;
using Fendarel.App.Pwa.v2.Shared.Classes.ODocs.EventLogs;
using Newtonsoft.Json;

namespace Fendarel.App.Pwa.v2.Tests;

public class ProbeTests : ClientTest
{
    public ProbeTests(StubBackEnd stub) : base(stub)
    {
    }

    [Fact]
    public async Task Probe_shows_the_address_that_the_stub_answers_the_browser()
    {
        // The browser's GetClientAddress asks the stub's api/ClientAddress (an in-process caller counts as loopback).
        var answer = JsonConvert.DeserializeObject<IPInfoDto>(await Stub.CreateClient().GetStringAsync("api/ClientAddress"));
        // The browser call returns whatever the stub answered, so the expected paragraphs follow
        // the stub's own lookup rather than a fixed address.
        JSInterop.Setup<IPInfoDto>("GetClientAddress").SetResult(answer);

        var cut = Render<Probe>();

        // The page fills its paragraphs after an async interop call, so the assertion is retried.
        cut.WaitForAssertion(() => Assert.Equal(["127.0.0.1", "AU", "Victoria"], cut.FindAll("p").Select(p => p.TextContent)));
    }
}
