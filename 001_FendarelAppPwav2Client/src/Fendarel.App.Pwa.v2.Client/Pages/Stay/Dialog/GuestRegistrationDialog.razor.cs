/*
 * Builds a guest registration dialog by hand with a RenderTreeBuilder instead of Razor markup,
 * using MudBlazor components. BuildRenderTree supplies the dialog's content and action fragments.
 * The content fragment stacks a busy overlay, a terms popover and a validated form whose fields
 * write back into the private properties. The form's validity state drives whether Register is
 * enabled. On startup the dates are defaulted and the texts may be translated. Register posts the
 * collected values as JSON and closes the dialog with the response body, or on failure logs the
 * error and shows a snackbar.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;
using MudBlazor;
using Fendarel.App.Pwa.v2.Client.Services;
using Fendarel.App.Pwa.v2.Shared.Classes;
using Fendarel.App.Pwa.v2.Shared.Classes.Form;
using System.ComponentModel.DataAnnotations;
using System.Net.Http.Json;
using System.Text.Json;

namespace Fendarel.App.Pwa.v2.Client.Pages.Stay.Dialog;

public class GuestRegistrationDialog : ComponentBase
{
    /// <summary>
    /// Injected as raw markup ahead of the dialog. It applies only to screens up to 600px wide,
    /// where it pins any popover that contains a MudBlazor picker to the centre of the viewport.
    /// The important flags let these rules override the library's own popover positioning.
    /// </summary>
    private const string MobilePickerStyle =
        "<style type=\"text/css\" media=\"screen and (max-width:600px)\">\r\n" +
        "    .mud-popover:has(.mud-picker) {\r\n" +
        "        position: fixed !important;\r\n" +
        "        top: 50% !important;\r\n" +
        "        left: 50% !important;\r\n" +
        "        transform: translate(-50%,-50%) !important;\r\n" +
        "    }\r\n" +
        "</style>\r\n\r\n";

    /// <summary>
    /// Bound two-way to MudForm's IsValid. It starts false, so Register stays disabled until the
    /// form reports that every validation rule passes.
    /// </summary>
    private bool success;
    /// <summary>
    /// Filled by the component reference capture in RenderDialogContent once the form has rendered.
    /// GuestRegistration declares its own local named form, which is the DTO and not this field.
    /// </summary>
    private MudForm form;
    /// <summary>
    /// Receives the form's current validation messages through ErrorsChanged. It starts empty
    /// rather than null.
    /// </summary>
    private string[] errors = new string[0];

    [Inject] private IJSRuntime _jsRuntime { get; set; } = default!;
    [Inject] private HttpClient _httpClient { get; set; } = default!;
    [Inject] private AppData AppData { get; set; } = null!;
    [Inject] private ISnackbar Snackbar { get; set; } = default!;

    [CascadingParameter] public MudDialogInstance MudDialog { get; set; } = null!;

    /// <summary>
    /// Copied from AppData in OnInitializedAsync and left null when no language is set.
    /// ResolveScreenLanguage skips translation only when the value is exactly "en".
    /// </summary>
    private string selectedLanguage { get; set; }

    private string firstName { get; set; }
    private string lastName { get; set; }
    private string guestEmail { get; set; }
    private string guestTelephone { get; set; }
    private DateTime? arrivalDate { get; set; }
    private DateTime? departureDate { get; set; }
    private bool AcceptTerms { get; set; }
    /// <summary>
    /// Shows the spinner overlay while GuestRegistration waits on the HTTP call.
    /// </summary>
    private bool overlayVisible { get; set; } = false;
    /// <summary>
    /// Toggled by both the terms link and the popover's Close button, so one handler opens and
    /// closes the terms.
    /// </summary>
    private bool _termsOpen { get; set; } = false;

    /// <summary>
    /// The button and header texts start in English and may be replaced by ResolveScreenLanguage.
    /// The defaults for welcomeText and infoText differ from the source strings passed to the
    /// translator.
    /// </summary>
    private string buttonCancel { get; set; } = "Cancel";
    private string buttonSave { get; set; } = "Register";
    private string welcomeText { get; set; } = "Unlock personalized service with our live & local concierge team.";
    private string infoText { get; set; } = "Register now for an enhanced experience.";
    private bool AcceptMarketing { get; set; } = true;

    /// <summary>
    /// The two fragments are handed to MudDialog as its DialogContent and DialogActions slots.
    /// Sequence numbers are fixed literals so Blazor's diffing can match frames between renders.
    /// Each nested RenderFragment lambda gets its own builder, which is why numbering restarts at 0
    /// inside every lambda.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.AddMarkupContent(0, MobilePickerStyle);
        builder.OpenComponent<MudBlazor.MudDialog>(1);
        builder.AddAttribute(2, "DialogContent", (RenderFragment)RenderDialogContent);
        builder.AddAttribute(3, "DialogActions", (RenderFragment)RenderDialogActions);
        builder.CloseComponent();
    }

    /// <summary>
    /// Order matters for layering. The overlay and popover come before the grid. Absolute confines
    /// the overlay to the dialog's content area rather than the whole page.
    /// </summary>
    private void RenderDialogContent(RenderTreeBuilder builder)
    {
        builder.OpenComponent<MudOverlay>(0);
        builder.AddAttribute(1, "Visible", overlayVisible);
        builder.AddAttribute(2, "DarkBackground", true);
        builder.AddAttribute(3, "Absolute", true);
        builder.AddAttribute(4, "ChildContent", (RenderFragment)(overlay =>
        {
            overlay.OpenComponent<MudProgressCircular>(0);
            overlay.AddAttribute(1, "Color", Color.Secondary);
            overlay.AddAttribute(2, "Indeterminate", true);
            overlay.CloseComponent();
        }));
        builder.CloseComponent();

        // Fixed and RelativeWidth control how the popover is placed and sized. It is shown
        // whenever _termsOpen is true.
        builder.OpenComponent<MudPopover>(5);
        builder.AddAttribute(6, "Open", _termsOpen);
        builder.AddAttribute(7, "Fixed", true);
        builder.AddAttribute(8, "Class", "px-4 pt-4");
        builder.AddAttribute(9, "RelativeWidth", true);
        builder.AddAttribute(10, "ChildContent", (RenderFragment)RenderTerms);
        builder.CloseComponent();

        builder.OpenComponent<MudGrid>(11);
        builder.AddAttribute(12, "ChildContent", (RenderFragment)(grid =>
        {
            grid.OpenComponent<MudItem>(0);
            grid.AddAttribute(1, "xs", 12);
            grid.AddAttribute(2, "ChildContent", (RenderFragment)(item =>
            {
                // MudForm reports validity and errors back through the two callbacks. Each
                // callback assigns a field and, as an EventCallback on this component, triggers a
                // re-render, which in turn refreshes the Register button's Disabled state.
                item.OpenComponent<MudForm>(0);
                item.AddAttribute(1, "IsValid", success);
                item.AddAttribute(2, "IsValidChanged", EventCallback.Factory.Create<bool>(this, value => success = value));
                item.AddAttribute(3, "Errors", errors);
                item.AddAttribute(4, "ErrorsChanged", EventCallback.Factory.Create<string[]>(this, value => errors = value));
                item.AddAttribute(5, "ChildContent", (RenderFragment)RenderForm);
                item.AddComponentReferenceCapture(6, value => form = (MudForm)value);
                item.CloseComponent();
            }));
            grid.CloseComponent();
        }));
        builder.CloseComponent();
    }

    /// <summary>
    /// Renders the static terms text and a Close button inside a flex column. Sequence numbers 5 to
    /// 9 are reused here for the button, which is a sibling frame under the div and not part of the
    /// stack's inner builder.
    /// </summary>
    private void RenderTerms(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "d-flex flex-column");

        builder.OpenComponent<MudStack>(2);
        builder.AddAttribute(3, "Spacing", 1);
        builder.AddAttribute(4, "ChildContent", (RenderFragment)(stack =>
        {
            stack.OpenComponent<MudText>(0);
            stack.AddAttribute(1, "Typo", Typo.body1);
            stack.AddAttribute(2, "ChildContent", (RenderFragment)(text => text.AddContent(0, "Thank you for choosing to download and utilize Harborview Hosts app. By doing so, you agree to the following terms and conditions:")));
            stack.CloseComponent();

            stack.OpenComponent<MudText>(3);
            stack.AddAttribute(4, "Typo", Typo.body2);
            // AddMarkupContent renders the string as HTML rather than escaped text. The tab after
            // each number is plain whitespace in the output.
            stack.AddAttribute(5, "ChildContent", (RenderFragment)(text => text.AddMarkupContent(0, "1.\tPromotional Texts: By downloading and using our free concierge app, you consent to receive promotional texts from Harborview Hosts. These texts may include offers, updates, and other information related to our services. You have the option to opt out of receiving these promotional texts at any time by following the instructions provided in the messages. Standard messaging rates may apply. Your personal information will be handled in accordance with our Privacy Policy.")));
            stack.CloseComponent();

            stack.OpenComponent<MudText>(6);
            stack.AddAttribute(7, "Typo", Typo.body2);
            stack.AddAttribute(8, "ChildContent", (RenderFragment)(text => text.AddMarkupContent(0, "2.\tBooking Services: Our concierge service may facilitate bookings and payments on behalf of guests. Please be aware that there may be additional fees associated with certain bookings. The fees we receive are for making the bookings and not for providing the services themselves. It's important to note that the entity with whom we book the service holds sole liability responsibility for that service. As such, Harborview Hosts holds no liability for any issues that may arise from the service provided by the vendor.")));
            stack.CloseComponent();

            stack.OpenComponent<MudText>(9);
            stack.AddAttribute(10, "Typo", Typo.body1);
            stack.AddAttribute(11, "ChildContent", (RenderFragment)(text => text.AddContent(0, "Thank you for choosing Harborview Hosts for your booking needs. Should you have any questions or concerns, please don't hesitate to reach out to us.")));
            stack.CloseComponent();
        }));
        builder.CloseComponent();

        builder.OpenComponent<MudButton>(5);
        builder.AddAttribute(6, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, OnTermsToggle));
        builder.AddAttribute(7, "Class", "ml-auto mr-n3 mb-1");
        builder.AddAttribute(8, "Color", Color.Info);
        builder.AddAttribute(9, "ChildContent", (RenderFragment)(text => text.AddContent(0, "Close")));
        builder.CloseComponent();

        builder.CloseElement();
    }

    /// <summary>
    /// Every input uses the Value or Date plus Changed pair, so edits land in the matching
    /// property. The property value is then fed back on the next render.
    /// </summary>
    private void RenderForm(RenderTreeBuilder builder)
    {
        builder.OpenComponent<MudText>(0);
        builder.AddAttribute(1, "Typo", Typo.h6);
        builder.AddAttribute(2, "ChildContent", (RenderFragment)(text => text.AddContent(0, welcomeText)));
        builder.CloseComponent();

        builder.OpenComponent<MudText>(3);
        builder.AddAttribute(4, "Typo", Typo.body1);
        builder.AddAttribute(5, "ChildContent", (RenderFragment)(text => text.AddContent(0, infoText)));
        builder.CloseComponent();

        builder.OpenComponent<MudStack>(6);
        builder.AddAttribute(7, "Row", true);
        builder.AddAttribute(8, "ChildContent", (RenderFragment)(row =>
        {
            row.OpenComponent<MudDatePicker>(0);
            row.AddAttribute(1, "Label", "Arrival Date");
            row.AddAttribute(2, "ShowToolbar", false);
            row.AddAttribute(3, "AutoClose", true);
            row.AddAttribute(4, "Required", true);
            row.AddAttribute(5, "RequiredError", "Your arrival date is required!");
            row.AddAttribute(6, "Date", arrivalDate);
            row.AddAttribute(7, "DateChanged", EventCallback.Factory.Create<DateTime?>(this, value => arrivalDate = value));
            row.CloseComponent();

            row.OpenComponent<MudDatePicker>(8);
            row.AddAttribute(9, "Label", "Departure Date");
            // MinDate follows the current arrival date, so the picker blocks departures before
            // arrival. For example, if arrival is moved forward three days, earlier departure days
            // become unselectable. The departure value already held is not adjusted by this line.
            row.AddAttribute(10, "MinDate", arrivalDate);
            row.AddAttribute(11, "ShowToolbar", false);
            row.AddAttribute(12, "Required", false);
            row.AddAttribute(13, "AutoClose", true);
            row.AddAttribute(14, "RequiredError", "Your departure date is required!");
            row.AddAttribute(15, "Date", departureDate);
            row.AddAttribute(16, "DateChanged", EventCallback.Factory.Create<DateTime?>(this, value => departureDate = value));
            row.CloseComponent();
        }));
        builder.CloseComponent();

        builder.OpenComponent<MudStack>(9);
        builder.AddAttribute(10, "Row", true);
        builder.AddAttribute(11, "ChildContent", (RenderFragment)(row =>
        {
            row.OpenComponent<MudTextField<string>>(0);
            row.AddAttribute(1, "Label", "First name");
            row.AddAttribute(2, "Clearable", true);
            row.AddAttribute(3, "InputMode", InputMode.text);
            row.AddAttribute(4, "Required", true);
            row.AddAttribute(5, "RequiredError", "Your first name is required!");
            row.AddAttribute(6, "Value", firstName);
            row.AddAttribute(7, "ValueChanged", EventCallback.Factory.Create<string>(this, value => firstName = value));
            row.CloseComponent();

            row.OpenComponent<MudTextField<string>>(8);
            row.AddAttribute(9, "Label", "Last name");
            row.AddAttribute(10, "Clearable", true);
            row.AddAttribute(11, "InputMode", InputMode.text);
            row.AddAttribute(12, "Required", true);
            row.AddAttribute(13, "RequiredError", "Your last name is required!");
            row.AddAttribute(14, "Value", lastName);
            row.AddAttribute(15, "ValueChanged", EventCallback.Factory.Create<string>(this, value => lastName = value));
            row.CloseComponent();
        }));
        builder.CloseComponent();

        builder.OpenComponent<MudTextField<string>>(12);
        builder.AddAttribute(13, "Label", "Your email");
        builder.AddAttribute(14, "Clearable", true);
        builder.AddAttribute(15, "InputMode", InputMode.email);
        builder.AddAttribute(16, "Required", true);
        builder.AddAttribute(17, "RequiredError", "Email is required!");
        // A DataAnnotations validator passed as MudBlazor's Validation parameter. Its ErrorMessage
        // replaces the default text when the format check fails, while an empty field is reported
        // by RequiredError instead.
        builder.AddAttribute(18, "Validation", (object)new EmailAddressAttribute { ErrorMessage = "The email address is invalid" });
        builder.AddAttribute(19, "Value", guestEmail);
        builder.AddAttribute(20, "ValueChanged", EventCallback.Factory.Create<string>(this, value => guestEmail = value));
        builder.CloseComponent();

        builder.OpenComponent<MudTextField<string>>(21);
        builder.AddAttribute(22, "Label", "Your cell number");
        builder.AddAttribute(23, "Clearable", true);
        builder.AddAttribute(24, "InputMode", InputMode.tel);
        builder.AddAttribute(25, "Required", true);
        builder.AddAttribute(26, "RequiredError", "Cell number is required!");
        // PhoneAttribute performs only a loose format check on the string. The message shown comes
        // from ErrorMessage.
        builder.AddAttribute(27, "Validation", (object)new PhoneAttribute { ErrorMessage = "The cell number address is invalid" });
        builder.AddAttribute(28, "Value", guestTelephone);
        builder.AddAttribute(29, "ValueChanged", EventCallback.Factory.Create<string>(this, value => guestTelephone = value));
        builder.CloseComponent();

        builder.OpenComponent<MudStack>(30);
        builder.AddAttribute(31, "Row", true);
        builder.AddAttribute(32, "Spacing", 0);
        builder.AddAttribute(33, "ChildContent", (RenderFragment)(row =>
        {
            row.OpenComponent<MudCheckBox<bool>>(0);
            row.AddAttribute(1, "Color", Color.Primary);
            // On a bool checkbox, Required means the box must be ticked for the form to count as
            // valid. That makes accepting the terms a precondition for enabling Register.
            row.AddAttribute(2, "Required", true);
            row.AddAttribute(3, "RequiredError", "You must agree to our terms of service!");
            row.AddAttribute(4, "Value", AcceptTerms);
            row.AddAttribute(5, "ValueChanged", EventCallback.Factory.Create<bool>(this, value => AcceptTerms = value));
            row.AddAttribute(6, "ChildContent", (RenderFragment)(label =>
            {
                label.AddContent(0, "Accept our ");
                label.OpenComponent<MudLink>(1);
                // The link sits inside the checkbox label and opens the terms popover through the
                // same toggle as the Close button.
                label.AddAttribute(2, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, OnTermsToggle));
                label.AddAttribute(3, "Underline", Underline.Always);
                label.AddAttribute(4, "ChildContent", (RenderFragment)(text => text.AddContent(0, "terms of service")));
                label.CloseComponent();
            }));
            row.CloseComponent();
        }));
        builder.CloseComponent();

        // Optional and not validated. It defaults to true through AcceptMarketing's initializer.
        builder.OpenComponent<MudCheckBox<bool>>(34);
        builder.AddAttribute(35, "Label", "Keep me informed of deals and activities");
        builder.AddAttribute(36, "Color", Color.Primary);
        builder.AddAttribute(37, "Value", AcceptMarketing);
        builder.AddAttribute(38, "ValueChanged", EventCallback.Factory.Create<bool>(this, value => AcceptMarketing = value));
        builder.CloseComponent();
    }

    private void RenderDialogActions(RenderTreeBuilder builder)
    {
        builder.OpenComponent<MudButton>(0);
        builder.AddAttribute(1, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, Cancel));
        builder.AddAttribute(2, "ChildContent", (RenderFragment)(text => text.AddContent(0, buttonCancel)));
        builder.CloseComponent();

        builder.OpenComponent<MudButton>(3);
        builder.AddAttribute(4, "Variant", Variant.Filled);
        builder.AddAttribute(5, "Color", Color.Primary);
        builder.AddAttribute(6, "Class", "ml-auto");
        // Bound to the form's last reported validity, so the button can be clicked only after
        // MudForm has validated every field.
        builder.AddAttribute(7, "Disabled", !success);
        builder.AddAttribute(8, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, GuestRegistration));
        builder.AddAttribute(9, "ChildContent", (RenderFragment)(text => text.AddContent(0, buttonSave)));
        builder.CloseComponent();
    }

    /// <summary>
    /// The defaults are set before translation. Arrival is the current local date and time, and
    /// departure is the same time two days later, so a dialog opened at 09:30 preselects arrival at
    /// 09:30 today and departure at 09:30 two days on.
    /// </summary>
    protected override async Task OnInitializedAsync()
    {
        if (AppData.UserLanguage != null)
        {
            selectedLanguage = AppData.UserLanguage;
        }

        arrivalDate = DateTime.Now;
        departureDate = DateTime.Now.AddDays(2);

        // Translation runs after the defaults so the form has dates even if it is slow. Because
        // the translated texts are assigned after awaits, StateHasChanged is requested explicitly
        // so they appear.
        await ResolveScreenLanguage();
        await InvokeAsync(StateHasChanged);
    }

    /// <summary>
    /// Dismisses the dialog with a cancelled result and sends nothing.
    /// </summary>
    private void Cancel() => MudDialog.Cancel();

    /// <summary>
    /// The overlay is shown and rendered first so the spinner is visible during the request. The
    /// overlay is reset after both the success and the failure path.
    /// </summary>
    private async Task GuestRegistration()
    {
        overlayVisible = true;
        await InvokeAsync(StateHasChanged);
        try
        {
            // Values come from the bound properties plus the cache and document ids held in
            // AppData. If either date is null, .Value throws InvalidOperationException, which the
            // catch below reports like any other failure.
            var form = new GuestRegistrationDto
            {
                SqlCacheId = AppData.PublicDocumentDto.SqlCacheId,
                AcceptTerms = AcceptTerms,
                BookingEndDate = departureDate.Value,
                BookingStartDate = arrivalDate.Value,
                Email = guestEmail,
                FirstName = firstName,
                GuideId = AppData.DocumentId,
                LastName = lastName,
                ReceiveMarketing = AcceptMarketing,
                Telephone = guestTelephone,
            };

            // Serializes the DTO as JSON and posts it to a relative path, resolved against the
            // HttpClient's base address.
            var result = await _httpClient.PostAsJsonAsync("api/GuestRegistration", form);
            if (result.IsSuccessStatusCode)
            {
                string content = await result.Content.ReadAsStringAsync();
                // The caller receives the raw response body as the dialog's data.
                MudDialog.Close(DialogResult.Ok(content));
            }
            else
            {
                // A non-success status is turned into an exception so it shares the logging and
                // snackbar path below. For a 400 response, the message reads "status 400
                // (BadRequest)".
                throw new HttpRequestException($"Guest registration failed with status {(int)result.StatusCode} ({result.StatusCode}).");
            }
        }
        catch (Exception ex)
        {
            // Any failure, including network errors and the thrown status error, is logged and
            // followed by a generic snackbar. The dialog stays open so the user can retry.
            await LogExceptionAsync(ex, nameof(GuestRegistration));
            Snackbar.Add("Registration failed. Please try again.", Severity.Error);
        }
        overlayVisible = false;
        await InvokeAsync(StateHasChanged);
    }

    /// <summary>
    /// Sends the failure location and a message to the logging endpoint. The inner exception's
    /// message is preferred when there is one. For example, an HttpRequestException wrapping a
    /// socket error reports the socket error's text.
    /// </summary>
    private async Task LogExceptionAsync(Exception ex, string location)
    {
        try
        {
            var errorMessage = new PwaExceptionMessage()
            {
                Location = location,
                Message = ex.InnerException == null ? ex.Message : ex.InnerException.Message
            };

            // The message object is serialized to a JSON string first and then posted through
            // PostAsJsonAsync, so the body is that string encoded as JSON.
            await _httpClient.PostAsJsonAsync("api/ErrorLogging", JsonSerializer.Serialize(errorMessage));
        }
        catch (Exception) { }
    }

    /// <summary>
    /// Replaces the four display texts with translations for selectedLanguage, one awaited call per
    /// text in sequence. Only "en" returns early, so any other value, including null, is passed to
    /// the translator.
    /// </summary>
    private async Task ResolveScreenLanguage()
    {
        if (selectedLanguage == "en")
        {
            return;
        }

        buttonCancel = await Fendarel.App.Pwa.v2.Shared.Utils.TranslationService.TranslateStayText(selectedLanguage, "Cancel").ConfigureAwait(false);
        buttonSave = await Fendarel.App.Pwa.v2.Shared.Utils.TranslationService.TranslateStayText(selectedLanguage, "Register").ConfigureAwait(false);
        welcomeText = await Fendarel.App.Pwa.v2.Shared.Utils.TranslationService.TranslateStayText(selectedLanguage, "We need to get to know you").ConfigureAwait(false);
        infoText = await Fendarel.App.Pwa.v2.Shared.Utils.TranslationService.TranslateStayText(selectedLanguage, "For us to provide the exceptional service you deserve, we need a bit of information from you.").ConfigureAwait(false);
    }

    /// <summary>
    /// Flips the popover flag. The re-render that follows the EventCallback shows or hides the
    /// terms.
    /// </summary>
    private async Task OnTermsToggle()
    {
        _termsOpen = !_termsOpen;
    }
}
