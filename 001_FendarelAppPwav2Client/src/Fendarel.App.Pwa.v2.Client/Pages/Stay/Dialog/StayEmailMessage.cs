/*
 * Renders a dialog in which a guest types a name, email, phone number and message, then posts them
 * as a stay email request to the server. On each parameter set, the English texts are swapped for
 * translations and a fresh request object is built from the passed document and the dialog title.
 * The form's validity drives the send button. Sending posts the request, reports the outcome in a
 * snackbar, and closes the dialog. Failures during sending are posted to an error logging endpoint
 * before the user sees a failure message.
 */
#pragma warning disable 1591

namespace Fendarel.App.Pwa.v2.Client.Pages.Stay.Dialog
{
    using System;
    using System.ComponentModel.DataAnnotations;
    using System.Net;
    using System.Net.Http;
    using System.Net.Http.Json;
    using System.Text.Json;
    using System.Threading.Tasks;
    using Microsoft.AspNetCore.Components;
    using Microsoft.AspNetCore.Components.Rendering;
    using Microsoft.AspNetCore.Components.Web;
    using MudBlazor;
    using Newtonsoft.Json;
    using Fendarel.App.Pwa.v2.Client.Shared;
    using Fendarel.App.Pwa.v2.Shared.Classes;
    using Fendarel.App.Pwa.v2.Shared.Classes.ODocs;
    using Fendarel.App.Pwa.v2.Shared.Utils;

    /// <summary>
    /// Builds its markup by hand in BuildRenderTree, which hands off to BuildDialogBody and then to
    /// BuildFormFields. The lifecycle methods fill in the texts and the request object that those
    /// builders read.
    /// </summary>
    public class StayEmailMessage : ComponentBase
    {
        /// <summary>
        /// Set when a send starts; while true, the send button shows a spinner next to
        /// ButtonMessage.
        /// </summary>
        private bool _processing;
        /// <summary>
        /// Mirrors the form's validity through IsValid and IsValidChanged, and the send button is
        /// disabled while it is false. SendMessage also clears it so the button disables during the
        /// post.
        /// </summary>
        private bool success;
        private MudForm form = default!;
        /// <summary>
        /// While true, the dialog body shows a loader instead of the form.
        /// </summary>
        private bool IsLoading = true;
        /// <summary>
        /// Two-way bound to the form's Errors list.
        /// </summary>
        private string[] errors = [];

        [Inject] HttpClient _httpClient { get; set; } = default!;
        [Inject] ISnackbar Snackbar { get; set; } = default!;
        /// <summary>
        /// Cascaded by the MudBlazor dialog host; gives the Title copied into the request and the
        /// Cancel and Close calls.
        /// </summary>
        [CascadingParameter] MudDialogInstance EmailDialog { get; set; } = default!;

        [Parameter] public string UserLanguage { get; set; } = default!;
        /// <summary>
        /// Id becomes MediaId, ActionContent becomes EmailTo, and ButtonTextTranslation is shown as
        /// the dialog title.
        /// </summary>
        [Parameter] public DocumentInteractionReadDto Dto { get; set; } = default!;

        /// <summary>
        /// Label of the send button; it is replaced by a translation and by "Sending..." while a
        /// send runs.
        /// </summary>
        private string ButtonMessage { get; set; } = "Send message";

