using UnityEngine;

/// <summary>
/// Holds a serialized Animation reference and defines no behaviour of its own.
/// </summary>
public class SceneCanoeing : MonoBehaviour
{
    [SerializeField]
    private Animation ani;
}
