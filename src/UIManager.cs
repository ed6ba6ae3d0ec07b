/*
 * Creates, caches and closes UI views on the registered canvas, keeping at most one instance per
 * eUIType in _singletonMap. ShowLayer either reactivates the cached view or loads the prefab named
 * after the enum value. It then parents the view to the canvas sublayer for its level and re-sorts
 * that sublayer's children. Every method touching _uICanvas needs RegisterUICanvas to have been
 * called first. OnStart binds the CloseView event so other code can close a view by type.
 */
using DG.Tweening;
using System.Collections.Generic;
using MEvent;
using UnityEngine;

public class UIManager : Singleton<UIManager>
{
    private readonly Dictionary<eUIType, LayerBase> _singletonMap = new Dictionary<eUIType, LayerBase>();
    private UICanvas _uICanvas;

    /// <summary>
    /// Incremented on every ShowLayer call, giving each shown view a newer order than the last.
    /// </summary>
    private int _showOrder = 0;
    private MainView _mainView;

    public void OnStart()
    {
        Debug.Log("[UIManager:OnStart]");
        Singleton<EventSystem>.Instance.Bind(eEventType.CloseView, OnCloseView);
    }

    public void RegisterUICanvas(UICanvas uICanvas)
    {
        this._uICanvas = uICanvas;
    }

    public void ShowBlock()
    {
        this._uICanvas.ShowBlock();
    }

    public void HideBlock()
    {
        this._uICanvas.HideBlock();
    }
    
    public void ShowMainView()
    {
        // Unity's null check also treats a destroyed view as null, so after CloseAllLayer destroys
        // it the main view is loaded again.
        if (_mainView == null)
        {
            _mainView = ShowLayer<MainView>(eUIType.MainView);
        }
        else
        {
            _mainView.gameObject.SetActive(true);
        }
    }

    public void HideMainView()
    {
        if (_mainView != null)
        {
            _mainView.gameObject.SetActive(false);
        }
    }

    public void CloseAllLayer()
    {
        // Only registered views are destroyed; views of type None are never in the map and are
        // left in place. Destroy takes effect at the end of the frame.
        var enumerator = _singletonMap.GetEnumerator();
        while (enumerator.MoveNext())
        {
            Object.Destroy(enumerator.Current.Value.gameObject);
        }

        _singletonMap.Clear();
    }

    public void CloseLowLayer()
    {
        this._uICanvas.CloseLowLayer();
    }

    public void CloseUpperLayer()
    {
        this._uICanvas.CloseUpperLayer();
    }

    public Transform GetPoolLayer()
    {
        return _uICanvas.PoolLayer;
    }

    public void AddLowerLayer(Transform transform, Vector3 position)
    {
        transform.SetParent(_uICanvas.LowerLayer.transform, false);
        transform.position = position;
    }

    public void AddUpperLayer(Transform transform, Vector3 position)
    {
        transform.SetParent(_uICanvas.UpperLayer, false);
        transform.position = position;
    }

    public T ShowLayer<T>(eUIType uiType, LayerBase.CallbackClose cbClose = null) where T : LayerBase
    {
        // A cached view is reused: it is reactivated, gets a fresh show order and the new close
        // callback, and its sublayer is re-sorted.
        if (GetSingletonUi<T>(uiType, out T uiLayer))
        {
            uiLayer.gameObject.SetActive(true);
            uiLayer.SetShowOrder(_showOrder++);
            uiLayer.SetCallbackClose(cbClose);
            SortUiOfLayer(uiLayer.GetLayerLevel());
            return uiLayer;
        }

        // The prefab is looked up by the enum member's name, e.g. eUIType.MainView loads
        // "MainView".
        var prefabName = System.Enum.GetName(typeof(eUIType), uiType);
        var go = AssetBundleMgr.LoadResUI<GameObject>(uiType,prefabName);
        if (!go)
        {
            Debug.LogErrorFormat("Error:no prefab at {0}", prefabName);
            return default(T);
        }

        var ui = Object.Instantiate(go).GetComponent<T>();
        ui.SetShowOrder(_showOrder++);
        AddLayer(ui,uiType);
        ui.SetCallbackClose(cbClose);
        return ui;
    }

