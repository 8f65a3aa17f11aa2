/*
 * Shows a MudBlazor confirmation dialog that asks the guest to check out of the current booking's
 * guide, and posts a check-out request to the server when they confirm. OnParametersSetAsync
 * resolves the translated texts first, and BuildRenderTree shows them in markup built by hand.
 * GuestCheckout sets _processing, which disables the buttons and shows a spinner, then posts the
 * request and closes the dialog with the booking the server returns. Exceptions that reach its
 * outer catch go to the error-logging endpoint, and in that case the dialog stays open.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;
using MudBlazor;
using Fendarel.App.Pwa.v2.Client.Services;
using Fendarel.App.Pwa.v2.Shared.Classes;
using Fendarel.App.Pwa.v2.Shared.Classes.ODocs.Guide;
using Fendarel.App.Pwa.v2.Shared.Classes.Stay;
using Fendarel.App.Pwa.v2.Shared.Collections;
using Fendarel.App.Pwa.v2.Shared.Utils;
using System;
using System.Net.Http;
using System.Net.Http.Json;
using System.Threading.Tasks;

namespace Fendarel.App.Pwa.v2.Client.Pages.Stay.Subpage.Inserts;

public class CheckOutDialog : ComponentBase
{
    #region Injections and parameters

    /// <summary>
    /// The hosting dialog supplies this. It is null outside one, and the ?. calls then skip closing
    /// or cancelling.
    /// </summary>
    [CascadingParameter] public MudDialogInstance? MudDialog { get; set; }
    [Inject] private IJSRuntime? _jsRuntime { get; set; }
    [Inject] private HttpClient? _httpClient { get; set; } = null!;
    [Inject] private AppData AppData { get; set; } = null!;

    #endregion Injections and parameters

    /// <summary>
    /// It holds the last non-null AppData.UserLanguage, and it is null before OnParametersSetAsync
    /// first runs.
    /// </summary>
    private string selectedLanguage { get; set; } = null!;
    private string CheckoutText { get; set; } = null!;
    /// <summary>
    /// BuildRenderTree reads this flag to disable both buttons and swap the confirm label for the
    /// spinner while a request is in flight.
    /// </summary>
    private bool _processing = false;

    /// <summary>
    /// Each sequence number is a fixed literal that lets the renderer's diff match elements across
    /// renders. Skipped values are fine, but the numbers must stay constant per call site.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<MudBlazor.MudDialog>(0);
        builder.AddAttribute(1, "DialogContent", (RenderFragment)(content =>
        {
            content.OpenComponent<MudPaper>(2);
            content.AddAttribute(3, "Class", "d-flex justify-center flex-grow-1 gap-4");
            content.AddAttribute(4, "Elevation", 0);
            content.AddAttribute(5, "ChildContent", (RenderFragment)(paper =>
            {
                paper.OpenComponent<MudText>(6);
                paper.AddAttribute(7, "Typo", Typo.body1);
                paper.AddAttribute(8, "ChildContent", (RenderFragment)(text => text.AddContent(9, CheckoutText)));
                paper.CloseComponent();
            }));
            content.CloseComponent();
        }));
        builder.AddAttribute(10, "DialogActions", (RenderFragment)(actions =>
        {
            actions.OpenComponent<MudButton>(11);
            // Cancel ends the dialog with a cancelled result and no booking.
            actions.AddAttribute(12, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, args => MudDialog?.Cancel()));
            actions.AddAttribute(13, "Disabled", _processing);
            actions.AddAttribute(14, "ChildContent", (RenderFragment)(label => label.AddContent(15, buttonCancel)));
            actions.CloseComponent();

            actions.OpenComponent<MudButton>(17);
            actions.AddAttribute(18, "Disabled", _processing);
            // As an EventCallback on this component, this handler triggers a re-render when
            // GuestCheckout first yields and another when it completes. That is what makes the
            // _processing changes visible.
            actions.AddAttribute(19, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, GuestCheckout));
            actions.AddAttribute(20, "Color", Color.Success);
            actions.AddAttribute(21, "Class", "ml-auto");
            actions.AddAttribute(22, "Variant", Variant.Filled);
            actions.AddAttribute(23, "ChildContent", (RenderFragment)(label =>
            {
                if (_processing)
                {
                    label.OpenComponent<MudProgressCircular>(24);
                    label.AddAttribute(25, "Class", "ms-n1");
                    label.AddAttribute(26, "Size", Size.Small);
                    label.AddAttribute(27, "Indeterminate", true);
                    label.CloseComponent();
                    label.OpenComponent<MudText>(29);
                    label.AddAttribute(30, "Class", "ms-2");
                    label.AddAttribute(31, "ChildContent", (RenderFragment)(text => text.AddContent(32, "Checking you out")));
                    label.CloseComponent();
                }
                else
                {
                    label.OpenComponent<MudText>(33);
                    label.AddAttribute(34, "ChildContent", (RenderFragment)(text => text.AddContent(35, buttonSave)));
                    label.CloseComponent();
                }
            }));
            actions.CloseComponent();
        }));
        builder.CloseComponent();
    }

    /// <summary>
    /// This runs on every parameter set. InvokeAsync puts the re-render back on the component's
    /// dispatcher, since the translation awaits use ConfigureAwait(false).
    /// </summary>
    protected override async Task OnParametersSetAsync()
    {
        if (AppData.UserLanguage != null)
            selectedLanguage = AppData.UserLanguage;
        await ResolveScreenLanguage();
        await InvokeAsync(StateHasChanged);
    }

    #region Checkins

    private async Task GuestCheckout()
    {
        _processing = true;

        try
        {
        // Only this one provider value leads to a request. Any other value leaves the dialog open
        // and unchanged.
        if (AppData.BookingInfoDto.PmsProvider == OAuthProvider.OwnerRez)
        {
            // This dialog sends Type 1, and the check-in dialog sends 0 to the same endpoint. A
            // booking id that Convert.ToInt32 cannot turn into an Int32 throws, and the outer
            // catch logs it.
            var raw = new GuestCheckInOut
            {
                Type = 1,
                BookingId = Convert.ToInt32(AppData.BookingInfoDto.PmsBookingId),
                SubsidiaryId = AppData.PublicDocumentDto.SubsidiaryId
            };

            var result = await _httpClient.PostAsJsonAsync("api/OwnerRez/GuestCheckInOut", raw);
            // The status and the loaded flag are written to the browser console before each check.
            Console.WriteLine(result.IsSuccessStatusCode);
            if (result.IsSuccessStatusCode)
            {
                Console.WriteLine(AppData.IsBookingLoaded);
                // Closing needs a success status, a loaded booking and a non-null parse of the
                // body. A failed read or parse here is dropped and never logged, and the dialog
                // remains open.
                if (AppData.IsBookingLoaded)
                {
                    try
                    {
                        var response = await result.Content.ReadAsStringAsync();
                        Console.WriteLine(response);

                        var v = Newtonsoft.Json.JsonConvert.DeserializeObject<BookingInfoDto>(response);
                        // The parsed booking becomes the dialog's Ok result for the caller to use.
                        if (v != null)
                            MudDialog?.Close(DialogResult.Ok(v));
                    }
                    catch (Exception) { }
                }
            }
        }

        }
        catch (Exception ex)
        {
            await LogExceptionAsync(ex, "CheckOutDialog.GuestCheckout");
        }

        // This is reached on every path, because the catch does not rethrow and LogExceptionAsync
        // swallows its own failures.
        _processing = false;
    }

    #endregion Checkins

    #region Error logging

    /// <summary>
    /// It takes the inner exception's message if one exists, otherwise the outer message. The
    /// message object is serialized to a string, and that string is posted. Errors from the post
    /// itself are dropped, so logging never throws back into GuestCheckout.
    /// </summary>
    private async Task LogExceptionAsync(Exception ex, string location)
    {
        try
        {
            PwaExceptionMessage m = new()
            {
                Location = location,
                Message = (ex.InnerException == null) ? ex.Message : ex.InnerException.Message
            };

            string s = System.Text.Json.JsonSerializer.Serialize<PwaExceptionMessage>(m);

            await _httpClient.PostAsJsonAsync("api/ErrorLogging", s);
        }
        catch (Exception) { }
    }

    #endregion Error logging

    private string buttonCancel { get; set; } = "Cancel";
    private string buttonSave { get; set; } = "Checkout";

    /// <summary>
    /// The three translations run in sequence. The button labels keep their English defaults until
    /// their own call returns.
    /// </summary>
    private async Task ResolveScreenLanguage()
    {
        buttonCancel = await TranslationService.TranslateStayText(selectedLanguage, "Cancel")
            .ConfigureAwait(false);

        buttonSave = await TranslationService.TranslateStayText(selectedLanguage, "Checkout")
            .ConfigureAwait(false);

        // The guide name is put into the sentence before it is translated. For a guide named X the
        // text sent is "Are you sure you want to checkout of X?".
        CheckoutText = await TranslationService.TranslateStayText(selectedLanguage, "Are you sure you want to checkout of " + AppData.BookingInfoDto.GuideName + "?")
            .ConfigureAwait(false);
    }
}
