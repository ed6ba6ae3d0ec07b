using UnityEngine;

/// <summary>
/// The root UI canvas (kept across scenes by Starter). Views and dialogs sit under its lower,
/// normal and upper layers by their level; pooled objects are parked under PoolLayer.
/// </summary>
public class UICanvas : MonoBehaviour
{
    public Transform LowerLayer;
    public Transform NormalLayer;
    public Transform UpperLayer;
    public Transform PoolLayer;

    /// <summary>
    /// Full-screen mask that swallows input while shown (e.g. while an ad plays).
    /// </summary>
    [SerializeField] private GameObject Block;

    private void Awake()
    {
        Singleton<UIManager>.Instance.RegisterUICanvas(this);
        Block.SetActive(false);
    }

    public void ShowBlock()
    {
        Block.SetActive(true);
    }

    public void HideBlock()
    {
        Block.SetActive(false);
    }

    public void CloseLowLayer()
    {
        CloseChildren(LowerLayer);
    }

    public void CloseUpperLayer()
    {
        CloseChildren(UpperLayer);
    }

    /// <summary>
    /// Destroys every child. A layer UIManager has registered goes through UIManager.CloseLayer, so
    /// that it is not left registered once destroyed and a later ShowLayer makes a new one; a layer
    /// whose own Close got here (FishView.OnClose) is unregistered by that Close.
    /// </summary>
    private static void CloseChildren(Transform layer)
    {
        var uiManager = Singleton<UIManager>.Instance;
        for (var i = layer.childCount - 1; i >= 0; i--)
        {
            var child = layer.GetChild(i).gameObject;
            var ui = child.GetComponent<LayerBase>();
            if (ui != null && !ui.Closing && uiManager.GetSingletonUi(ui.UiType, out LayerBase registered) && registered == ui)
            {
                uiManager.CloseLayer(ui);
            }
            else
            {
                Destroy(child);
            }
        }
    }
}
