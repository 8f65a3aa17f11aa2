using System.Drawing;

namespace Fendarel.App.Pwa.v2.Shared.Utils;

public static class ColorGradientUtils
{
    /// <summary>
    /// The perceived brightness of a colour, from 0 (black) to 1 (white).
    /// </summary>
    public static double getBrightness(Color color)
    {
        return Math.Sqrt(0.299 * color.R * color.R + 0.587 * color.G * color.G + 0.114 * color.B * color.B) / 255;
    }
}
