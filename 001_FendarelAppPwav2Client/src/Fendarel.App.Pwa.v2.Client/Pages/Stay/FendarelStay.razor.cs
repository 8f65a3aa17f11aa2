using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Fendarel.App.Pwa.v2.Client.Pages.Common;
using Fendarel.App.Pwa.v2.Client.Shared;
using PSC.Blazor.Components.BrowserDetect;

namespace Fendarel.App.Pwa.v2.Client.Pages.Stay;

[AllowAnonymous]
[Layout(typeof(FendarelStayFullPageLayout))]
[Route("/{BrandId}/{DocumentId}")]
[Route("/{BrandId}/{DocumentId}/{PageId}")]
[Route("/{BrandId}/{DocumentId}/{PageId}/{ChapterId}")]
[Route("/{BrandId}/{DocumentId}/{PageId}/preview/{PreviewCode}")]
[Route("/{BrandId}/{DocumentId}/{ViewerName}/{ViewerEmail}/{PageId}")]
[FendarelStay.InteractiveAutoWithoutPrerender]
public class FendarelStay : FendarelStayClass
{
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<BrowserDetect>(0);
        builder.AddComponentParameter(1, "BrowserInfo", AppData.BrowserInfo);
        builder.AddComponentParameter(2, "BrowserInfoChanged",
            EventCallback.Factory.Create<BrowserInfo>(this, value => AppData.BrowserInfo = value));
        builder.CloseComponent();
        builder.AddMarkupContent(3, "\r\n");

        builder.OpenComponent<PageTitle>(4);
        builder.AddAttribute(5, "ChildContent", (RenderFragment)(titleBuilder =>
        {
            titleBuilder.AddContent(6, AppData.BrandDto == null ? "Fendarel Stay" : AppData.BrandDto.Name);
        }));
        builder.CloseComponent();

        if (IsLoading)
        {
            builder.OpenComponent<PageLoader>(7);
            builder.CloseComponent();
            return;
        }

        if (FailedToLoad)
        {
            builder.OpenComponent<NoDocument>(8);
            builder.CloseComponent();
            return;
        }

        if (!AppData.SecurityVerified || !AppData.ChallengeVerified)
        {
            builder.OpenComponent<ChallengeScreen>(9);
            builder.CloseComponent();
            return;
        }

        builder.OpenComponent<PageLoader>(10);
        builder.CloseComponent();
    }

    internal sealed class InteractiveAutoWithoutPrerenderAttribute : RenderModeAttribute
    {
        public override IComponentRenderMode Mode => new InteractiveAutoRenderMode(false);
    }
}
