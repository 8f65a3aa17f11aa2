using Microsoft.AspNetCore.Components;

namespace Fendarel.App.Pwa.v2.Client.Pages.Components;

/// <summary>
/// Base of a club page whose content an editor (ClubPageEditable) changes: after a save the page renders its content again.
/// </summary>
public abstract class ClubPageBaseComponent : ComponentBase
{
    public void ResetPage()
    {
        InvokeAsync(StateHasChanged);
    }
}
