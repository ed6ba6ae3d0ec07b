/*
 * Pins a pooled UI fruit image to a world point by converting that point to screen coordinates
 * every frame with the main camera.
 */
using UnityEngine;
using UnityEngine.UI;

public class PlantIcon : PoolObject
{
    //    成长，膨胀，消失过程中显示的果实图片
    //    成长过程创建后每帧都更新图片的位置，通过方法传入位置
    public Image icon;
    private Vector3 _worldPosition;
    
    public void SetWorldPosition(Vector3 worldPosition)
    {
        _worldPosition = worldPosition;
    }

    void Update()
    {
        // Zero means unset, so an icon placed at the world origin never moves.
        if (_worldPosition == Vector3.zero) return;

        // 转换为屏幕坐标
        transform.position = Camera.main.WorldToScreenPoint(_worldPosition);
    }
}
