/*
 * Keeps a UI panel 100 screen pixels above a tracked world object every frame, and does nothing
 * until SetAttachObj provides a target.
 */
using UnityEngine;

public class FarmerBillboard : MonoBehaviour
{
    private Transform _attachObj;

    private void Update()
    {
        if (_attachObj != null)
        {
            // 将物体的世界坐标转换为屏幕坐标
            Vector3 screenPosition = Camera.main.WorldToScreenPoint(_attachObj.position);

            // 将面板移动到屏幕坐标位置
            screenPosition.y += 100f;

            transform.position = screenPosition;
        }
    }

    public void SetAttachObj(Transform obj)
    {
        _attachObj = obj;
    }
}
