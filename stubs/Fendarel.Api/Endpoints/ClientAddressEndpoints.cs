// Stand-in for an IP-geolocation service (asked by the browser's GetClientAddress): the caller's address is looked up
// in the range table data/ipranges.json (loopback, private and documentation ranges).
using System.Net;
using Fendarel.App.Pwa.v2.Shared.Classes.ODocs.EventLogs;
using Newtonsoft.Json;

namespace Fendarel.Api.Endpoints;

public static class ClientAddressEndpoints
{
    private class IpRange : IPInfoDto
    {
        [JsonProperty(PropertyName = "range")]
        public string Range { get; set; }
    }

    public static void MapClientAddressEndpoints(this WebApplication app)
    {
        var ranges = JsonConvert.DeserializeObject<List<IpRange>>(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "data", "ipranges.json")))
            .Select(range => (Network: IPNetwork.Parse(range.Range), Place: range))
            .ToList();

        // Answer: IPInfoDto {ip, city, region, country, country_name}; only the ip when the address is in no range.
        // An in-process caller (no remote address) counts as loopback.
        app.MapGet("api/ClientAddress", (HttpContext context) =>
        {
            var address = context.Connection.RemoteIpAddress ?? IPAddress.Loopback;
            if (address.IsIPv4MappedToIPv6)
            {
                address = address.MapToIPv4();
            }

            var place = ranges.FirstOrDefault(range => range.Network.Contains(address)).Place;
            var info = new IPInfoDto { IP = address.ToString(), City = place?.City, Region = place?.Region, Country = place?.Country, CountryName = place?.CountryName };
            return StayData.Json(info);
        });
    }
}
