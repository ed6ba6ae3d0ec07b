using UnityEngine;

/// <summary>
/// The close-up camera that CameraMgr switches to (shaking a tree).
/// </summary>
public class GameCamera : MonoBehaviour
{
    private Camera _camera;

    /// <summary>
    /// Registering in Awake gives CameraMgr the camera before any Start runs, as OrbitCamera does.
    /// </summary>
    private void Awake()
    {
        _camera = GetComponent<Camera>();
        CameraMgr.Instance.SetGameCamera(this);
    }

    public Camera GetCamera()
    {
        return _camera;
    }
}
