using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.JSInterop;
using MudBlazor;
using Newtonsoft.Json;
using Fendarel.App.Pwa.v2.Shared.Classes.Base;
using Fendarel.App.Pwa.v2.Shared.Classes.ODocs;
using Fendarel.App.Pwa.v2.Shared.Classes.ODocs.EventLogs;
using System.Net.Http.Json;
 
namespace Fendarel.App.Pwa.v2.Client.Pages.Documents
{
    public partial class FendarelEvent : FendarelEventClass
    {
       
    }
}
