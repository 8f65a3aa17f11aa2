// Stand-in for Atlas, the chamber of commerce CRM behind the Fendarel API: the subsidiary's event list and the member
// directory, from data/events.json, data/members.json and the store's atlas_active_categories_{subsidiaryId}.
using Fendarel.App.Pwa.v2.Shared.Classes.Atlas;
using Fendarel.App.Pwa.v2.Shared.Classes.Events;
using Newtonsoft.Json;

namespace Fendarel.Api.Endpoints;

public static class AtlasEndpoints
{
    public static void MapAtlasEndpoints(this WebApplication app)
    {
        var directory = StayData.Read<List<Member>>("members.json");

        // Answer: the coming events of the subsidiary as EventObjectDto (banner image and ticket address); [] for another subsidiary.
        app.MapGet("api/Event/Read/Subsidiary/{subsidiaryId:guid}/{documentId}", (Guid subsidiaryId, EventBook book) =>
        {
            var events = book.Coming(subsidiaryId);
            return StayData.Json(events.Select(e => new EventObjectDto { Image_url = e.Image, Ticket_url = e.Url ?? string.Empty }));
        });

        // Answer: AtlasEventsDto, page {page} (from 1) of the subsidiary's coming events, PageSize a page.
        app.MapGet("api/Events/Read/{sqlCacheId}/{subsidiaryId:guid}/{documentId}/{page:int}", (Guid subsidiaryId, int page, EventBook book, PlaceBook places) =>
        {
            var events = book.Coming(subsidiaryId);
            var size = Math.Max(1, book.PageSize);
            var result = events.Skip((Math.Max(1, page) - 1) * size).Take(size).Select(e =>
            {
                var venue = places.Find(e.Venue);
                return new AtlasEventDto
                {
                    EventId = e.Id,
                    EventName = e.Name,
                    EventType = e.Category,
                    Descr = e.Descr,
                    ShortDescr = e.Descr,
                    StartDate = e.StartsAt,
                    EndDate = e.EndsAt,
                    StartTime = e.StartsAt.ToString("h:mm tt"),
                    EndTime = e.EndsAt.ToString("h:mm tt"),
                    StartDateTimeUtc = e.StartsAt.ToUniversalTime(),
                    EndDateTimeUtc = e.EndsAt.ToUniversalTime(),
                    Venue = e.Venue,
                    Location = venue == null ? e.Venue : places.Address(venue),
                    Address1 = venue?.Street,
                    City = venue?.Town,
                    State = places.State,
                    Zip = venue?.Zip,
                    Phone = venue?.Phone,
                    Email = venue?.Email,
                    ImageUrl = e.Image,
                    SpecialRegistrationUrl = e.Free ? null : e.Url,
                    IsPublic = true
                };
            }).ToList();

            return StayData.Json(new AtlasEventsDto { Result = result, TotalCount = events.Count, TotalPages = (events.Count + size - 1) / size });
        });

        // {category}: a category name (or id) of atlas_active_categories_{subsidiaryId}. Answer: its members as AtlasCombinedResultDto; [] when unknown.
        app.MapGet("api/AtlasCrm/listings/{sqlCacheId}/{subsidiaryId:guid}/{category}/{page:int}", (Guid subsidiaryId, string category, SqlCacheStore store, PlaceBook places) =>
        {
            var categories = JsonConvert.DeserializeObject<List<AtlasCategory>>(store.Get($"atlas_active_categories_{subsidiaryId}") ?? "[]");
            var found = categories.FirstOrDefault(c => string.Equals(c.Category, category, StringComparison.OrdinalIgnoreCase) || c.CategoryID.ToString() == category);
            var members = found == null ? new List<Member>() : directory.Where(m => m.Category == found.Category).ToList();

            return StayData.Json(members.OrderBy(m => m.OrgName).Select(m =>
            {
                var place = places.Find(m.Place);
                return new AtlasCombinedResultDto
                {
                    ListingID = m.ListingId,
                    ProfileID = m.ProfileId,
                    CategoryID = found.CategoryID,
                    AtlasListingDto = new AtlasListingDto
                    {
                        ListingID = m.ListingId,
                        ProfileID = m.ProfileId,
                        CategoryID = found.CategoryID,
                        DisplayName = m.OrgName,
                        Email = m.Email,
                        Phone = m.Phone,
                        Active = true,
                        WebListing = true,
                        Address1 = place?.Street,
                        City = place?.Town,
                        State = places.State,
                        Zip = place?.Zip,
                        Latitude = place?.Lat.ToString(System.Globalization.CultureInfo.InvariantCulture),
                        Longitude = place?.Lon.ToString(System.Globalization.CultureInfo.InvariantCulture),
                        CategorySubCategory = found.Category
                    },
                    AtlasProfileDto = new AtlasProfileDto
                    {
                        OrgName = m.OrgName,
                        FirstName = m.FirstName,
                        LastName = m.LastName,
                        Email = m.Email,
                        WorkPhone = m.Phone,
                        Address1 = place?.Street,
                        City = place?.Town,
                        County = places.State,
                        Zip = place?.Zip
                    }
                };
            }));
        });
    }

    private class AtlasCategory
    {
        public int CategoryID { get; set; }
        public string Category { get; set; }
    }

    private class Member
    {
        public int ListingId { get; set; }
        public int ProfileId { get; set; }
        public string Category { get; set; }
        public string OrgName { get; set; }
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public string Email { get; set; }
        public string Phone { get; set; }
        public string Place { get; set; }
    }
}
