using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Base of every view and dialog. A layer builds itself when its object wakes (InitUI, then
/// InitEvent), whether UIManager instantiated it or a scene placed it, and ticks OnUpdate every
/// frame. Its level, z-index and close button are set on the prefab.
/// </summary>
public class LayerBase : MonoBehaviour
{
    public delegate void CallbackClose(LayerReturnData data);

    // Prefab values: the canvas layer this sits under, and its draw rank there (UIManager sorts
    // ascending by zIndex, then by AddOrder).
    [SerializeField] private eLayerLevel layerLevel = eLayerLevel.normal;
    [SerializeField] private int zIndex;

    /// <summary>
    /// Closes the layer when clicked. Left unset on prefabs without one.
    /// </summary>
    [SerializeField] protected Button btnClose;

    protected eUIType _uiType = eUIType.None;
    private CallbackClose _callbackClose;

    /// <summary>
    /// The type UIManager registered this layer under; None for a layer it does not track.
    /// </summary>
    public eUIType UiType
    {
        get { return _uiType; }
        set { _uiType = value; }
    }

    /// <summary>
    /// The show counter value of the latest ShowLayer of this layer.
    /// </summary>
    public int AddOrder { get; private set; }

    /// <summary>
    /// Set once Close has begun; UICanvas then leaves the unregistering to Close.
    /// </summary>
    internal bool Closing { get; private set; }

    protected virtual void Awake()
    {
        // Bound here rather than in InitEvent, which many subclasses override without calling base.
        if (btnClose != null)
        {
            btnClose.onClick.AddListener(() => Close());
        }
        InitUI();
        InitEvent();
    }

    // Subclasses that declare their own Update (MapView) hide this one; they have no OnUpdate.
    private void Update()
    {
        OnUpdate();
    }

    protected virtual void InitUI()
    {
    }

    protected virtual void InitEvent()
    {
    }

    protected virtual void OnUpdate()
    {
    }

    protected virtual void OnEnable()
    {
    }

    protected virtual void OnDestroy()
    {
    }

    /// <summary>
    /// Runs before the close callback and before the layer is taken down.
    /// </summary>
    protected virtual void OnClose()
    {
    }

    public void SetCallbackClose(CallbackClose callback)
    {
        _callbackClose = callback;
    }

    public void SetShowOrder(int order)
    {
        AddOrder = order;
    }

    public int GetZIndex()
    {
        return zIndex;
    }

    public eLayerLevel GetLayerLevel()
    {
        return layerLevel;
    }

    /// <summary>
    /// OnClose, then the close callback with data (at most once), then UIManager removes and
    /// destroys the layer.
    /// </summary>
    public virtual void Close(LayerReturnData data = null)
    {
        Closing = true;
        OnClose();
        var callback = _callbackClose;
        _callbackClose = null;
        if (callback != null)
        {
            callback(data);
        }
        Singleton<UIManager>.Instance.CloseLayer(this);
    }
}
