/*
 * Animates a fruit bouncing in place along parabolic hops, then replaces it with a pooled UI icon.
 * Start resets the state and computes the first parabola. Update then moves the fruit vertically
 * from its home position each frame, and after the last hop marks it finished so that the next
 * frame destroys it.
 */
using UnityEngine;
using DG.Tweening;

public class Fruit : MonoBehaviour
{
    private int _id;
    private float _a;
    private float _b;
    private float _jumpDuration;
    private float _height;
    private int _count;
    private float _curTime;
    private Vector3 _homePos;
    private Vector3 _tempPos;
    private bool _isEnd;
    private SceneFarmer _sceneFarmer;
    // Start is called before the first frame update
    void Start()
    {
        OnInit();
        CalculateAAndB();   
    }

    // Update is called once per frame
    void Update()
    {
        if (_isEnd)
        {
            Destroy(gameObject);
            return;
        }
        if (_curTime < _jumpDuration)
        {
            // Clamping makes the last frame of a hop land exactly at t = duration, which puts the
            // fruit back on its home height.
            _curTime = Mathf.Clamp(_curTime + Time.deltaTime, 0, _jumpDuration);
            // The offset a·t² + b·t is zero at t = 0 and t = duration and peaks at duration/2; for
            // height 3 and duration 0.8, a = -18.75 and b = 15, giving 3 at t = 0.4.
            _tempPos = _homePos + (_a * Mathf.Pow(_curTime, 2) + _b * _curTime) * Vector3.up;
            transform.position = _tempPos;
        }
        else if (_count > 0)
        {
            // With _count starting at 2, there are three hops: height 3 over 0.8 s, then 1.5 over
            // 0.4 s, then 0.75 over 0.2 s.
            _count--;
            _curTime = 0;
            _height = 0.5f * _height;
            _jumpDuration = 0.5f * _jumpDuration;
            CalculateAAndB();
        }
        else
        {
            _isEnd = true;
            CreateItemIcon();
        }
    }

    private void OnDestroy()
    {
        transform.DOKill();
    }

    public void OnInit(int id)
    {
        _id = id;
        OnInit();
    }

    public void SetSceneFarmer(SceneFarmer sceneFarmer)
    {
        _sceneFarmer = sceneFarmer;
    }

    public void OnInit()
    {
        _isEnd = false;
        _a = 0;
        _b = 0;
        _jumpDuration = 0.8f;
        _height = 3;
        _count = 2;
        _curTime = 0;
        // Home is taken from the current position, so the fruit must already be placed; Start
        // re-runs this reset.
        _homePos = transform.position;
        _tempPos = Vector3.zero;
    }

    private void CalculateAAndB()
    {
        _a = -4 * _height / Mathf.Pow(_jumpDuration, 2);
        _b = _a * -1 * _jumpDuration;
    }

    private void CreateItemIcon()
    {
        if (Singleton<PoolMgr>.Instance.GetPool(AutoConfig.ePoolName.ItemIcon, out Pool pool))
        {
            var fruitItemIcon = pool.RentObject<ItemIcon>();
            if (fruitItemIcon != null && Singleton<UIManager>.Instance.GetSingletonUi<MainView>(eUIType.MainView, out MainView mainView))
            {
                if (_sceneFarmer == null)
                {
                    // Without a farmer, the icon's start point comes from the main view's position
                    // for this id; the farmer case uses the farmer's screen position and mutes the
                    // icon.
                    var screenPos = mainView.GetFruitIconPosition(_id);
                    fruitItemIcon.OnInit(_id, screenPos, null);
                }
                else
                {
                    var mainPos = Camera.main.WorldToScreenPoint(_sceneFarmer.transform.position);
                    fruitItemIcon.OnInit(_id, mainPos, null);
                    fruitItemIcon.SetSound(false);
                    _sceneFarmer = null;
                }
                fruitItemIcon.transform.SetParent(mainView.transform, false);
                fruitItemIcon.transform.position = Camera.main.WorldToScreenPoint(transform.position);
            }
        }
    }

}
