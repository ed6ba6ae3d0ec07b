/*
 * Tree-shaking view. It turns swipes of the first touch into TreeShake events and shows the share
 * of apples still on the tree in a slider fed by AppleDrop events. Opening hides the main view and
 * can show a one-time shake tip; closing restores the main camera and the main view.
 */
using MEvent;
using UnityEngine;
using UnityEngine.UI;

public class TreeView : LayerBase
{
    [SerializeField]
    private Slider slider;
    [SerializeField]
    private Transform TreeTips;

    private float deltaTime = 0.0f;

    private Vector2 _touchPoint;

    private EventObject _appleDropEO;

    protected override void InitUI()
    {
        Singleton<UIManager>.Instance.HideMainView();

        // Shows the tip when StorageMgr reports it unseen, then sets the FSHARKTREE pref.
        if(!StorageMgr.isFShakeTree())
        {
            TreeTips.gameObject.SetActive(true);
            PlayerPrefs.SetInt(StorageMgr.FSHARKTREE, 1);
        }
    }

    protected override void InitEvent()
    {
        // The returned handle is kept so that OnDestroy can unbind exactly this handler.
        _appleDropEO = Singleton<EventSystem>.Instance.Bind(eEventType.AppleDrop, OnAppleDrop);
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
        Singleton<EventSystem>.Instance.UnBind(_appleDropEO);
    }

    protected override void OnUpdate()
    {
        // Exponential average of frame time that moves 10% toward each new unscaled delta.
        deltaTime += (Time.unscaledDeltaTime - deltaTime) * 0.1f;

        if (Input.touchCount > 0)
        {
            var t0 = Input.GetTouch(0);
            if (t0.phase == TouchPhase.Began)
            {
                _touchPoint = t0.position;
            }
            else if (t0.phase == TouchPhase.Ended)
            {
                _touchPoint = Vector3.zero;
            }
            else if (t0.phase == TouchPhase.Moved)
            {
                // Fires the distance moved since the last Began or Moved point: going from
                // (100,200) to (103,204) sends 5.
                var delta = t0.position - _touchPoint;
                _touchPoint = t0.position;
                Singleton<EventSystem>.Instance.Fire(eEventType.TreeShake, delta.magnitude);
            }
        }
    }

    public override void Close(LayerReturnData data = null)
    {
        // Restoring the camera and main view here undoes what opening the view hid.
        base.Close(data);
        Singleton<CameraMgr>.Instance.ChangeMainCamera();
        Singleton<UIManager>.Instance.ShowMainView();
    }


    private void OnAppleDrop(params object[] args)
    {
        var dropCount = (int)args[0];
        var maxCount = (int)args[1];
        // The slider shows the apples remaining: 3 dropped out of 10 gives 0.7.
        UpdateSlider(maxCount - dropCount, maxCount);
    }
    public void UpdateSlider(int value, int count)
    {
        // The division is in float, so a count of 0 gives Infinity or NaN rather than an
        // exception.
        slider.value = value * 1.0f / count;
    }
}
