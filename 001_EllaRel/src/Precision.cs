using System;

internal static class Precision
{
    /// <summary>
    /// This is half the single-precision machine epsilon (2^-24).
    /// </summary>
    public const float FLOAT_EPSILON = 5.9604645E-08f;
    /// <summary>
    /// This is 2^-53. The double equality check allows four times this, scaled by the larger operand
    /// magnitude when that magnitude exceeds 1, so one-ulp rounding differences pass.
    /// </summary>
    public const double DOUBLE_EPSILON = 1.1102230246251565E-16;

    /// <summary>
    /// The equality check first handles infinities, which would otherwise give NaN - NaN or Inf -
    /// Inf.
    /// </summary>
    public static bool AlmostEquals(this double a, double b, double epsilon = DOUBLE_EPSILON)
    {
        if (a == b) return true;
        return Math.Abs(a - b) < 4 * epsilon * Math.Max(1.0, Math.Max(Math.Abs(a), Math.Abs(b)));
    }

    public static bool AlmostEquals(this float a, float b, float epsilon = FLOAT_EPSILON)
    {
        if (a == b) return true;
        return Math.Abs(a - b) < 4 * epsilon * Math.Max(1f, Math.Max(Math.Abs(a), Math.Abs(b)));
    }
}
