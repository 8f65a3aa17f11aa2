using Fendarel.App.Pwa.v2.Client.Pages.Documents;
using Fendarel.App.Pwa.v2.Client.Pages.Gallery.Showcase;
using Fendarel.App.Pwa.v2.Client.Shared;
using Fendarel.App.Pwa.v2.Shared.Classes.ODocs;
using Fendarel.App.Pwa.v2.Shared.Collections;
using Fendarel.App.Pwa.v2.Shared.Helpers;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.SignalR.Client;
using Fendarel.App.Pwa.v2.Client.Shared;
using Microsoft.JSInterop;
using System.Net.Http.Json;
using Microsoft.AspNetCore.WebUtilities;

namespace Fendarel.App.Pwa.v2.Client.Pages.Gallery;

[AllowAnonymous]
[Route("/gallery/showcase/{DocumentId}")]
[Route("/gallery/showcase/{DocumentId}/{PageId}/preview/{PreviewCode}")]
[Layout(typeof(GalleryLayout))]
public partial class FendarelGallery : FendarelGalleryClass
{
}
