/*
 * Wraps a list of marketing Guids; the list is not created, so it stays null until assigned.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using Fendarel.App.Pwa.v2.Shared.Classes.Base;

namespace Fendarel.App.Pwa.v2.Shared.Classes.Marketing;

public class MarketingDto
{
    public List<MarketingStorageDto> MarketingStorageDtos { get; set; }
}

public class MarketingStorageDto
{ 
    public Guid MarketingId { get; set; }
}
