using Fendarel.App.Pwa.v2.Shared.Classes.ODocs.EventLogs;

namespace Fendarel.App.Pwa.v2.Shared.Classes;

/// <summary>
/// The error report that the client posts to api/ErrorLogging.
/// </summary>
public class PwaExceptionMessage
{
    public string Location { get; set; }
    public string Message { get; set; }
    public IPInfoDto IPInfoDto { get; set; }
    public string ClientBrowser { get; set; }
}
