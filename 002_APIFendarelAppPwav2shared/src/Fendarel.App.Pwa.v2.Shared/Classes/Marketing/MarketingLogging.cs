/*
 * Logs one marketing event as an integer type against a banner Guid.
 */
namespace Fendarel.App.Pwa.v2.Shared.Classes.Marketing;

public class MarketingLogging
{
    /// <summary>
    /// 1 = Display
    /// 2 = Click
    /// </summary>
    public int LoggingType { get; set; }
    public Guid BannerId { get; set; }
}
