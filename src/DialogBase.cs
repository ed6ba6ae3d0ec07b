/// <summary>
/// A layer that holds PlayerMgr's UI-ignore count while it is open, so that taps on the world
/// (ScenePlayer, FishingBoat) are ignored under it. The hold is taken when it wakes and given back
/// exactly once, when it is closed or destroyed, whichever comes first.
/// </summary>
public class DialogBase : LayerBase
{
    private bool _holdsUiIgnore;

    protected override void Awake()
    {
        Singleton<PlayerMgr>.Instance.AddUiIgnore();
        _holdsUiIgnore = true;
        base.Awake();
    }

    public override void Close(LayerReturnData data = null)
    {
        ReleaseUiIgnore();
        base.Close(data);
    }

    protected override void OnDestroy()
    {
        ReleaseUiIgnore();
        base.OnDestroy();
    }

    private void ReleaseUiIgnore()
    {
        if (!_holdsUiIgnore)
        {
            return;
        }
        _holdsUiIgnore = false;
        Singleton<PlayerMgr>.Instance.ReduceUiIgnore();
    }
}
