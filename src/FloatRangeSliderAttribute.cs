using UnityEngine;

/// <summary>
/// Marks a FloatRange field with the limits an inspector slider gives its Min and Max.
/// </summary>
public class FloatRangeSliderAttribute : PropertyAttribute
{
    public readonly float Min;
    public readonly float Max;

    public FloatRangeSliderAttribute(float min, float max)
    {
        Min = min;
        Max = max;
    }
}
