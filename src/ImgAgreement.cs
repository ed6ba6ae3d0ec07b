/*
 * Lets the agreement image be dragged vertically only: each drag adds the pointer's y delta and
 * clamps the local y between MinHeight and MaxHeight.
 */
using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// 游戏协议图
/// </summary>
public class ImgAgreement : MonoBehaviour , IDragHandler
{
    [SerializeField] private float MinHeight;
    [SerializeField] private float MaxHeight;

    public void OnDrag(PointerEventData eventData)
    {
        Vector3 pos = transform.localPosition;
        Vector3 position = new Vector3(pos.x, pos.y + eventData.delta.y, pos.z);
        // With y at 100, a delta of 50 and MaxHeight 120, the result is clamped to 120.
        if (position.y > MaxHeight)
        {
            position.y = MaxHeight;
        }
        else if (position.y < MinHeight)
        {
            position.y = MinHeight;
        }
        transform.localPosition = position;
    }
}