        /// <summary>
        /// Replaced on every parameter set, so anything already typed is discarded if parameters
        /// are set again.
        /// </summary>
        private StayEmailMessageDto StayEmailMessageDto { get; set; } = new();
        /// <summary>
        /// English defaults that OnParametersSetAsync overwrites with translations when the
        /// language is set and is not "en".
        /// </summary>
        private string LabelName { get; set; } = "Name";
        private string LabelNameRequiredError { get; set; } = "Your name is required!";
        private string LabelEmail { get; set; } = "Email";
        private string LabelEmailRequiredError { get; set; } = "Email is required!";
        private string LabelEmailErrorMessage { get; set; } = "The email address is invalid";
        private string LabelPhone { get; set; } = "Phone";
        private string LabelPhoneRequiredError { get; set; } = "Telephone number is required!";
        private string LabelPhoneErrorMessage { get; set; } = "The telephone number is invalid";
        private string LabelMessage { get; set; } = "Message";
        private string LabelMessageRequiredError { get; set; } = "A message is required!";
        private string ButtonCancel { get; set; } = "Cancel";
        private string SuccessMessage { get; set; } = "Your message has been sent successfully!";
        /// <summary>
        /// Not translated in OnParametersSetAsync; SendMessage translates it only when a non-OK
        /// response comes back.
        /// </summary>
        private string FailedMessage { get; set; } = "Your message could not be sent, please try again!";

        /// <summary>
        /// Sequence numbers are fixed literals that rise through the builder code, so the renderer
        /// can match frames between renders. Keep each one unique and constant when editing.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            // Makes images full width and caps the dialog content at 90% of the viewport height,
            // with vertical scrolling.
            builder.AddMarkupContent(0, "<style>\r\n    img {\r\n        width: 100% !important;\r\n    }\r\n\r\n    .fendarel-dialog-container {\r\n        height: auto;\r\n        min-height: 30vh;\r\n        max-height: 90vh;\r\n        overflow-y: scroll;\r\n        margin-bottom: 5%;\r\n    }\r\n</style>\r\n\r\n");
            builder.OpenComponent<MudDialog>(1);
            // The title is Dto.ButtonTextTranslation shown as an h6 text.
            builder.AddAttribute(2, "TitleContent", (RenderFragment)(title =>
            {
                title.OpenComponent<MudText>(3);
                title.AddComponentParameter(4, "Typo", Typo.h6);
                title.AddAttribute(5, "ChildContent", (RenderFragment)(text => text.AddContent(6, Dto.ButtonTextTranslation)));
                title.CloseComponent();
            }));
            // The body is wrapped in a container that carries the scrolling class from the style
            // block above.
            builder.AddAttribute(7, "DialogContent", (RenderFragment)(content =>
            {
                content.OpenComponent<MudContainer>(8);
                content.AddComponentParameter(9, "Class", "fendarel-dialog-container");
                content.AddAttribute(10, "ChildContent", (RenderFragment)BuildDialogBody);
                content.CloseComponent();
            }));
            builder.CloseComponent();
        }

        /// <summary>
        /// Has two exclusive branches: the loader, which returns early, or the form.
        /// </summary>
        private void BuildDialogBody(RenderTreeBuilder body)
        {
            // The loader branch covers the time OnParametersSetAsync spends awaiting translations.
            if (IsLoading)
            {
                body.OpenElement(11, "div");
                body.AddAttribute(12, "class", "center-screen");
                body.OpenComponent<MudPaper>(13);
                body.AddComponentParameter(14, "Class", "d-flex flex-column flex-grow-1 gap-4");
                body.AddComponentParameter(15, "Elevation", 0);
                body.AddAttribute(16, "ChildContent", (RenderFragment)(outer =>
                {
                    outer.OpenComponent<MudPaper>(17);
                    outer.AddComponentParameter(18, "Class", "d-flex justify-center flex-grow-1");
                    outer.AddComponentParameter(19, "Width", "100%");
                    outer.AddComponentParameter(20, "Height", "64px");
                    outer.AddComponentParameter(21, "Elevation", 0);
                    outer.AddAttribute(22, "ChildContent", (RenderFragment)(inner =>
                    {
                        inner.OpenComponent<InlineLoader>(23);
                        inner.AddComponentParameter(24, "IsLoading", IsLoading);
                        inner.AddComponentParameter(25, "Message", "Time to chat...");
                        inner.CloseComponent();
                    }));
                    outer.CloseComponent();
                }));
                body.CloseComponent();
                body.CloseElement();
                return;
            }

            // IsValid and IsValidChanged form a two-way binding, so the form's callback writes
            // success and the next render enables or disables the send button.
            body.OpenComponent<MudForm>(26);
            body.AddComponentParameter(27, "IsValid", success);
            body.AddComponentParameter(28, "IsValidChanged", EventCallback.Factory.Create<bool>(this, value => success = value));
            body.AddComponentParameter(29, "Errors", errors);
            body.AddComponentParameter(30, "ErrorsChanged", EventCallback.Factory.Create<string[]>(this, value => errors = value));
            body.AddAttribute(31, "ChildContent", (RenderFragment)BuildFormFields);
            // Stores the rendered MudForm instance in form after render; its sequence number 95 is
            // outside the range the fields use.
            body.AddComponentReferenceCapture(95, value => form = (MudForm)value);
            body.CloseComponent();
        }

