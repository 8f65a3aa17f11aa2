/*
 * Groups seven URL strings, one each for document, info, map, places, weather, social and booking.
 * None is initialised, so an unset one reads null.
 */
namespace Fendarel.App.Pwa.v2.Shared.Classes.ODocs.Map;

public class GuideInfoDto
{
    public string DocumentProfileUrl { get; set; }         
    public string InfoProfileUrl { get; set; }             
    public string MapProfileUrl { get; set; }              
    public string PlacesProfileUrl { get; set; }           
    public string WeatherProfileUrl { get; set; }          
    public string SocialProfileUrl { get; set; }           
    public string BookingProfileUrl { get; set; }          
}
