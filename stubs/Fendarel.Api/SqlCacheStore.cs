// Stand-in for the Fendarel API's SqlCache (an ASP.NET Core SQL Server distributed cache, table dbo.DistributedCache):
// a key-value store of text with an expiry, held in memory and seeded at start from data/store/<key>.json.
using System.Collections.Concurrent;
using Fendarel.App.Pwa.v2.Shared.Classes.ODocs;
using Newtonsoft.Json;

namespace Fendarel.Api;

public class SqlCacheStore
{
    private readonly ConcurrentDictionary<string, (string Value, DateTime? Expiry)> entries = new();

    /// <summary>Raised after a key is written, with the key and its new value.</summary>
    public event Action<string, string> Changed;

    public string Get(string key)
    {
        if (key != null && entries.TryGetValue(key, out var entry) && (entry.Expiry == null || entry.Expiry > DateTime.UtcNow))
        {
            return entry.Value;
        }

        return null;
    }

    /// <summary>The published guide {id} (PublishedDocument_{id}), or null.</summary>
    public PublicDocumentDto Document(object id)
    {
        var json = Get($"PublishedDocument_{id}");
        return string.IsNullOrEmpty(json) ? null : JsonConvert.DeserializeObject<PublicDocumentDto>(json);
    }

    public void Set(string key, string value, DateTime? expiry = null)
    {
        entries[key] = (value, expiry);
        // The SQL Server distributed cache raises no event on a write; ConciergePublisher relies
        // on this one.
        Changed?.Invoke(key, value);
    }

    public void LoadSeed(string folder)
    {
        foreach (var file in Directory.GetFiles(folder, "*.json"))
        {
            entries[Path.GetFileNameWithoutExtension(file)] = (File.ReadAllText(file), null);
        }
    }
}
