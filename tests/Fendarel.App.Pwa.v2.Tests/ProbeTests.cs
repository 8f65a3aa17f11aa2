using Bunit;
using Fendarel.App.Pwa.v2.Client.Pages;
using Fendarel.App.Pwa.v2.Shared.Classes.ODocs.EventLogs;

namespace Fendarel.App.Pwa.v2.Tests;

public class ProbeTests : ClientTest
{
    public ProbeTests(StubBackEnd stub) : base(stub)
    {
    }

    [Fact]
    public void Probe_shows_the_address_that_the_browser_reports()
    {
        JSInterop.Setup<IPInfoDto>("GetClientAddress").SetResult(new IPInfoDto { IP = "198.51.100.23", Country = "Australia", Region = "Victoria" });

        var cut = Render<Probe>();

        cut.WaitForAssertion(() =>
        {
            Assert.Contains("198.51.100.23", cut.Markup);
            Assert.Contains("Australia", cut.Markup);
            Assert.Contains("Victoria", cut.Markup);
        });
    }
}
