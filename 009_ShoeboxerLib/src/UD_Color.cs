using System.Drawing;

namespace ShoeboxerLib;

public static class UD_Color
{
    public static readonly Color UDBLUE = Color.FromArgb(0, 0, 255);
    public static readonly Color UDYELLOW = Color.FromArgb(255, 255, 0);
    public static readonly Color UDRED = Color.FromArgb(255, 0, 0);

    /// <summary>
    /// Colour at t on the ramp low (0), mid (0.5), high (1); t outside 0 to 1 is clamped.
    /// </summary>
    public static Color GetTriColour(double t, Color low, Color mid, Color high)
    {
        t = Math.Max(0, Math.Min(1, t));
        return t < 0.5 ? Lerp(low, mid, t * 2) : Lerp(mid, high, t * 2 - 1);
    }

    private static Color Lerp(Color a, Color b, double t) =>
        Color.FromArgb((int)Math.Round(a.R + (b.R - a.R) * t), (int)Math.Round(a.G + (b.G - a.G) * t), (int)Math.Round(a.B + (b.B - a.B) * t));
}
