using Microsoft.AspNetCore.Components;
using Microsoft.JSInterop;
using MudBlazor;

namespace Fendarel.App.Pwa.v2.Client.Shared;

/// <summary>
/// Tells the guest that a new version of the app is ready (the service worker has one waiting),
/// and reloads into it on request.
/// </summary>
public class UpdateAvailableDetector : ComponentBase, IDisposable
{
    [Inject]
    private IJSRuntime _jsRuntime { get; set; }

    [Inject]
    private ISnackbar Snackbar { get; set; }

    private DotNetObjectReference<UpdateAvailableDetector> dotNetRef;

    protected override async Task OnAfterRenderAsync(bool firstRender)
    {
        if (firstRender)
        {
            dotNetRef = DotNetObjectReference.Create(this);
            await _jsRuntime.InvokeVoidAsync("RegisterUpdateAvailable", dotNetRef);
        }
    }

    [JSInvokable]
    public Task OnUpdateAvailable()
    {
        Snackbar.Add("A new version of the app is ready.", Severity.Info, config =>
        {
            config.RequireInteraction = true;
            config.Action = "Reload";
            config.Onclick = snackbar => _jsRuntime.InvokeVoidAsync("ApplyUpdate").AsTask();
        });

        return Task.CompletedTask;
    }

    public void Dispose()
    {
        dotNetRef?.Dispose();
    }
}
