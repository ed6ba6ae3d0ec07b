/*
 * Scene root for fishing. Awake publishes this object through the static Instance, and Start opens
 * the FishView layer before spawning the boat prefab as a child. On request it wires a named
 * BoatLine child between a rod point and a hooked fish.
 */
using UnityEngine;

public class FishWorld : MonoBehaviour
{
    [SerializeField]
    private FishCamera FishCamera;
    [SerializeField]
    private Transform BoatLines;
    [SerializeField]
    private FishStore FishStore;
    
    private Transform _fishingBoat;
    public static FishWorld Instance;

    private void Awake()
    {
        Instance = this;
    }

    private void Start()
    {
        Singleton<UIManager>.Instance.ShowLayer<FishView>(eUIType.FishView, null);
        CreateBoat();
    }

    public Transform GetFishStore()
    {
        return FishStore.GetMidPosition();
    }

    /// <summary>
    /// Does nothing if the fish already owns a line or no child named BoatLine plus the index
    /// exists, so rod indices must match the child naming.
    /// </summary>
    public void SetBoatLineInfo(int index, Transform boat, Transform fish)
    {
        FishBase fishBase = fish.GetComponent<FishBase>();
        if (fishBase.GetBoatLine() != null)
        {
            return;
        }
        Transform boatLine = BoatLines.Find($"BoatLine{index}");
        if (boatLine == null)
        {
            return;
        }
        boatLine.gameObject.SetActive(true);
        BoatLine line = boatLine.GetComponent<BoatLine>();
        line.SetBoatTransform(boat);
        line.SetFishTransform(fish);
        fishBase.SetBoatLine(line);
    }

    public FishCamera GetFishCamera()
    {
        return FishCamera;
    }

    public Transform GetFishingBoat()
    {
        return _fishingBoat;
    }
    
    private void CreateBoat()
    {
        GameObject boatPrefab = AssetBundleMgr.LoadRes<GameObject>(AssetBundlePath.PrefabPlayer, "FishingBoat");
        GameObject boat = Instantiate(boatPrefab);
        _fishingBoat = boat.transform;
        // Because this is set before parenting with worldPositionStays false, (15,0,-35) becomes
        // the local position under FishWorld.
        _fishingBoat.position = new Vector3(15, 0, -35);
        _fishingBoat.SetParent(transform, false);
    }
}
