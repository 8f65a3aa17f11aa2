/*
 * Entry component for the club routes, which carry a document id plus an optional page, chapter,
 * preview code, or viewer name and email. Its render tree first mounts BrowserDetect, two-way
 * bound to AppData.BrowserInfo. It then shows one screen based on state kept by the
 * FendarelClubClass base: a loader while loading, NoDocument on a failed load, ChallengeScreen
 * until both security and challenge checks pass, and a loader otherwise.
 */
using DialogResult = MudBlazor.DialogResult;
using System.Web;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.CompilerServices;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.SignalR.Client;
using Microsoft.AspNetCore.WebUtilities;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Primitives;
using Microsoft.JSInterop;
using MudBlazor;
using Newtonsoft.Json;
using Fendarel.App.Pwa.v2.Client.Pages.Common;
using Fendarel.App.Pwa.v2.Client.Services;
using Fendarel.App.Pwa.v2.Client.Shared;
using Fendarel.App.Pwa.v2.Shared.Classes;
using Fendarel.App.Pwa.v2.Shared.Classes.Base;
using Fendarel.App.Pwa.v2.Shared.Collections;
using PSC.Blazor.Components.BrowserDetect;
using Stripe;
using Action = System.Action;

namespace Fendarel.App.Pwa.v2.Client.Pages.CountryClub;

[Route("/club/information/{DocumentId}")]
[Route("/club/information/{DocumentId}/{PageId}")]
[Route("/club/information/{DocumentId}/{PageId}/{ChapterId}")]
[Route("/club/information/{DocumentId}/{PageId}/preview/{PreviewCode}")]
[Route("/club/information/{DocumentId}/{ViewerName}/{ViewerEmail}/{PageId}")]
[Route("/club/{DocumentId}")]
[Route("/club/{DocumentId}/{PageId}")]
[Route("/club/{DocumentId}/{PageId}/preview/{PreviewCode}")]
[AllowAnonymous]
[Layout(typeof(FendarelStayLayout))]
public class FendarelClub : FendarelClubClass
{
    protected override void BuildRenderTree(RenderTreeBuilder __builder)
    {
        __builder.OpenComponent<BrowserDetect>(0);
        __builder.AddAttribute(1, "BrowserInfo", AppData.BrowserInfo);
        // The inferred callback stores each value BrowserDetect reports into AppData.BrowserInfo,
        // so the detected browser is kept on shared state rather than on this component.
        __builder.AddAttribute(2, "BrowserInfoChanged", EventCallback.Factory.Create<BrowserInfo>(this, RuntimeHelpers.CreateInferredEventCallback(this, (__value) => AppData.BrowserInfo = __value, AppData.BrowserInfo)));
        __builder.CloseComponent();
        // The branches are checked in order, so a load failure shows before any challenge, and the
        // challenge shows before the final loader.
        if (IsLoading)
        {
            __builder.OpenComponent<PageLoader>(3);
            __builder.CloseComponent();
        }
        else if (FailedToLoad)
        {
            __builder.OpenComponent<NoDocument>(4);
            __builder.CloseComponent();
        }
        else if ((!AppData.SecurityVerified || !AppData.ChallengeVerified))
        {
            __builder.OpenComponent<ChallengeScreen>(5);
            __builder.CloseComponent();
        }
        else
        {
            // Once both checks pass, this tree renders only a loader and no document content.
            __builder.OpenComponent<PageLoader>(6);
            __builder.CloseComponent();
        }
    }
}
