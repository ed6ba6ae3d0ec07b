using UnityEngine;

/// <summary>
/// An object handed out and taken back by a Pool.
/// </summary>
public class PoolObject : MonoBehaviour
{
    /// <summary>
    /// Called by Pool.RentObject every time the object is handed out, new or reused, once it is
    /// active; subclasses clear what the last use left behind.
    /// </summary>
    public virtual void OnInit()
    {
    }
}
