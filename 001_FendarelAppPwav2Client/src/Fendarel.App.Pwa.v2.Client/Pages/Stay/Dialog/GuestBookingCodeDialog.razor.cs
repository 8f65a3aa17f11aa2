/*
 * Shows a dialog that asks a guest for a booking code and agreement to the terms, then closes and
 * hands the code back to whoever opened it. The render tree is built by hand in BuildRenderTree
 * and split into fragment methods for the dialog body, the terms popover, the form and the action
 * buttons. On start-up the user's language is copied from AppData, and ResolveScreenLanguage
 * replaces the English default texts through TranslationService. MudForm reports its validity into
 * success, which enables the save button; clicking that button closes the dialog with the code.
 * The terms popover opens and closes through one shared toggle on _termsOpen.
 */
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.SignalR.Client;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.JSInterop;
using MudBlazor.Services;
using MudBlazor;
using Fendarel.App.Pwa.v2.Client.Services;
using Microsoft.AspNetCore.Components.Web;
using Fendarel.App.Pwa.v2.Shared.Classes;
using System.Net.Http.Json;
using System.Text.Json;
using Fendarel.App.Pwa.v2.Shared.Utils;
using System.Net.Mail;
using System;
using Fendarel.App.Pwa.v2.Client.Utils;

namespace Fendarel.App.Pwa.v2.Client.Pages.Stay.Dialog
{
    public class GuestBookingCodeDialog : ComponentBase
    {
        /// <summary>
        /// Set by dependency injection; default! only silences the nullable warning until the
        /// framework fills them in.
        /// </summary>
        [Inject] private IJSRuntime _jsRuntime { get; set; } = default!;
        [Inject] private HttpClient _httpClient { get; set; } = default!;
        [Inject] private AppData AppData { get; set; } = default!;
        /// <summary>
        /// Dialog instance that MudBlazor cascades to content hosted in a dialog; Cancel and
        /// GuestRegistration close the dialog through it.
        /// </summary>
        [CascadingParameter] public MudDialogInstance MudDialog { get; set; } = default;

        /// <summary>
        /// These texts start as English defaults and are overwritten by ResolveScreenLanguage; the
        /// save text is translated from "Register", not from its default.
        /// </summary>
        string buttonCancel { get; set; } = "Cancel";
        string buttonSave { get; set; } = "Validate";
        string welcomeText { get; set; } = "Welcome!!!";
        string infoText { get; set; } = "Please enter the code supplied to you for your personal itinerary.";

        /// <summary>
        /// Stays null unless AppData.UserLanguage was set when the component initialised.
        /// </summary>
        private string selectedLanguage { get; set; }

        string bookingCode { get; set; }

        /// <summary>
        /// Bound to the required checkbox, so the form stays invalid until this is true.
        /// </summary>
        bool AcceptTerms { get; set; }
        /// <summary>
        /// Starts true, so the marketing box is ticked by default; it is not required and does not
        /// affect validity.
        /// </summary>
        bool AcceptMarketing { get; set; } = true;
        /// <summary>
        /// Mirrors MudForm.IsValid through the IsValid/IsValidChanged pair and drives whether the
        /// save button is disabled.
        /// </summary>
        bool success;
        /// <summary>
        /// Shows the spinner overlay while GuestRegistration runs.
        /// </summary>
        bool overlayVisible { get; set; } = false;
        bool _termsOpen { get; set; } = false;
        /// <summary>
        /// Receives the form's validation messages through ErrorsChanged.
        /// </summary>
        string[] errors = Array.Empty<string>();
        /// <summary>
        /// Filled by the reference capture in BuildForm after the first render, so it is null
        /// before then.
        /// </summary>
        MudForm form;

        /// <summary>
        /// Emits a style block, which a media query limits to screens 600px wide or less, that
        /// centres picker popovers; then opens a MudDialog with two fragments. Sequence numbers are
        /// fixed literals, so the diff can match frames between renders.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.AddMarkupContent(0, "<style type=\"text/css\" media=\"screen and (max-width:600px)\">\r\n    .mud-popover:has(.mud-picker) {\r\n        position: fixed !important;\r\n        top: 50% !important;\r\n        left: 50% !important;\r\n        transform: translate(-50%,-50%) !important;\r\n    }\r\n</style>\r\n\r\n");
            builder.OpenComponent<MudBlazor.MudDialog>(1);
            builder.AddAttribute(2, "DialogContent", (RenderFragment)BuildDialogContent);
            // 107 follows the 3 to 106 range that the content fragment's builders use.
            builder.AddAttribute(107, "DialogActions", (RenderFragment)BuildDialogActions);
            builder.CloseComponent();
        }