    public void CloseLayer(LayerBase layer)
    {
        if (layer == null || layer.gameObject == null)
        {
            return;
        }
        // Unregistering first lets the next ShowLayer of this type load a new instance instead of
        // returning the destroyed one.
        UnregisterSingletonUi(layer.UiType);
        Object.Destroy(layer.gameObject);
    }

    public bool GetSingletonUi<T>(eUIType uiType, out T layer) where T : LayerBase
    {
        if (uiType == eUIType.None)
        {
            layer = default(T);
            return false;
        }
        if (!_singletonMap.ContainsKey(uiType))
        {
            layer = default(T);
            return false;
        }

        // Returns true whenever the type is registered; the stored layer is cast with as.
        layer = _singletonMap[uiType] as T;
        return true;
    }

    private void RegisterSingletonUi<T>(eUIType uiType, T layer) where  T:LayerBase
    {
        if (uiType == eUIType.None)
        {
            return;
        }

        // The first registration for a type wins; later ones are ignored and their UiType stays
        // unset.
        if (_singletonMap.ContainsKey(uiType))
        {
            return;
        }

        _singletonMap[uiType] = layer;
        layer.UiType = uiType;
    }

    private void UnregisterSingletonUi(eUIType uiType)
    {
        if (uiType == eUIType.None)
        {
            return;
        }
        if (!_singletonMap.ContainsKey(uiType))
        {
            Debug.LogError("Warning:layer type " + uiType + " has not been registered!");
            return;
        }

        _singletonMap.Remove(uiType);

    }


    private void AddLayer(LayerBase layer,eUIType uiType)
    {
        var parent = GetLayerByLevel(layer.GetLayerLevel());
        // With no parent the layer is neither parented nor registered.
        if (parent == null)
        {
            return;
        }
        layer.transform.SetParent(parent, false);
        RegisterSingletonUi(uiType,layer);
        SortUiOfLayer(layer.GetLayerLevel());
    }

    private Transform GetLayerByLevel(eLayerLevel layerLevel)
    {
        Transform parent;
        // upper maps to UpperLayer, none to LowerLayer and every other level to NormalLayer.
        if (layerLevel == eLayerLevel.upper)
        {
            parent = _uICanvas.UpperLayer;
        }
        else if (layerLevel == eLayerLevel.none)
        {
            parent = _uICanvas.LowerLayer;
        }
        else
        {
            parent = _uICanvas.NormalLayer;
        }

        return parent;
    }

    private void SortUiOfLayer(eLayerLevel layerLevel)
    {
        var parent = GetLayerByLevel(layerLevel);
        if (parent == null)
        {
            return;
        }
        List<LayerBase> uiList = new List<LayerBase>();
        for (var i = 0; i < parent.transform.childCount; i++)
        {
            LayerBase layer = parent.transform.GetChild(i).GetComponent<LayerBase>();
            if (layer)
            {
                uiList.Add(layer);
            }
        }

        // Orders by z-index, then by AddOrder. For example, z 1 goes before z 2, and with equal z,
        // AddOrder 3 goes before 5. Later siblings draw on top in Unity UI.
        uiList.Sort((LayerBase a, LayerBase b) =>
        {
            return a.GetZIndex() == b.GetZIndex() ? a.AddOrder - b.AddOrder : a.GetZIndex() - b.GetZIndex();
        });
        var index = 0;
        uiList.ForEach(l=>
            l.gameObject.transform.SetSiblingIndex(index++)
        );
    }

    private void OnCloseView(params object[] args)
    {
        // The first event argument must be an eUIType; unregistered types are ignored.
        eUIType uiType = (eUIType)args[0];
        if (_singletonMap.TryGetValue(uiType, out LayerBase layerBase))
        {
            CloseLayer(layerBase);
        }
    }
}
