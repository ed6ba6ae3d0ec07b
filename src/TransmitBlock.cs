using static AutoConfig;
using UnityEngine;

/// <summary>
/// A Transmit block whose trigger plays the canoe animation and opens the map view.
/// </summary>
public class TransmitBlock : SceneBlock
{
    [SerializeField]
    private Animation CanoeingAnimation;

    private BoxCollider _boxCollider;

    protected override void SetBlockType()
    {
        _blockType = eBlockType.Transmit;
    }

    protected override void InitBlock()
    {
        _boxCollider = GetComponent<BoxCollider>();
        CanoeingAnimation.Play("idle");
    }

    private void OnTriggerEnter(Collider other)
    {
        if (other == null)
        {
            return;
        }

        if (!other.gameObject.CompareTag("Player"))
        {
            return;
        }

        ScenePlayer player = other.GetComponent<ScenePlayer>();
        // A mounted player is dismounted before the map opens.
        if (player && player.IsUseMount())
        {
            player.OnUseMount();
        }

        CanoeingAnimation.Play("move");
        Singleton<UIManager>.Instance.ShowLayer<MapView>(eUIType.MapView);
    }

    /// <summary>
    /// Any collider leaving resets the canoe, with no tag check.
    /// </summary>
    private void OnTriggerExit(Collider other)
    {
        CanoeingAnimation.Play("idle");
    }
}
