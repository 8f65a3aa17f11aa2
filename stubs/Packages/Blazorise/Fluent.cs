// Stands in for the fluent Display, Color and Margin values of the package Blazorise (paid licence, not used):
// each gives the CSS class that the components of this folder write.
namespace Blazorise;

public sealed class Display
{
    private readonly string cssClass;

    private Display(string cssClass) => this.cssClass = cssClass;

    public static Display Flex { get; } = new("d-flex");

    public override string ToString() => cssClass;
}

public sealed class Color
{
    private readonly string name;

    private Color(string name) => this.name = name;

    public static Color Primary { get; } = new("primary");
    public static Color Secondary { get; } = new("secondary");

    public override string ToString() => name;
}

public sealed class Margin
{
    private readonly string size;
    private readonly string side;

    private Margin(string size, string side)
    {
        this.size = size;
        this.side = side;
    }

    public static Margin Is2 { get; } = new("2", "");

    public Margin FromEnd => new(size, "e");

    public override string ToString() => $"m{side}-{size}";
}
