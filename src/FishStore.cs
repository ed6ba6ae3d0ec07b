/*
 * Spins the Round transform forever and fires SellFish when a Player-tagged collider enters its
 * trigger; Mid is exposed as a position for other code.
 */
using DG.Tweening;
using UnityEngine;

public class FishStore : MonoBehaviour
{
    [SerializeField]
    private Transform Round;
    [SerializeField]
    private Transform Mid;

    private void Start()
    {
        if (Round != null)
        {
            // Adds 360 degrees around Y every 20 seconds at constant speed and loops with -1;
            // OnDestroy kills the tween so it does not outlive the object.
            Round.DOLocalRotate(new Vector3(0, 360, 0), 20, RotateMode.WorldAxisAdd)
                .SetEase(Ease.Linear)
                .SetLoops(-1);
        }
    }

    private void OnDestroy()
    {
        if (Round != null)
        {
            Round.DOKill();
        }
    }

    private void OnTriggerEnter(Collider other)
    {
        if (other != null)
        {
            if (other.CompareTag("Player"))
            {
                Singleton<MEvent.EventSystem>.Instance.Fire(eEventType.SellFish);
            }
        }
    }

    public Transform GetMidPosition()
    {
        return Mid;
    }
}
