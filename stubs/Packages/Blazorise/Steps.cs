// Stands in for the Steps, Step and StepPanel components and StepNavigationContext of the package Blazorise
// (paid licence, not used): the step items in their declared order, only the selected step's panel shown,
// NextStep/PreviousStep move through the items and NavigationAllowed may refuse a move.
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;

namespace Blazorise;

public class StepNavigationContext
{
    /// <summary>1-based index of the selected step (0 when none is selected).</summary>
    public int CurrentStepIndex { get; init; }

    /// <summary>1-based index of the step asked for.</summary>
    public int NextStepIndex { get; init; }
}

public class Steps : ComponentBase
{
    private readonly List<string> names = new();

    [Parameter] public string SelectedStep { get; set; }
    [Parameter] public EventCallback<string> SelectedStepChanged { get; set; }
    [Parameter] public Func<StepNavigationContext, bool> NavigationAllowed { get; set; }
    [Parameter] public RenderFragment Items { get; set; }
    [Parameter] public RenderFragment Content { get; set; }

    public Task NextStep() => GoTo(names.IndexOf(SelectedStep) + 1);

    public Task PreviousStep() => GoTo(names.IndexOf(SelectedStep) - 1);

    internal void Register(string name)
    {
        if (!names.Contains(name))
            names.Add(name);
    }

    internal void Unregister(string name) => names.Remove(name);

    private async Task GoTo(int next)
    {
        if (next < 0 || next >= names.Count)
            return;
        var context = new StepNavigationContext { CurrentStepIndex = names.IndexOf(SelectedStep) + 1, NextStepIndex = next + 1 };
        if (NavigationAllowed != null && !NavigationAllowed(context))
            return;

        SelectedStep = names[next];
        StateHasChanged();
        await SelectedStepChanged.InvokeAsync(SelectedStep);
    }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<CascadingValue<Steps>>(0);
        builder.AddComponentParameter(1, "Value", this);
        builder.AddComponentParameter(2, "IsFixed", true);
        builder.AddComponentParameter(3, "ChildContent", (RenderFragment)(inner =>
        {
            inner.OpenElement(0, "ul");
            inner.AddAttribute(1, "class", "steps");
            inner.AddAttribute(2, "style", "display:flex;justify-content:center;gap:1.5rem;list-style:none;padding:0");
            inner.AddContent(3, Items);
            inner.CloseElement();
            Html.Element(inner, 4, "div", "steps-content", Content);
        }));
        builder.CloseComponent();
    }
}

public class Step : ComponentBase, IDisposable
{
    [CascadingParameter] private Steps Parent { get; set; }

    [Parameter] public string Name { get; set; }
    [Parameter] public RenderFragment ChildContent { get; set; }

    protected override void OnInitialized() => Parent.Register(Name);

    /// <summary>
    /// A step here renders only its content and does nothing when clicked, whereas a Blazorise Step
    /// draws a numbered marker and, when clicked, asks Steps to select it.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        var active = Parent.SelectedStep == Name;
        builder.OpenElement(0, "li");
        builder.AddAttribute(1, "class", active ? "step active" : "step");
        builder.AddAttribute(2, "style", active ? "font-weight:bold" : "opacity:0.6");
        builder.AddContent(3, ChildContent);
        builder.CloseElement();
    }

    public void Dispose() => Parent.Unregister(Name);
}

public class StepPanel : ComponentBase
{
    [CascadingParameter] private Steps Parent { get; set; }

    [Parameter] public string Name { get; set; }
    [Parameter] public RenderFragment ChildContent { get; set; }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        if (Parent.SelectedStep == Name)
            Html.Element(builder, 0, "div", "step-panel active", ChildContent);
    }
}