        /// <summary>
        /// Builds four text fields bound to StayEmailMessageDto through Value and ValueChanged
        /// pairs, followed by a row with the cancel and send buttons.
        /// </summary>
        private void BuildFormFields(RenderTreeBuilder fields)
        {
            fields.OpenComponent<MudTextField<string>>(32);
            fields.AddComponentParameter(33, "Label", LabelName);
            fields.AddComponentParameter(34, "Required", true);
            fields.AddComponentParameter(35, "RequiredError", LabelNameRequiredError);
            fields.AddComponentParameter(36, "Clearable", true);
            fields.AddComponentParameter(37, "autocomplete", "name");
            fields.AddComponentParameter(38, "Value", StayEmailMessageDto.Name);
            fields.AddComponentParameter(39, "ValueChanged", EventCallback.Factory.Create<string>(this, value => StayEmailMessageDto.Name = value));
            fields.CloseComponent();
            fields.AddMarkupContent(40, "\r\n                    ");

            fields.OpenComponent<MudTextField<string>>(41);
            fields.AddComponentParameter(42, "Label", LabelEmail);
            fields.AddComponentParameter(43, "Required", true);
            fields.AddComponentParameter(44, "RequiredError", LabelEmailRequiredError);
            fields.AddComponentParameter(45, "autocomplete", "email");
            // MudBlazor runs this attribute's IsValid check on the value. A new instance is
            // created on every render, so it always carries the current translated error text.
            fields.AddComponentParameter(46, "Validation", new EmailAddressAttribute { ErrorMessage = LabelEmailErrorMessage });
            fields.AddComponentParameter(47, "Value", StayEmailMessageDto.Email);
            fields.AddComponentParameter(48, "ValueChanged", EventCallback.Factory.Create<string>(this, value => StayEmailMessageDto.Email = value));
            fields.CloseComponent();
            fields.AddMarkupContent(49, "\r\n                    ");

            fields.OpenComponent<MudTextField<string>>(50);
            fields.AddComponentParameter(51, "Label", LabelPhone);
            fields.AddComponentParameter(52, "Required", true);
            fields.AddComponentParameter(53, "RequiredError", LabelPhoneRequiredError);
            fields.AddComponentParameter(54, "autocomplete", "tel");
            // Phone format is checked the same way as email, with the translated phone error text.
            fields.AddComponentParameter(55, "Validation", new PhoneAttribute { ErrorMessage = LabelPhoneErrorMessage });
            fields.AddComponentParameter(56, "Value", StayEmailMessageDto.Tel);
            fields.AddComponentParameter(57, "ValueChanged", EventCallback.Factory.Create<string>(this, value => StayEmailMessageDto.Tel = value));
            fields.CloseComponent();
            fields.AddMarkupContent(58, "\r\n                    ");

            // This field has no Required parameter, so the form's validity rests only on name,
            // email and phone.
            fields.OpenElement(59, "div");
            fields.AddAttribute(60, "class", "d-flex");
            fields.OpenComponent<MudTextField<string>>(61);
            fields.AddComponentParameter(62, "Label", LabelMessage);
            fields.AddComponentParameter(63, "Variant", Variant.Text);
            fields.AddComponentParameter(64, "Lines", 5);
            fields.AddComponentParameter(65, "Value", StayEmailMessageDto.Message);
            fields.AddComponentParameter(66, "ValueChanged", EventCallback.Factory.Create<string>(this, value => StayEmailMessageDto.Message = value));
            fields.CloseComponent();
            fields.CloseElement();
            fields.AddMarkupContent(67, "\r\n                    ");

            fields.OpenElement(68, "div");
            fields.AddAttribute(69, "class", "d-flex align-center justify-space-between mt-6");
            fields.OpenComponent<MudButton>(70);
            fields.AddComponentParameter(71, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, Cancel));
            fields.AddAttribute(72, "ChildContent", (RenderFragment)(text => text.AddContent(73, ButtonCancel)));
            fields.CloseComponent();
            fields.AddMarkupContent(74, "\r\n                        ");
            fields.OpenComponent<MudButton>(75);
            fields.AddComponentParameter(76, "Variant", Variant.Filled);
            fields.AddComponentParameter(77, "Color", Color.Primary);
            // Sending is possible only once the form has reported itself valid.
            fields.AddComponentParameter(78, "Disabled", !success);
            fields.AddComponentParameter(79, "Class", "ml-auto");
            fields.AddComponentParameter(80, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, SendMessage));
            fields.AddAttribute(81, "ChildContent", (RenderFragment)(label =>
            {
                // The busy label pairs a small spinner with ButtonMessage, which reads
                // "Sending..." by then.
                if (_processing)
                {
                    label.OpenComponent<MudProgressCircular>(82);
                    label.AddComponentParameter(83, "Class", "ms-n1");
                    label.AddComponentParameter(84, "Size", Size.Small);
                    label.AddComponentParameter(85, "Indeterminate", true);
                    label.AddComponentParameter(86, "aria-label", "Circular Loading...");
                    label.CloseComponent();
                    label.AddMarkupContent(87, "\r\n                                ");
                    label.OpenComponent<MudText>(88);
                    label.AddComponentParameter(89, "Class", "ms-2");
                    label.AddAttribute(90, "ChildContent", (RenderFragment)(text => text.AddContent(91, ButtonMessage)));
                    label.CloseComponent();
                    return;
                }

                label.OpenComponent<MudText>(92);
                label.AddAttribute(93, "ChildContent", (RenderFragment)(text => text.AddContent(94, ButtonMessage)));
                label.CloseComponent();
            }));
            fields.CloseComponent();
            fields.CloseElement();
        }

        /// <summary>
        /// Blazor runs this once before the first OnParametersSetAsync. That method sets IsLoading
        /// back to true before it awaits anything.
        /// </summary>
        protected override async Task OnInitializedAsync()
        {
            await base.OnInitializedAsync();
            IsLoading = false;
        }

        protected override async Task OnParametersSetAsync()
        {
            // Shows the loader for any render that happens while the translations below are
            // awaited.
            IsLoading = true;
            // Each text is fetched with its own sequential call, so there are thirteen awaits in a
            // row. FailedMessage is not among them.
            if(UserLanguage != null && UserLanguage != "en")
            {
                ButtonMessage = await TranslationService.TranslateStayText(UserLanguage, "Send message").ConfigureAwait(false);
                ButtonCancel = await TranslationService.TranslateStayText(UserLanguage, "Cancel").ConfigureAwait(false);
                LabelName = await TranslationService.TranslateStayText(UserLanguage, "Name").ConfigureAwait(false);
                LabelNameRequiredError = await TranslationService.TranslateStayText(UserLanguage, "Your name is required!").ConfigureAwait(false);
                LabelEmail = await TranslationService.TranslateStayText(UserLanguage, "Email").ConfigureAwait(false);
                LabelEmailRequiredError = await TranslationService.TranslateStayText(UserLanguage, "Email is required!").ConfigureAwait(false);
                LabelEmailErrorMessage = await TranslationService.TranslateStayText(UserLanguage, "The email address is invalid").ConfigureAwait(false);
                LabelPhone = await TranslationService.TranslateStayText(UserLanguage, "Phone").ConfigureAwait(false);
                LabelPhoneRequiredError = await TranslationService.TranslateStayText(UserLanguage, "Telephone number is required!").ConfigureAwait(false);
                LabelPhoneErrorMessage = await TranslationService.TranslateStayText(UserLanguage, "The telephone number is invalid").ConfigureAwait(false);
                LabelMessage = await TranslationService.TranslateStayText(UserLanguage, "Message").ConfigureAwait(false);
                LabelMessageRequiredError = await TranslationService.TranslateStayText(UserLanguage, "A message is required!").ConfigureAwait(false);
                SuccessMessage = await TranslationService.TranslateStayText(UserLanguage, "Your message has been sent successfully!").ConfigureAwait(false);
            }

            // LogDateTime records when the parameters were set, not when the message is sent.
            StayEmailMessageDto = new StayEmailMessageDto()
            {
                LogDateTime = DateTimeOffset.Now,
                MediaId = Dto.Id,
                EmailTo = Dto.ActionContent,
                Title = EmailDialog.Title
            };

            IsLoading = false;
        }

        /// <summary>
        /// Closes the dialog with a canceled result, without posting anything.
        /// </summary>
        void Cancel() => EmailDialog.Cancel();

        /// <summary>
        /// Any exception while translating or posting lands in the catch block. Every path ends
        /// with a re-render and closing the dialog with Ok(true), whether or not the send
        /// succeeded.
        /// </summary>
        private async Task SendMessage()
        {
            try
            {
                _processing = true;
                // Disables the send button for the duration of the post.
                success = false;
                if(UserLanguage != "en")
                {
                    ButtonMessage = await TranslationService.TranslateStayText(UserLanguage, "Sending...").ConfigureAwait(false);
                }
                else
                {
                    ButtonMessage = "Sending...";
                }
                // The body is the text produced by Newtonsoft serialization, which PostAsJsonAsync
                // then encodes as a JSON string value.
                var response = await _httpClient.PostAsJsonAsync("api/StayEmail", JsonConvert.SerializeObject(StayEmailMessageDto));
                // Only exactly 200 counts as success; other status codes, such as 201 or 204, go
                // to the failure branch.
                if (response.StatusCode == HttpStatusCode.OK)
                {
                    Snackbar.Add(SuccessMessage, Severity.Success);
                }
                else
                {
                    if(UserLanguage != "en")
                    {
                        // The failure text is translated here, at the moment it is needed.
                        Snackbar.Add(await TranslationService.TranslateStayText(UserLanguage, FailedMessage), Severity.Error);
                    }
                    else
                    {
                        Snackbar.Add(FailedMessage, Severity.Error);
                    }
                    
                }

            }
            catch (Exception ex)
            {
                // Logs first, then shows the untranslated FailedMessage whatever the user's
                // language.
                await LogExceptionAsync(ex, "Fendarel.App.Client.Pages.Documents.Dialog.StayEmailMessage");
                Snackbar.Add(FailedMessage, Severity.Error);
            }

            // Re-renders through the dispatcher, then closes the dialog; the snackbar message
            // stays visible after the dialog is gone.
            await InvokeAsync(StateHasChanged);
            this.EmailDialog.Close(DialogResult.Ok(true));
        }

        /// <summary>
        /// Posts the location and message to the logging endpoint. When there is an inner
        /// exception, only its message is sent, one level deep.
        /// </summary>
        private async Task LogExceptionAsync(Exception ex, string location)
        {
            try
            {
                var exception = new PwaExceptionMessage()
                {
                    Location = location,
                    Message = ex.InnerException == null ? ex.Message : ex.InnerException.Message
                };
                // Any exception from this post is swallowed, so a logging failure never replaces
                // the failure message the caller shows.
                await _httpClient!.PostAsJsonAsync("api/ErrorLogging", System.Text.Json.JsonSerializer.Serialize(exception));
            }
            catch (Exception)
            {
            }
        }
    }
}
