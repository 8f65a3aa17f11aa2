/*
 * Renders a page at /probe that asks a browser JavaScript function for IP details, then shows the
 * IP, country and region as three MudText lines. Nothing renders while IsLoading is true.
 * OnInitializedAsync awaits the lookup, clears the flag and requests a re-render. If the
 * JavaScript call throws, the error is discarded and IPInfo stays null, so the three lines render
 * empty.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.JSInterop;
using MudBlazor;
using Fendarel.App.Pwa.v2.Shared.Classes.ODocs;
using Fendarel.App.Pwa.v2.Shared.Classes.ODocs.EventLogs;

namespace Fendarel.App.Pwa.v2.Client.Pages
{
    [Route("/probe")]
    public class Probe : ComponentBase
    {

        [Inject]
        private IJSRuntime _jsRuntime { get; set; }

        private IPInfoDto IPInfo { get; set; }

        private bool IsLoading { get; set; } = true;

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            if (!this.IsLoading)
            {
                builder.OpenComponent<MudText>(0);
                builder.AddAttribute(1, "ChildContent", (RenderFragment)(content => content.AddContent(2, this.IPInfo?.IP)));
                builder.CloseComponent();

                builder.OpenComponent<MudText>(3);
                builder.AddAttribute(4, "ChildContent", (RenderFragment)(content => content.AddContent(5, this.IPInfo?.Country)));
                builder.CloseComponent();

                builder.OpenComponent<MudText>(6);
                builder.AddAttribute(7, "ChildContent", (RenderFragment)(content => content.AddContent(8, this.IPInfo?.Region)));
                builder.CloseComponent();
            }
        }

        protected override async Task OnInitializedAsync()
        {
            await this.GetClientAddressAsync();

            this.IsLoading = false;

            await this.InvokeAsync(this.StateHasChanged);
        }

        private async Task GetClientAddressAsync()
        {
            try
            {
                // The result is deserialized into IPInfoDto, so the JavaScript function
                // GetClientAddress must return an object whose fields match that type; a mismatch
                // lands in the empty catch.
                var ipInfo = await _jsRuntime.InvokeAsync<IPInfoDto>("GetClientAddress");

                this.IPInfo = ipInfo;

            }
            catch (Exception)
            {
            }
        }


    }
}
