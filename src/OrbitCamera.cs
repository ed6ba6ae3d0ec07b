/*
 * Registers itself with CameraMgr as the main camera on Awake and, in LateUpdate, keeps itself a
 * fixed distance behind the focus along the direction of its Euler angle. With angle (60,0,0) and
 * distance 5, the look direction is (0,-0.866,0.5), so the camera sits at focus + (0, 4.33, -2.5).
 */
using UnityEngine;

public class OrbitCamera : MonoBehaviour
{
    [SerializeField, Range(1f, 100f)]
    private float distance = 5f;

    [SerializeField]
    private Vector3 angle;

    [SerializeField]
    private Camera camera;

    private Transform _focus;

    private void Awake()
    {
        CameraMgr.Instance.SetMainCamera(this);
    }

    private void LateUpdate()
    {
        // With no focus set the camera stays where it is.
        if (_focus == null)
        {
            return;
        }
        Quaternion targetAngle = Quaternion.Euler(angle);
        Vector3 lookDirection = targetAngle * Vector3.forward;
        Vector3 cameraPos = _focus.position - lookDirection * distance;
        transform.SetPositionAndRotation(cameraPos, targetAngle);
    }

    public Camera GetCamera()
    {
        return camera;
    }

    public void SetFocus(Transform focus)
    {
        _focus = focus;
    }
}
