/*
 * Flies a plant icon, chosen by id, to a target position over 0.5 seconds, then hands it back to
 * the ItemIcon pool, runs the caller's callback and, unless SetSound(false) was called, plays a
 * collection sound.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class ItemIcon : PoolObject
{
    private Image _img;

    private bool _isSound = true;
    private CommonFunc _endCallback;

    void Awake()
    {
        _img = GetComponentInChildren<Image>();
    }

    private void OnDestroy()
    {
        // Stops a running move so RecoverSelf is not called on a destroyed object.
        transform.DOKill();
    }


    public void OnInit(int id, Vector3 endPosition, CommonFunc callback = null)
    {
        var sprite = AssetBundleMgr.LoadRes<Sprite>(AssetBundlePath.PlantIcon, id.ToString());
        _img.sprite = sprite;
        _img.SetNativeSize();
        // Overrides the native size just set, so every icon shows at 50×50.
        _img.GetComponent<RectTransform>().sizeDelta = new Vector2(50, 50);

        _endCallback = callback;
        transform.DOMove(endPosition, 0.5f).SetUpdate(UpdateType.Normal).SetEase(Ease.OutSine).OnComplete(RecoverSelf);
    }

    public void SetSound(bool sound)
    {
        _isSound = sound;
    }

    private void RecoverSelf()
    {
        if (Singleton<PoolMgr>.Instance.GetPool(AutoConfig.ePoolName.ItemIcon, out var pool))
        {
            pool.GiveBackObject(this);
        }

        _endCallback?.Invoke();
        if (_isSound) Singleton<AudioMgr>.Instance.PlayOneSound("iconCollection");
    }
}
