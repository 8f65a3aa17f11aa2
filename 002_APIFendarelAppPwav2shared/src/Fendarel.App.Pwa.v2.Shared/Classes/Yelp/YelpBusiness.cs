/*
 * A business search answer is a list of businesses. Each has Yelp's rating as a double, its price
 * level as text, categories by title, coordinates, an address and two phone fields.
 */
namespace Fendarel.App.Pwa.v2.Shared.Classes.Yelp;

/// <summary>
/// The answer of a Yelp business search, in Yelp's own names.
/// </summary>
public class YelpBusiness
{
    public List<Business> businesses { get; set; }
}

public class Business
{
    public string name { get; set; }
    public string image_url { get; set; }
    public bool is_closed { get; set; }
    public string url { get; set; }
    public List<YelpCategory> categories { get; set; }
    public double rating { get; set; }
    public YelpCoordinates coordinates { get; set; }
    public string price { get; set; }
    public YelpLocation location { get; set; }
    /// <summary>
    /// phone holds Yelp's plain number, and display_phone holds the formatted form for showing.
    /// </summary>
    public string phone { get; set; }
    public string display_phone { get; set; }
}

public class YelpCategory
{
    public string title { get; set; }
}

public class YelpCoordinates
{
    public double latitude { get; set; }
    public double longitude { get; set; }
}

/// <summary>
/// YelpLocation is also used by Event in the event-search answer.
/// </summary>
public class YelpLocation
{
    public string address1 { get; set; }
    public string address2 { get; set; }
    public string address3 { get; set; }
    public string city { get; set; }
    public string state { get; set; }
    public string zip_code { get; set; }
}
