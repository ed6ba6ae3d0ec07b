/*
 * Switches the view between the orbiting main camera and a second game camera, using one-second
 * linear DOTween moves driven by the normal, time-scaled update. Both cameras must be registered
 * through SetMainCamera and SetGameCamera before either transition runs. ChangeGameCamera turns
 * off touch input, and ChangeMainCamera turns it back on and fires ChangeMainCameraOver when its
 * rotation tween completes.
 */
using DG.Tweening;
using MEvent;
using UnityEngine;

public class CameraMgr : Singleton<CameraMgr>
{
    private OrbitCamera _orbitCamera;
    private GameCamera _gameCamera;

    public void SetMainCamera(OrbitCamera camera)
    {
        _orbitCamera = camera;
    }

    public void SetGameCamera(GameCamera camera)
    {
        _gameCamera = camera;
    }

    public void ChangeGameCamera()
    {
        _orbitCamera.GetCamera().enabled = false;
        _gameCamera.GetCamera().enabled = true;
        // The game camera starts the tween from the orbit camera's spot so the cut is not visible.
        _gameCamera.transform.position = _orbitCamera.transform.position;
        int index = GameUtils.GetBlockIndex();
        // With no block at that index, the game camera stays active with no tween, and touch input
        // is left as it was.
        if (!WorldMgr.Instance.GetBlock(index, out var block))
        {
            return;
        }
        Vector3 pos = block.transform.position + new Vector3(0, 6.57f, -12);
        _gameCamera.transform.DOMove(pos, 1f).SetEase(Ease.Linear).SetUpdate(UpdateType.Normal, false);
        Vector3 targetRotation = new Vector3(10, 0, 0);
        _gameCamera.transform.DORotate(targetRotation, 1f).SetEase(Ease.Linear).SetUpdate(UpdateType.Normal, false);
        PlayerMgr.Instance.SetTouchState(false);
    }

    public void ChangeMainCamera()
    {
        Vector3 targetPos = _orbitCamera.transform.position;
        _gameCamera.transform.DOMove(targetPos, 1f).SetEase(Ease.Linear).SetUpdate(UpdateType.Normal, false);
        Vector3 targetRotation = new Vector3(60, 0, 0);
        // The cameras swap back only when this tween ends, so the game camera stays visible during
        // the whole return.
        _gameCamera.transform.DORotate(targetRotation, 1f).SetEase(Ease.Linear).SetUpdate(UpdateType.Normal, false)
            .OnComplete(() =>
            {
                _orbitCamera.GetCamera().enabled = true;
                _gameCamera.GetCamera().enabled = false;
                PlayerMgr.Instance.SetTouchState(true);
                EventSystem.Instance.Fire(eEventType.ChangeMainCameraOver);
            });
    }
}
