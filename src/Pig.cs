using DG.Tweening;
using UnityEngine;

/// <summary>
/// The gift pig that PiggyGiftCtrl puts on a block. The player walking into it opens the pig gift for its
/// block; closing the gift makes PiggyGiftCtrl send it away (MoveOutOfScreen) and schedule the next one.
/// </summary>
public class Pig : MonoBehaviour
{
    private readonly float LeaveDistance = 30f;
    private readonly float LeaveTime = 3f;
    private bool _leaving;

    private void OnTriggerEnter(Collider other)
    {
        if (_leaving || other == null || !other.CompareTag("Player"))
        {
            return;
        }

        // While another pig's gift is open, this one waits, so that gift keeps its own block.
        if (Singleton<UIManager>.Instance.GetSingletonUi<PiggyGiftDialog>(eUIType.PiggyGiftDialog, out _))
        {
            return;
        }

        Singleton<PiggyGiftCtrl>.Instance.OpenView();
        if (Singleton<UIManager>.Instance.GetSingletonUi<PiggyGiftDialog>(eUIType.PiggyGiftDialog, out var dialog)
            && dialog != null)
        {
            // The dialog hands this index back to PiggyDisappear when it closes.
            dialog.SetBlockIndex(GameUtils.GetBlockIndex(transform.position));
        }
    }

    /// <summary>
    /// Walks away off the screen and is destroyed. The gift is over, so the next pig may open it again.
    /// </summary>
    public void MoveOutOfScreen()
    {
        _leaving = true;
        Singleton<PiggyGiftCtrl>.Instance.ResetCD();
        var target = transform.position + Vector3.forward * LeaveDistance;
        transform.LookAt(target);
        transform.DOMove(target, LeaveTime).SetEase(Ease.Linear).OnComplete(() => Destroy(gameObject));
    }
}
