/*
 * Backs a Blazor gallery page fed by a cascaded document and parent parameters. Initialization
 * sets a loading flag, re-renders, then clears it and re-renders again, whether or not a document
 * arrived.
 */
using Fendarel.App.Pwa.v2.Shared.Classes;
using Fendarel.App.Pwa.v2.Shared.Classes.ODocs;

using Microsoft.AspNetCore.Components;
using Microsoft.JSInterop;

namespace Fendarel.App.Pwa.v2.Client.Pages.Gallery
{
    public partial class GalleryHome :ComponentBase
    {
        [Inject] private IJSRuntime _jsRuntime { get; set; }


        /// <summary>
        /// Null when no ancestor cascades a PublicDocumentDto, and initialization handles that
        /// case.
        /// </summary>
        [CascadingParameter] protected PublicDocumentDto Document { get; set; }

        [Parameter] public string IconColor { get; set; }
        [Parameter] public bool IsDevice { get; set; }

        protected bool IsLoading { get; set; }
        protected MudBlazor.MudTheme Theme = new MudBlazor.MudTheme();
        private string telephoneTooltip { get; set; } = "Telephone";
        private string emailTooltip { get; set; } = "Email";
        protected override async Task OnInitializedAsync()
        {
            IsLoading = true;
            // Renders the loading state first; InvokeAsync runs StateHasChanged on the component's
            // dispatcher.
            await InvokeAsync(StateHasChanged);
            if (Document == null)
            {
                IsLoading = false;
                await InvokeAsync(StateHasChanged);
                return;
            }

            IsLoading = false;
            await InvokeAsync(StateHasChanged);

        }

        protected override async Task OnParametersSetAsync()
        {
            
        }
    }
}
