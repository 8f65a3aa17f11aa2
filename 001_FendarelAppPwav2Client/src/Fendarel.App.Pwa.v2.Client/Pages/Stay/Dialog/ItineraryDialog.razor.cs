/*
 * Backs a MudBlazor dialog for a guest booking, which it receives as a parameter. It ends the
 * dialog through the cascaded instance: cancelled on close, or OK carrying an address when
 * directions are requested. Exceptions can be reported to the server's error-logging endpoint.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.JSInterop;
using MudBlazor;
using Fendarel.App.Pwa.v2.Client.Services;
using Fendarel.App.Pwa.v2.Shared.Classes;
using Fendarel.App.Pwa.v2.Shared.Classes.Concierge;
using System.Net.Http.Json;
using System.Text.Json;

namespace Fendarel.App.Pwa.v2.Client.Pages.Stay.Dialog;

public partial class ItineraryDialog
{
    [Inject] private IJSRuntime _jsRuntime { get; set; } = default!;

    [Inject] private HttpClient _httpClient { get; set; } = default!;

    [Inject] private AppData AppData { get; set; } = default!;

    /// <summary>
    /// Both close paths dereference this with "!", so the component must be opened as a MudBlazor
    /// dialog.
    /// </summary>
    [CascadingParameter] public MudDialogInstance? MudDialog { get; set; }

    [Parameter] public GuestBookingDto? ConciergeBookingDto { get; set; }

    protected override async Task OnInitializedAsync()
    {
        await InvokeAsync(StateHasChanged);
    }

    #region METHODS

    private async Task LogExceptionAsync(Exception ex, string location)
    {
        try
        {
            // Only one level of inner exception is read; for a wrapped error, the inner message
            // replaces the outer one.
            var error_msg = new PwaExceptionMessage
            {
                Location = location,
                Message = ex.InnerException == null ? ex.Message : ex.InnerException.Message
            };

            var teExceptionMessageOutboundSerialized = JsonSerializer.Serialize(error_msg);
            // The response is ignored and the empty catch swallows any failure, so logging never
            // throws into the caller.
            var responseException = await _httpClient.PostAsJsonAsync("api/ErrorLogging", teExceptionMessageOutboundSerialized);
        }
        catch (Exception)
        {
        }
    }

    private async Task ClosePopup()
    {
        MudDialog!.Cancel();
    }

    private async Task TranslateText()
    {
    }

    private async Task OnGetDirections(string address)
    {
        // The caller awaiting the dialog result receives the address as OK data, unlike
        // ClosePopup, which yields a cancelled result.
        MudDialog!.Close(DialogResult.Ok(address));
    }

    #endregion METHODS
}
