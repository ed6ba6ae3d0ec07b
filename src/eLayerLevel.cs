/// <summary>
/// Which canvas layer a view or dialog sits under (UIManager.GetLayerByLevel): none under
/// LowerLayer, upper under UpperLayer, normal (and anything else) under NormalLayer.
/// </summary>
public enum eLayerLevel
{
    none,
    normal,
    upper,
}
