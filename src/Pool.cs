using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Instances of one prefab. Returned instances wait, inactive, under UIManager's pool layer and are
/// handed out again before new ones are made; one destroyed meanwhile (say its layer was closed
/// while it was out) is dropped.
/// </summary>
public class Pool
{
    private readonly GameObject _prefab;
    private readonly Stack<PoolObject> _free = new Stack<PoolObject>();

    public Pool(GameObject prefab)
    {
        _prefab = prefab;
    }

    internal GameObject Prefab
    {
        get { return _prefab; }
    }

    /// <summary>
    /// An active instance, reused or new, after its OnInit; null when there is none to give.
    /// </summary>
    public T RentObject<T>() where T : PoolObject
    {
        PoolObject obj = null;
        // Unity's == is true for a destroyed object, so those are skipped.
        while (obj == null && _free.Count > 0)
        {
            obj = _free.Pop();
        }
        if (obj == null)
        {
            if (_prefab == null)
            {
                return null;
            }
            var go = Object.Instantiate(_prefab);
            // Parked until the caller places it, so a scene switch does not take it.
            go.transform.SetParent(Singleton<UIManager>.Instance.GetPoolLayer(), false);
            obj = go.GetComponent<PoolObject>();
            if (obj == null)
            {
                Object.Destroy(go);
                return null;
            }
        }
        obj.gameObject.SetActive(true);
        obj.OnInit();
        return obj as T;
    }

    /// <summary>
    /// Deactivates the object and parks it under the pool layer. A destroyed object or one already
    /// returned is ignored.
    /// </summary>
    public void GiveBackObject(PoolObject obj)
    {
        if (obj == null || _free.Contains(obj))
        {
            return;
        }
        obj.gameObject.SetActive(false);
        obj.transform.SetParent(Singleton<UIManager>.Instance.GetPoolLayer(), false);
        _free.Push(obj);
    }
}
