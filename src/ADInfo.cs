using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Pooled label over an AD block's NPC (SceneAdNpc): shows its text and keeps to the NPC's screen
/// position, as MarketInfo does over a market.
/// </summary>
public class ADInfo : PoolObject
{
    [SerializeField] private Text TextInfo;

    private Transform _follow;

    private void LateUpdate()
    {
        // Stays put until SetADInfo gives it something to follow, or once that is gone.
        if (_follow == null || Camera.main == null)
        {
            return;
        }
        transform.position = Camera.main.WorldToScreenPoint(_follow.position);
    }

    public void SetADInfo(int blockIndex, Transform follow, string text)
    {
        _follow = follow;
        TextInfo.text = text;
    }
}
