/*
 * Renders an A–Z letter index and hands each clicked letter to the parent through the
 * OnLetterClick callback.
 */
using Microsoft.AspNetCore.Components;

namespace Fendarel.App.Pwa.v2.Client.Pages.Stay.Subpage.Inserts
{
    public partial class AZIndex : ComponentBase
    {
        /// <summary>
        /// Twenty-six single-letter strings, built once per component instance.
        /// </summary>
        private readonly string[] alphabet = "ABCDEFGHIJKLMNOPQRSTUVWXYZ".ToCharArray().Select(c => c.ToString()).ToArray();

        [Parameter]
        public EventCallback<string> OnLetterClick { get; set; }

        private async Task HandleLetterClick(string letter)
        {
            await OnLetterClick.InvokeAsync(letter);
        }
    }
}
