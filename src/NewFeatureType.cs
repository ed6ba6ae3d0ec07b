/// <summary>
/// A feature the tutorial unlocks (ShowNewFeatureDialog, GetNewFeature).
/// </summary>
public enum NewFeatureType
{
    Warehouse,
    Worker,
}
