// Stand-in for the local events calendar that Atlas (the chamber's CRM) and Yelp hold: data/events.json,
// each event on a day counted from today so that the list never goes stale.
using System.Globalization;

namespace Fendarel.Api;

public class LocalEvent
{
    public int Id { get; set; }
    public string Name { get; set; }
    public string Descr { get; set; }

    /// <summary>A Yelp event category: music, festivals-fairs, nightlife, charities, food-and-drink.</summary>
    public string Category { get; set; }

    /// <summary>Days from today.</summary>
    public int Day { get; set; }
    public string Start { get; set; }
    public string End { get; set; }

    /// <summary>The name of a place in data/places.json.</summary>
    public string Venue { get; set; }
    public bool Free { get; set; }
    public string Image { get; set; }
    public string Url { get; set; }

    public DateTime Date => DateTime.Today.AddDays(Day);

    public DateTime StartsAt => Date + TimeSpan.Parse(Start, CultureInfo.InvariantCulture);

    public DateTime EndsAt => Date + TimeSpan.Parse(End, CultureInfo.InvariantCulture);
}

public class EventBook
{
    public Guid SubsidiaryId { get; set; }
    public int PageSize { get; set; }
    public List<LocalEvent> Events { get; set; } = new();

    public static EventBook Load() => StayData.Read<EventBook>("events.json");

    /// <summary>The events of today and later, soonest first.</summary>
    public List<LocalEvent> Coming() => Events.Where(e => e.Date >= DateTime.Today).OrderBy(e => e.StartsAt).ToList();

    /// <summary>The coming events of the subsidiary; none for another.</summary>
    public List<LocalEvent> Coming(Guid subsidiaryId) => SubsidiaryId == subsidiaryId ? Coming() : new List<LocalEvent>();
}