        /// <summary>
        /// Renders the overlay first; with Absolute it covers only the dialog content. The terms
        /// popover and the grid holding the form come after it.
        /// </summary>
        private void BuildDialogContent(RenderTreeBuilder builder)
        {
            builder.OpenComponent<MudOverlay>(3);
            // Read at render time, so a change to overlayVisible shows only after a re-render.
            builder.AddComponentParameter(4, "Visible", overlayVisible);
            builder.AddComponentParameter(5, "DarkBackground", true);
            builder.AddComponentParameter(6, "Absolute", true);
            builder.AddAttribute(7, "ChildContent", (RenderFragment)(overlay =>
            {
                overlay.OpenComponent<MudProgressCircular>(8);
                overlay.AddComponentParameter(9, "Color", Color.Secondary);
                overlay.AddComponentParameter(10, "Indeterminate", true);
                overlay.CloseComponent();
            }));
            builder.CloseComponent();

            builder.OpenComponent<MudPopover>(12);
            // Bound one way; only OnTermsToggle changes _termsOpen.
            builder.AddComponentParameter(13, "Open", _termsOpen);
            builder.AddComponentParameter(14, "Fixed", true);
            builder.AddComponentParameter(15, "Class", "px-4 pt-4");
            builder.AddComponentParameter(16, "RelativeWidth", true);
            builder.AddAttribute(17, "ChildContent", (RenderFragment)BuildTerms);
            builder.CloseComponent();

            builder.OpenComponent<MudGrid>(50);
            builder.AddAttribute(51, "ChildContent", (RenderFragment)(grid =>
            {
                grid.OpenComponent<MudItem>(52);
                grid.AddComponentParameter(53, "xs", 12);
                grid.AddAttribute(54, "ChildContent", (RenderFragment)BuildForm);
                grid.CloseComponent();
            }));
            builder.CloseComponent();
        }

        private void BuildTerms(RenderTreeBuilder builder)
        {
            builder.OpenElement(18, "div");
            builder.AddAttribute(19, "class", "d-flex flex-column");

            builder.OpenComponent<MudStack>(20);
            builder.AddComponentParameter(21, "Spacing", 1);
            builder.AddAttribute(22, "ChildContent", (RenderFragment)(terms =>
            {
                // AddText uses three sequence numbers (23, 24 and 25 here), so each call starts 5
                // after the previous one: 23, 28, 33, 38.
                AddText(terms, 23, Typo.body1, "Thank you for choosing to download and utilize the Harborline Guide app. By doing so, you agree to the following terms and conditions:");
                AddText(terms, 28, Typo.body2, "1.\tPromotional Texts: By downloading and using our free concierge app, you consent to receive promotional texts from Harborline Guide. These texts may include offers, updates, and other information related to our services. You have the option to opt out of receiving these promotional texts at any time by following the instructions provided in the messages. Standard messaging rates may apply. Your personal information will be handled in accordance with our Privacy Policy.");
                AddText(terms, 33, Typo.body2, "2.\tBooking Services: Our concierge service may facilitate bookings and payments on behalf of guests. Please be aware that there may be additional fees associated with certain bookings. The fees we receive are for making the bookings and not for providing the services themselves. It's important to note that the entity with whom we book the service holds sole liability responsibility for that service. As such, Harborline Guide holds no liability for any issues that may arise from the service provided by the vendor.");
                AddText(terms, 38, Typo.body1, "Thank you for choosing Harborline Guide for your booking needs. Should you have any questions or concerns, please don't hesitate to reach out to us.");
            }));
            builder.CloseComponent();

            builder.OpenComponent<MudButton>(43);
            // The Close button calls the same toggle as the terms link, which sets _termsOpen back
            // to false.
            builder.AddComponentParameter(44, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, OnTermsToggle));
            builder.AddComponentParameter(45, "Class", "ml-auto mr-n3 mb-1");
            builder.AddComponentParameter(46, "Color", Color.Info);
            // Sequence 0 is allowed because each RenderFragment has its own builder and sequence
            // space.
            builder.AddAttribute(47, "ChildContent", (RenderFragment)(content => content.AddContent(0, "Close")));
            builder.CloseComponent();

