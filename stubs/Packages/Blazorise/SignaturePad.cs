// Stands in for the SignaturePad component of the package Blazorise.SignaturePad (paid licence, not used):
// a canvas of the given size and colours that wwwroot/signaturePad.js lets the user draw on with pointer events;
// after each stroke the picture comes back as image bytes through ValueChanged.
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.JSInterop;

namespace Blazorise.SignaturePad;

public enum SignaturePadImageType
{
    Png
}

public class SignaturePad : ComponentBase, IDisposable
{
    private ElementReference canvas;
    private DotNetObjectReference<SignaturePad> self;

    [Inject] private IJSRuntime JS { get; set; }

    [Parameter] public int CanvasWidth { get; set; }
    [Parameter] public int CanvasHeight { get; set; }
    [Parameter] public SignaturePadImageType ImageType { get; set; }
    [Parameter] public string BackgroundColor { get; set; }
    [Parameter] public string PenColor { get; set; }
    [Parameter] public byte[] Value { get; set; }
    [Parameter] public EventCallback<byte[]> ValueChanged { get; set; }

    private string MimeType => "image/" + ImageType.ToString().ToLowerInvariant();

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "canvas");
        builder.AddAttribute(1, "width", CanvasWidth);
        builder.AddAttribute(2, "height", CanvasHeight);
        builder.AddAttribute(3, "style", "touch-action:none");
        builder.AddElementReferenceCapture(4, value => canvas = value);
        builder.CloseElement();
    }

    protected override async Task OnAfterRenderAsync(bool firstRender)
    {
        if (!firstRender)
            return;

        self = DotNetObjectReference.Create(this);
        await using var module = await JS.InvokeAsync<IJSObjectReference>("import", "./_content/Fendarel.Stubs.Packages/signaturePad.js");
        if (module != null)
            await module.InvokeVoidAsync("init", canvas, self, PenColor, BackgroundColor, MimeType,
                Value == null ? null : $"data:{MimeType};base64,{Convert.ToBase64String(Value)}");
    }

    [JSInvokable]
    public Task OnStroke(string dataUrl)
    {
        Value = Convert.FromBase64String(dataUrl[(dataUrl.IndexOf(',') + 1)..]);
        return ValueChanged.InvokeAsync(Value);
    }

    public void Dispose() => self?.Dispose();
}
