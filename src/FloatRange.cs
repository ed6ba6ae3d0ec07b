using System;

/// <summary>
/// A float band from Min to Max (an inspector value; the NPCs' show range).
/// </summary>
[Serializable]
public struct FloatRange
{
    public float Min;
    public float Max;
}
