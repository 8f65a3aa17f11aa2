/*
 * Renders a dialog that collects four contact details and, on confirm, posts them as JSON together
 * with pricing values supplied by the parent. Each text field writes its value back into a private
 * field through a change callback, and the next render reads that field back into the field.
 * ProcessingForm turns the confirm button into a disabled spinner while the request runs. The
 * caller learns the outcome from the dialog result: true for a success status, false for a failing
 * status or a request exception, and a cancelled result from the Cancel button.
 */
using System.Net.Http.Json;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using MudBlazor;
using Fendarel.App.Pwa.v2.Shared.Classes.ServiceBus;

namespace Fendarel.App.Pwa.v2.Client.Pages.Pricing.Components;

public class QuoteForm : ComponentBase
{
    /// <summary>
    /// Relative request paths in Submit resolve against this client's base address.
    /// </summary>
    [Inject] private HttpClient _httpClient { get; set; }

    /// <summary>
    /// Submit and Cancel close the hosting dialog through this instance, which is how the result
    /// reaches the caller.
    /// </summary>
    [CascadingParameter] MudDialogInstance MudDialog { get; set; }

    /// <summary>
    /// These parameters are never shown in the form; Submit copies them into the request body
    /// unchanged.
    /// </summary>
    [Parameter] public decimal SetupFee { get; set; }

    [Parameter] public decimal OngoingFee { get; set; }

    [Parameter] public int TotalLocations { get; set; }
    
    [Parameter] public int TotalRooms { get; set; }
    
    [Parameter] public int PropertyType { get; set; }
    
    [Parameter] public bool AnnualPricing { get; set; }
    
    [Parameter] public string Currency { get; set; }
    
    [Parameter] public string HubSpotPipeline { get; set; }
    
    [Parameter] public string HubSpotStage { get; set; }

    /// <summary>
    /// These fields stay null until the user edits the matching field, and an untouched field is
    /// submitted as null.
    /// </summary>
    string businessName;
    string enquiryName;
    string enquiryEmail;
    string enquiryTel;

    /// <summary>
    /// This is set only in Submit and read by the confirm button to disable itself and swap its
    /// label for a spinner.
    /// </summary>
    bool ProcessingForm { get; set; } = false;

