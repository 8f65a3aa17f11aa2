/*
 * Shapes for an Azure Maps address search reply: a list of results, each with a type, id, score,
 * address and lat/lon position, and a base class that supplies a Guid Id.
 */
namespace Fendarel.App.Pwa.v2.Shared.Classes.Base
{
    public class AzureMapSearchAddress
    {
        public IList<QueryResult> results { get; set; }
    }

    public class QueryResult
    {
        public string type { get; set; }
        public string id { get; set; }
        public double score { get; set; }
        public AzureMapAddressDto address { get; set; }
        public SearchPosition position { get; set; }
    }

    public class SearchPosition
    {
        public double lat { get; set; }
        public double lon { get; set; }
    }

    public class BaseDto
    {
        public Guid Id { get; set; }
    }
}
