/*
 * Shows a countdown over a block's screen position. Each FixedUpdate step draws one tick and then
 * decreases _time, and the object hides itself once the count falls below the 60 offset.
 */
using UnityEngine;
using UnityEngine.UI;

public class PlantInfo : MonoBehaviour
{
    [SerializeField] private Image img;
    [SerializeField] private Text text;
    private Vector3 _block_position;
    private int _countdown;
    private int _time;

    private void FixedUpdate()
    {
        if (_time < 60)
        {
            gameObject.SetActive(false);
            return;
        }
        // With countdown 120, the first tick has _time 180 and rotates 360 degrees showing 120,
        // and _time 60 shows 0 at 0 degrees.
        img.transform.eulerAngles = new Vector3(0, 0, (_time - 60) * 1f / _countdown * 360);
        text.text = TimeUtils.GetTimeFormat(TimeUtils.GetTimestamp(_time-- - 60), TimeUtils.TimeFormat[0]);
    }

    void LateUpdate()
    {
        // Runs each frame so the label follows the block as Camera.main moves.
        transform.position = Camera.main.WorldToScreenPoint (_block_position);
    }

    public void SetBlockInfo(Vector3 position, int countdown)
    {
        _block_position = position;
        _countdown = countdown;
        _time = countdown + 60;
    }
}
