// Stands in for BrowserInfo of the package PSC.Blazor.Components.BrowserDetect (not served here): what BrowserDetect found.
namespace PSC.Blazor.Components.BrowserDetect;

public class BrowserInfo
{
    public string BrowserName { get; set; }
    public string DeviceType { get; set; }
    public bool? IsAndroid { get; set; }
    public bool? IsDesktop { get; set; }
    public string OSName { get; set; }
    public string TimeZone { get; set; }
}
