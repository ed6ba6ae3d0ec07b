using System;
using System.Globalization;
using UnityEngine;

public static class MathUtils
{
    private static readonly string[] Units = { "K", "M", "B" };

    /// <summary>
    /// A compact count for labels. Below 1000 the whole number ("999"); from 1000 on, thousands (K),
    /// millions (M) or billions (B) with up to two decimals, trailing zeros dropped: 1000 "1K",
    /// 1500 "1.5K", 12345 "12.34K", 2500000 "2.5M", 3e9 "3B". Digits are cut, never rounded up, so a
    /// label never shows more than the amount (999999 is "999.99K"). Negative amounts get a "-".
    /// </summary>
    public static string GetShowNum(float num)
    {
        double abs = Math.Abs(num);
        decimal value = double.IsNaN(abs) ? 0m : (decimal)Math.Min(abs, 1e27);
        string sign = num <= -1f ? "-" : "";
        if (value < 1000m)
        {
            return sign + decimal.Truncate(value).ToString(CultureInfo.InvariantCulture);
        }
        int unit = 0;
        value /= 1000m;
        while (value >= 1000m && unit < Units.Length - 1)
        {
            value /= 1000m;
            unit++;
        }
        value = decimal.Truncate(value * 100m) / 100m;
        return sign + value.ToString("0.##", CultureInfo.InvariantCulture) + Units[unit];
    }

    /// <summary>
    /// The point at t (0 to 1) on the quadratic Bézier curve from p0 to p2 with control point p1.
    /// </summary>
    public static Vector3 GetBezierPoint(float t, Vector3 p0, Vector3 p1, Vector3 p2)
    {
        float u = 1f - t;
        return u * u * p0 + 2f * u * t * p1 + t * t * p2;
    }
}
