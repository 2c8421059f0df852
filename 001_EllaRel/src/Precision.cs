using System;

internal static class Precision
{
    /// <summary>
    /// This is half the single-precision machine epsilon (2^-24).
    /// </summary>
    public const float FLOAT_EPSILON = 5.9604645E-08f;
    /// <summary>
    /// This is 2^-53, so it only absorbs rounding at values near 1. It is too tight for prices of
    /// other magnitudes.
    /// </summary>
    public const double DOUBLE_EPSILON = 1.1102230246251565E-16;

    /// <summary>
    /// The equality check first handles infinities, which would otherwise give NaN - NaN or Inf -
    /// Inf.
    /// </summary>
    public static bool AlmostEquals(this double a, double b, double epsilon = DOUBLE_EPSILON)
    {
        if (a == b) return true;
        return Math.Abs(a - b) < epsilon;
    }

    public static bool AlmostEquals(this float a, float b, float epsilon = FLOAT_EPSILON)
    {
        if (a == b) return true;
        return Math.Abs(a - b) < epsilon;
    }
}
