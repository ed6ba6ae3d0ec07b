/*
 * Keeps a reference to its SceneBlock and tests collisions for objects tagged Player, but neither
 * collision handler does anything when the tag matches.
 */
using UnityEngine;

public class GroundComponent : MonoBehaviour
{
    private SceneBlock _parent;
    public void SetParent(SceneBlock parent)
    {
        _parent = parent;
    }

    private void OnCollisionEnter(Collision collision)
    {
        if (collision.gameObject.CompareTag("Player"))
        {
        }
    }

    private void OnCollisionExit(Collision collision)
    {
        if (collision.gameObject.CompareTag("Player"))
        {
        }
    }
}
