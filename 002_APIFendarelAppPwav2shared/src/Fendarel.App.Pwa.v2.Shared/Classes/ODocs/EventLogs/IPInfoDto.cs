/*
 * Maps an IP lookup reply onto typed fields through Newtonsoft JsonProperty names. Without the
 * attribute, the key country_name would not bind to CountryName.
 */
using Newtonsoft.Json;

namespace Fendarel.App.Pwa.v2.Shared.Classes.ODocs.EventLogs;

public class IPInfoDto
{
    [JsonProperty(PropertyName = "ip")]
    public string IP { get; set; }
    
    [JsonProperty(PropertyName = "city")] 
    public string City { get; set; }

    [JsonProperty(PropertyName = "region")]
    public string Region { get; set; }

    [JsonProperty(PropertyName = "country")]
    public string Country { get; set; }

    [JsonProperty(PropertyName = "country_name")]
    public string CountryName {get; set; }
}
