namespace Fendarel.App.Pwa.v2.Shared.Classes.Yelp;

/// <summary>
/// The answer of a Yelp event search, in Yelp's own names.
/// </summary>
public class YelpEvent
{
    public List<Event> events { get; set; }
}

public class Event
{
    public string name { get; set; }
    public string description { get; set; }
    public string category { get; set; }
    public string image_url { get; set; }
    public string event_site_url { get; set; }
    public bool is_free { get; set; }
    public YelpLocation location { get; set; }
}
