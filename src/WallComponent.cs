/*
 * Sets the parent UnlockBlock's reduce flag while a Player-tagged object touches the wall and its
 * level is locked. SetParent must run before any collision.
 */
using UnityEngine;

public class WallComponent : MonoBehaviour
{
    private UnlockBlock mParent;
    public void SetParent(UnlockBlock parent)
    {
        mParent = parent;
    }

    private void OnCollisionEnter(Collision collision)
    {
        if (collision.transform.CompareTag("Player") && !mParent.IsUnLockLevel())
        {
            mParent.SetReduceFlag(true);
        }
    }

    private void OnCollisionExit(Collision collision)
    {
        // Clears the flag on every exit, whether or not the level is locked.
        if (collision.transform.CompareTag("Player"))
        {
            mParent.SetReduceFlag(false);
        }
    }
}
