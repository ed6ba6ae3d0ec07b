/*
 * Keeps this pooled UI element over a world transform by projecting its position to screen space
 * each frame.
 */
using UnityEngine;

/// <summary>
/// 市场交易
/// </summary>
public class MarketInfo : PoolObject
{
    private Transform _parent = null;

    private void Update()
    {
        if (_parent == null) { return; }
        transform.position = Camera.main.WorldToScreenPoint(_parent.transform.position);
    }

    public void SetMarketInfo(int index, Transform parent)
    {
        _parent = parent;
    }
}