            builder.CloseElement();
        }

        /// <summary>
        /// Two-way binds validity and errors by hand. Each callback is created with this as
        /// receiver, so assigning success or errors re-renders this component and updates the save
        /// button.
        /// </summary>
        private void BuildForm(RenderTreeBuilder builder)
        {
            builder.OpenComponent<MudForm>(55);
            builder.AddComponentParameter(56, "IsValid", success);
            builder.AddComponentParameter(57, "IsValidChanged", EventCallback.Factory.Create<bool>(this, value => success = value));
            builder.AddComponentParameter(58, "Errors", errors);
            builder.AddComponentParameter(59, "ErrorsChanged", EventCallback.Factory.Create<string[]>(this, value => errors = value));
            builder.AddAttribute(60, "ChildContent", (RenderFragment)BuildFormFields);
            // The reference capture comes after the other attributes, as the render tree requires.
            builder.AddComponentReferenceCapture(106, value => form = (MudForm)value);
            builder.CloseComponent();
        }

        private void BuildFormFields(RenderTreeBuilder builder)
        {
            AddText(builder, 61, Typo.h6, welcomeText);
            AddText(builder, 66, Typo.body1, infoText);

            builder.OpenComponent<MudStack>(71);
            builder.AddComponentParameter(72, "Row", true);
            builder.AddAttribute(73, "ChildContent", (RenderFragment)(row =>
            {
                row.OpenComponent<MudTextField<string>>(74);
                row.AddComponentParameter(75, "Label", "Your booking code");
                row.AddComponentParameter(76, "Clearable", true);
                row.AddComponentParameter(77, "InputMode", InputMode.text);
                // With Required set, MudForm treats an empty value as invalid, so success stays
                // false until a code is typed.
                row.AddComponentParameter(78, "Required", true);
                row.AddComponentParameter(79, "RequiredError", "Your booking code is required!");
                row.AddComponentParameter(80, "Value", bookingCode);
                row.AddComponentParameter(81, "ValueChanged", EventCallback.Factory.Create<string>(this, value => bookingCode = value));
                row.CloseComponent();
            }));
            builder.CloseComponent();

            builder.OpenComponent<MudStack>(83);
            builder.AddComponentParameter(84, "Row", true);
            builder.AddComponentParameter(85, "Spacing", 0);
            builder.AddAttribute(86, "ChildContent", (RenderFragment)(row =>
            {
                row.OpenComponent<MudCheckBox<bool>>(87);
                row.AddComponentParameter(88, "Color", Color.Primary);
                // Required on a bool checkbox treats false as missing, so the terms box must be
                // ticked for the form to be valid.
                row.AddComponentParameter(89, "Required", true);
                row.AddComponentParameter(90, "RequiredError", "You must agree to our terms of service!");
                row.AddComponentParameter(91, "Value", AcceptTerms);
                row.AddComponentParameter(92, "ValueChanged", EventCallback.Factory.Create<bool>(this, value => AcceptTerms = value));
                row.AddAttribute(93, "ChildContent", (RenderFragment)(label =>
                {
                    label.AddContent(94, "Accept our ");
                    label.OpenComponent<MudLink>(95);
                    label.AddComponentParameter(96, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, OnTermsToggle));
                    label.AddComponentParameter(97, "Underline", Underline.Always);
                    label.AddAttribute(98, "ChildContent", (RenderFragment)(link => link.AddContent(99, "terms of service")));
                    label.CloseComponent();
                }));
                row.CloseComponent();
            }));
            builder.CloseComponent();

            // Has no Required parameter, so it never affects form validity.
            builder.OpenComponent<MudCheckBox<bool>>(101);
            builder.AddComponentParameter(102, "Label", "Keep me informed of deals and activities");
            builder.AddComponentParameter(103, "Color", Color.Primary);
            builder.AddComponentParameter(104, "Value", AcceptMarketing);
            builder.AddComponentParameter(105, "ValueChanged", EventCallback.Factory.Create<bool>(this, value => AcceptMarketing = value));
            builder.CloseComponent();
        }

        private void BuildDialogActions(RenderTreeBuilder builder)
        {
            builder.OpenComponent<MudButton>(108);
            builder.AddComponentParameter(109, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, Cancel));
            builder.AddAttribute(110, "ChildContent", (RenderFragment)(content => content.AddContent(0, buttonCancel)));
            builder.CloseComponent();

            builder.OpenComponent<MudButton>(113);
            builder.AddComponentParameter(114, "Variant", Variant.Filled);
            builder.AddComponentParameter(115, "Color", Color.Primary);
            builder.AddComponentParameter(116, "Class", "ml-auto");
            // Example: with no code entered, success is false, so Disabled is true and
            // GuestRegistration cannot be triggered.
            builder.AddComponentParameter(117, "Disabled", !success);
            builder.AddComponentParameter(118, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, GuestRegistration));
            builder.AddAttribute(119, "ChildContent", (RenderFragment)(content => content.AddContent(0, buttonSave)));
            builder.CloseComponent();
        }

        /// <summary>
        /// Opens a MudText at sequence, sets Typo at sequence + 1 and the text at sequence + 2, so
        /// callers must leave three free numbers per call.
        /// </summary>
        private static void AddText(RenderTreeBuilder builder, int sequence, Typo typo, string text)
        {
            builder.OpenComponent<MudText>(sequence);
            builder.AddComponentParameter(sequence + 1, "Typo", typo);
            builder.AddAttribute(sequence + 2, "ChildContent", (RenderFragment)(content => content.AddContent(0, text)));
            builder.CloseComponent();
        }

        /// <summary>
        /// Copies the user's language when one is set, loads the translated texts, then asks for a
        /// re-render so they appear.
        /// </summary>
        protected override async Task OnInitializedAsync()
        {

            if (AppData.UserLanguage != null)
            {
                selectedLanguage = AppData.UserLanguage;
            }
            await ResolveScreenLanguage();
            // ResolveScreenLanguage uses ConfigureAwait(false) and may resume off the renderer's
            // context, so StateHasChanged is run through InvokeAsync.
            await InvokeAsync(StateHasChanged);

        }

        /// <summary>
        /// Closes the dialog as cancelled, so the caller's result has Canceled set and no data.
        /// </summary>
        void Cancel() => MudDialog.Cancel();

        /// <summary>
        /// Shows the overlay, then closes the dialog with Ok carrying bookingCode, which the caller
        /// reads from the DialogResult data.
        /// </summary>
        private async Task GuestRegistration()
        {

            overlayVisible = true;
            await InvokeAsync(StateHasChanged);


            try
            {
                MudDialog.Close(DialogResult.Ok(bookingCode));
            }
            catch (Exception)
            {
            }

            // Hides the overlay again after the close call; any exception from Close was caught
            // above, so this step always runs.
            overlayVisible = false;
            await InvokeAsync(StateHasChanged);
        }

        /// <summary>
        /// Builds an error message from the inner exception's message when there is one, otherwise
        /// from the exception's own message. It posts the message to api/ErrorLogging relative to
        /// the HttpClient base address. Any exception is caught, so logging never throws into the
        /// caller.
        /// </summary>
        private async Task LogExceptionAsync(Exception ex, string location)
        {
            try
            {
                PwaExceptionMessage request = new PwaExceptionMessage()
                {
                    Location = location,
                    Message = ex.InnerException == null ? ex.Message : ex.InnerException.Message
                }; ;

                await _httpClient.PostAsJsonAsync("api/ErrorLogging", JsonSerializer.Serialize(request));

            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// For "en", returns at once and keeps the defaults. Any other value, including null, gets
        /// four translation calls made one after another.
        /// </summary>
        private async Task ResolveScreenLanguage()
        {
            if (selectedLanguage == "en")
            {
                return;
            }

            buttonCancel = await TranslationService.TranslateStayText(selectedLanguage, "Cancel").ConfigureAwait(false);
            buttonSave = await TranslationService.TranslateStayText(selectedLanguage, "Register").ConfigureAwait(false);
            welcomeText = await TranslationService.TranslateStayText(selectedLanguage, "Welcome!!!").ConfigureAwait(false);
            infoText = await TranslationService.TranslateStayText(selectedLanguage, "Please enter the code supplied to you for your personal itinerary.").ConfigureAwait(false);

        }

        /// <summary>
        /// Flips the popover state; the EventCallback that invokes it re-renders the component
        /// afterwards.
        /// </summary>
        private async Task OnTermsToggle()
        {
            _termsOpen = !_termsOpen;
        }

    }
}
