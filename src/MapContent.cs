/*
 * Drags this transform sideways by the pointer's x delta, keeping local x within -1450 to -85.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class MapContent : MonoBehaviour, IDragHandler
{
    float _offsetX;

    public void OnDrag(PointerEventData eventData)
    {
        Vector3 pos = transform.localPosition;
        pos.x += eventData.delta.x;
        // A drag that would leave the range is dropped whole rather than clamped to the edge.
        if (pos.x >= -1450 && pos.x <= -85)
            transform.localPosition = pos;
    }
}
