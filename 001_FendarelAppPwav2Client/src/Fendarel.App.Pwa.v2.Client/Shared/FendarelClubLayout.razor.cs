/*
 * Re-renders the layout whenever the injected AppData raises OnChange, subscribing StateHasChanged
 * on initialization and unsubscribing in Dispose.
 */
using Microsoft.AspNetCore.Components;
using System.Threading.Tasks;

namespace Fendarel.App.Pwa.v2.Client.Shared
{
    public partial class FendarelClubLayout : IDisposable
    {
        [Inject]
        protected Services.AppData AppData { get; set; }

        protected async override Task OnInitializedAsync()
        {
            AppData.OnChange += StateHasChanged;
        }

        public void Dispose()
        {
            // Unsubscribing stops AppData from calling back into a disposed layout.
            AppData.OnChange -= StateHasChanged;
        }

        private string WallpaperColor { get; set; } = "#ffffff";
    }
}