    /// <summary>
    /// Sequence numbers are fixed literals, so each position gets the same number on every render
    /// and the diff can match frames. The helper calls reserve ranges that do not overlap, for
    /// example 14 to 23, then 25 to 34.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<MudBlazor.MudDialog>(0);
        builder.AddAttribute(1, "DialogContent", (RenderFragment)(content =>
        {
            content.OpenComponent<MudGrid>(2);
            content.AddAttribute(3, "ChildContent", (RenderFragment)(grid =>
            {
                grid.OpenComponent<MudItem>(4);
                grid.AddComponentParameter(5, "xs", 12);
                // AddText consumes sequences 7 to 10, which sit between this item's 6 and the
                // divider's 12.
                grid.AddAttribute(6, "ChildContent", (RenderFragment)(item => AddText(item, 7, Typo.h5, "Please enter your details.")));
                grid.CloseComponent();

                grid.OpenComponent<MudDivider>(12);
                grid.CloseComponent();

                // Each call takes eleven sequence slots: the helper uses sequence to sequence+9,
                // and the next call starts one further on.
                AddTextFieldItem(grid, 14, "Your business name", businessName, value => businessName = value);
                AddTextFieldItem(grid, 25, "Your name", enquiryName, value => enquiryName = value);
                AddTextFieldItem(grid, 36, "Your email", enquiryEmail, value => enquiryEmail = value);
                AddTextFieldItem(grid, 47, "Your telephone", enquiryTel, value => enquiryTel = value);

                grid.OpenComponent<MudDivider>(58);
                grid.CloseComponent();

                grid.OpenComponent<MudItem>(60);
                grid.AddComponentParameter(61, "xs", 12);
                grid.AddAttribute(62, "ChildContent", (RenderFragment)(item => AddText(item, 63, Typo.caption, "We will give you call as soon as we can. Keep an eye on your phone or email, we will be in touch :)")));
                grid.CloseComponent();
            }));
            content.CloseComponent();
        }));
        builder.AddAttribute(67, "DialogActions", (RenderFragment)(actions =>
        {
            actions.OpenComponent<MudButton>(68);
            // Because the callback is created with this component as receiver, the component
            // re-renders after the handler runs.
            actions.AddComponentParameter(69, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, Cancel));
            actions.AddAttribute(70, "ChildContent", (RenderFragment)(button => button.AddContent(71, "Cancel")));
            actions.CloseComponent();

            actions.OpenComponent<MudButton>(73);
            actions.AddComponentParameter(74, "Color", Color.Primary);
            actions.AddComponentParameter(75, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, Submit));
            // While true, this disables the button and blocks a second click during an in-flight
            // request.
            actions.AddComponentParameter(76, "Disabled", ProcessingForm);
            actions.AddAttribute(77, "ChildContent", (RenderFragment)(button =>
            {
                // The early return keeps the "Let's Talk" label out of the tree while the spinner
                // and "Processing" text are shown.
                if (ProcessingForm)
                {
                    button.OpenComponent<MudProgressCircular>(78);
                    button.AddComponentParameter(79, "Class", "ms-n1");
                    button.AddComponentParameter(80, "Size", Size.Small);
                    button.AddComponentParameter(81, "Indeterminate", true);
                    button.AddComponentParameter(82, "aria-label", "Circular Loading...");
                    button.CloseComponent();

                    button.OpenComponent<MudText>(84);
                    button.AddComponentParameter(85, "Class", "ms-2");
                    button.AddAttribute(86, "ChildContent", (RenderFragment)(text => text.AddContent(87, "Processing")));
                    button.CloseComponent();
                    return;
                }

                button.OpenComponent<MudText>(88);
                button.AddAttribute(89, "ChildContent", (RenderFragment)(text => text.AddContent(90, "Let's Talk")));
                button.CloseComponent();
            }));
            actions.CloseComponent();
        }));
        builder.CloseComponent();
    }

    /// <summary>
    /// Uses sequence through sequence+3: the component, its Typo, its child content and the text
    /// inside it.
    /// </summary>
    private static void AddText(RenderTreeBuilder builder, int sequence, Typo typo, string text)
    {
        builder.OpenComponent<MudText>(sequence);
        builder.AddComponentParameter(sequence + 1, "Typo", typo);
        builder.AddAttribute(sequence + 2, "ChildContent", (RenderFragment)(inner => inner.AddContent(sequence + 3, text)));
        builder.CloseComponent();
    }

    /// <summary>
    /// The value is captured at render time. The callback stores the user's edit, the component
    /// re-renders, and the stored value is passed back in.
    /// </summary>
    private void AddTextFieldItem(RenderTreeBuilder builder, int sequence, string label, string value, Action<string> setValue)
    {
        builder.OpenComponent<MudItem>(sequence);
        builder.AddComponentParameter(sequence + 1, "xs", 12);
        builder.AddComponentParameter(sequence + 2, "md", 6);
        builder.AddAttribute(sequence + 3, "ChildContent", (RenderFragment)(item =>
        {
            item.OpenComponent<MudTextField<string>>(sequence + 4);
            item.AddComponentParameter(sequence + 5, "Label", label);
            item.AddComponentParameter(sequence + 6, "Variant", Variant.Text);
            item.AddComponentParameter(sequence + 7, "Margin", Margin.Dense);
            item.AddComponentParameter(sequence + 8, "Value", value);
            // The callback's receiver is this component, so the assignment triggers a re-render of
            // the whole form.
            item.AddComponentParameter(sequence + 9, "ValueChanged", EventCallback.Factory.Create<string>(this, setValue));
            item.CloseComponent();
        }));
        builder.CloseComponent();
    }

    protected override async Task OnInitializedAsync()
    {
    }

    protected async Task Submit()
    {
        // Setting this before the first await lets the event render show the spinner while the
        // post is pending.
        ProcessingForm = true;
        StayPricingEnquiryServiceBusBody apiBody = new StayPricingEnquiryServiceBusBody()
        {
            AnnualPricing = AnnualPricing,
            BusinessName = businessName,
            EnquiryEmail = enquiryEmail,
            EnquiryName = enquiryName,
            EnquiryTel = enquiryTel,
            OngoingFee = OngoingFee,
            PropertyType = PropertyType,
            SetupFee = SetupFee,
            TotalLocations = TotalLocations,
            TotalRooms = TotalRooms,
            Currency = Currency,
            HubSpotPipelineCode = HubSpotPipeline,
            HubSpotStage = HubSpotStage
        };
        HttpResponseMessage response;
        try
        {
            // The body is serialized as JSON and posted to a path relative to the client's base
            // address.
            response = await _httpClient.PostAsJsonAsync("api/HubSpot", apiBody);
        }
        catch (HttpRequestException)
        {
            response = null;
        }
        // A null response means an HttpRequestException was caught. Both that case and a non-2xx
        // status close the dialog with Ok(false), and only a success status gives Ok(true).
        // Exceptions of other types are not caught here and propagate out of Submit.
        if (response == null || !response.IsSuccessStatusCode) MudDialog.Close(DialogResult.Ok(false));
        else MudDialog.Close(DialogResult.Ok(true));
    }
    /// <summary>
    /// This closes the dialog with a cancelled result instead of an Ok result, so the caller can
    /// tell a dismissal apart from a failed submission.
    /// </summary>
    void Cancel() => MudDialog.Cancel();
}
