/*
 * The shapes of a places search answer, in its JSON names: each Result pairs a point of interest
 * with its address, a position and a distance.
 */
namespace Fendarel.App.Pwa.v2.Shared.Classes.Places;

public class Summary
{
}

public class Result
{
    public Poi poi { get; set; }
    public Address address { get; set; }
    public Position position { get; set; }
    public float dist { get; set; }
}

public class Poi
{
    public string name { get; set; }
    public string phone { get; set; }
    public string url { get; set; }
}

public class Address
{
    public string freeformAddress { get; set; }
}
