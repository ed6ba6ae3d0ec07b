/*
 * Instantiates a loaded world prefab under worldParent, logging and skipping it when the prefab is
 * null; Awake only logs.
 */
using UnityEngine;

public class LoginWorld : MonoBehaviour
{
    [SerializeField]
    private Transform worldParent;
    private void Awake()
    {
        Debug.Log("LoginWorld -->load ");
        
        
    }

    private void OnCallback(GameObject obj)
    {
        if (obj == null)
        {
            Debug.Log("World Prefab is Null");
            return;
        }
        var world = Instantiate(obj);
        world.transform.SetParent(worldParent);
        Debug.Log("World Prefab LoadFinish");
    }
}
