/*
 * Keeps a two-point LineRenderer stretched from a boat to its hooked fish, refreshed every frame
 * from the transforms given to the two setters.
 */
using UnityEngine;

public class BoatLine : PoolObject
{
    [SerializeField]
    private LineRenderer Line;

    private Transform boatTrans;
    private Transform fishTrans;

    public void SetBoatTransform(Transform boat)
    {
        boatTrans = boat;
    }

    public void SetFishTransform(Transform fish)
    {
        fishTrans = fish;
    }

    private void Update()
    {
        // Without a boat the line is left untouched.
        if (boatTrans == null)
        {
            return;
        }

        if (fishTrans != null)
        {
            Line.SetPosition(0, boatTrans.position);
            Line.SetPosition(1, fishTrans.position);
        }
        else
        {
            // With a boat but no fish, both points sit on the boat, so the line collapses to a
            // point.
            Line.SetPosition(0, boatTrans.position);
            Line.SetPosition(1, boatTrans.position);
        }
    }
}
