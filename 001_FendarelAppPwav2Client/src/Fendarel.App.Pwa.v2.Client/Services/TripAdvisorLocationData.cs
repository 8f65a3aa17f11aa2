namespace Fendarel.App.Pwa.v2.Client.Services
{
    /// <summary>
    /// One restaurant or attraction of a TripAdvisor location answer (RecordCount.restaurants), in its JSON names.
    /// </summary>
    public class TripAdvisorLocationData
    {
        public string name { get; set; }

        public string latitude { get; set; }

        public string longitude { get; set; }

        public string timezone { get; set; }

        public string email { get; set; }

        public string phone { get; set; }

        public string website { get; set; }

        public string price_level { get; set; }

        public string rating_image_url { get; set; }

        public TripAdvisorAddress address_obj { get; set; }

        public TripAdvisorRestaurantOperatingHours hours { get; set; }

        public List<TripAdvisorRestaurantCuisine> cuisine { get; set; }

        public List<TripAdvisorPhotos> images { get; set; }

    }

    public class TripAdvisorAddress
    {
        public string address_string { get; set; }

    }

    /// <summary>
    /// The former shape of RecordCount.data, kept for the obsolete member.
    /// </summary>
    public class RestaurantData
    {
    }

}
