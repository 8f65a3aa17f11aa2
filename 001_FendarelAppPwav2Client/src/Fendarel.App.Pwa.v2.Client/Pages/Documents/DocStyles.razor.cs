using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using MudBlazor;
using Newtonsoft.Json;
using Fendarel.App.Pwa.v2.Shared.Classes.Base;
using Fendarel.App.Pwa.v2.Shared.Classes.ODocs;
using System.Net.Http.Json;

namespace Fendarel.App.Pwa.v2.Client.Pages.Documents
{
    public partial class DocStyles : ComponentBase
    {
    }
}
