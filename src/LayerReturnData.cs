/// <summary>
/// What a layer hands to its close callback (LayerBase.Close). It carries nothing itself; it is only
/// passed through.
/// </summary>
public class LayerReturnData
{
}
