// Stands in for the BrowserDetect component of the package PSC.Blazor.Components.BrowserDetect (not served here):
// once rendered it reads the browser's user agent and IANA time zone through wwwroot/browserDetect.js, parses the
// user agent with UAParser and raises BrowserInfoChanged. Without an answer from JS it reports an empty user agent and UTC.
using Microsoft.AspNetCore.Components;
using Microsoft.JSInterop;
using UAParser;

namespace PSC.Blazor.Components.BrowserDetect;

public class BrowserDetect : ComponentBase
{
    private static readonly string[] MobileSystems = ["Android", "iOS", "Windows Phone", "BlackBerry OS", "KaiOS", "Firefox OS", "Tizen"];
    private static readonly Lazy<Parser> UserAgentParser = new(() => Parser.GetDefault());

    [Inject] private IJSRuntime JS { get; set; }

    [Parameter] public BrowserInfo BrowserInfo { get; set; }
    [Parameter] public EventCallback<BrowserInfo> BrowserInfoChanged { get; set; }

    protected override async Task OnAfterRenderAsync(bool firstRender)
    {
        if (!firstRender)
            return;

        string[] found = null;
        try
        {
            await using var module = await JS.InvokeAsync<IJSObjectReference>("import", "./_content/Fendarel.Stubs.Packages/browserDetect.js");
            if (module != null)
                found = await module.InvokeAsync<string[]>("browserInfo");
        }
        catch (JSException)
        {
        }

        BrowserInfo = Detect(found?.ElementAtOrDefault(0) ?? "", found?.ElementAtOrDefault(1) ?? "UTC");
        await BrowserInfoChanged.InvokeAsync(BrowserInfo);
    }

    private static BrowserInfo Detect(string userAgent, string timeZone)
    {
        var client = UserAgentParser.Value.Parse(userAgent);
        var isDesktop = !MobileSystems.Contains(client.OS.Family) && client.Device.Family is "Other" or "Mac";
        return new BrowserInfo
        {
            BrowserName = client.UA.Family,
            DeviceType = isDesktop ? "Desktop" : client.Device.Family,
            IsAndroid = client.OS.Family == "Android",
            IsDesktop = isDesktop,
            OSName = client.OS.Family,
            TimeZone = timeZone
        };
    }
}
