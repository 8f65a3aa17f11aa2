// Stand-in for the Fendarel API's own data behind the guides: the files under data/ (places, events, members,
// templates, forms, bookings, the Stripe catalogue) and the services that answer from them. AddStayData seeds the store,
// publishes its documents, writes the bookings and itineraries into the store and registers the services.
using Newtonsoft.Json;

namespace Fendarel.Api;

public static class StayData
{
    public static string Folder => Path.Combine(AppContext.BaseDirectory, "data");

    public static T Read<T>(string file)
    {
        return JsonConvert.DeserializeObject<T>(File.ReadAllText(Path.Combine(Folder, file)));
    }

    /// <summary>An answer in the JSON names that the client's Newtonsoft reads back.</summary>
    public static IResult Json(object value)
    {
        return Results.Content(JsonConvert.SerializeObject(value), "application/json");
    }

    /// <summary>The body of a double-encoded DTO (a JSON string whose content is the DTO's JSON), or null.</summary>
    public static T Decode<T>(string body) where T : class
    {
        try
        {
            return string.IsNullOrEmpty(body) ? null : JsonConvert.DeserializeObject<T>(body);
        }
        catch (JsonException)
        {
            return null;
        }
    }

    public static IServiceCollection AddStayData(this IServiceCollection services, SqlCacheStore store)
    {
        var seed = Path.Combine(Folder, "store");
        if (Directory.Exists(seed))
        {
            store.LoadSeed(seed);
            Publisher.Publish(store, seed);
        }

        var places = PlaceBook.Load();
        var ownerRez = new OwnerRez(store);
        services.AddSingleton(places);
        services.AddSingleton(EventBook.Load());
        services.AddSingleton(ownerRez);
        services.AddSingleton(new GuestRegistrations(store, places, ownerRez));
        services.AddSingleton<StripeBilling>();
        services.AddSingleton<GuestForms>();
        return services;
    }
}
