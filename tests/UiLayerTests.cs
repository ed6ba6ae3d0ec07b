using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// The UI layer framework (UIManager through LayerBase/DialogBase, UICanvas) and the object pools.
public class UiLayerTests : IDisposable
{
    private readonly string _dir = Path.Combine(Path.GetTempPath(), "farm-ui-" + Guid.NewGuid().ToString("N"));
    private readonly UICanvas _canvas;

    private static UIManager Ui => Singleton<UIManager>.Instance;
    private static PlayerMgr Player => Singleton<PlayerMgr>.Instance;

    public UiLayerTests()
    {
        Ui.CloseAllLayer();
        EngineHost.Reset();
        Directory.CreateDirectory(_dir);
        Application.dataPath = _dir;
        _canvas = EngineHost.CreateRoot("UICanvas UICanvas").GetComponent<UICanvas>();
        while (Player.GetUiIgnore())
        {
            Player.ReduceUiIgnore();
        }
    }

    public void Dispose()
    {
        Ui.CloseAllLayer();
        EngineHost.Reset();
        Directory.Delete(_dir, true);
    }

    /// <summary>Writes &lt;dataPath&gt;/&lt;bundle&gt;/&lt;name&gt;.prefab, where AssetBundleMgr looks for it.</summary>
    private void WritePrefab(string bundle, string name, string text)
    {
        Directory.CreateDirectory(Path.Combine(_dir, bundle));
        File.WriteAllText(Path.Combine(_dir, bundle, name + ".prefab"), text);
    }

    private void UiPrefab(eUIType type, string settings = "")
    {
        WritePrefab("ui_" + type.ToString().ToLower(), type.ToString(), type + " " + type + " " + settings);
    }

    private static List<string> Children(Transform layer)
    {
        var names = new List<string>();
        for (var i = 0; i < layer.childCount; i++)
        {
            names.Add(layer.GetChild(i).name);
        }
        return names;
    }

    // ---- show: one instance per type, under the layer of its level (none is written 0: a prefab's "none"
    // means unset), sorted by z-index then show order ----

    [Fact]
    public void ShowLayer_ReusesTheInstanceAndPlacesItByLevel()
    {
        UiPrefab(eUIType.AgeTipDialog);
        UiPrefab(eUIType.GuideView, "LayerBase.layerLevel=0");
        UiPrefab(eUIType.ToastDialog, "LayerBase.layerLevel=upper");

        var first = Ui.ShowLayer<AgeTipDialog>(eUIType.AgeTipDialog);
        var second = Ui.ShowLayer<AgeTipDialog>(eUIType.AgeTipDialog);
        var guide = Ui.ShowLayer<GuideView>(eUIType.GuideView);
        var toast = Ui.ShowLayer<ToastDialog>(eUIType.ToastDialog);

        Assert.Same(first, second);
        Assert.Equal(1, _canvas.NormalLayer.childCount);
        Assert.Same(_canvas.NormalLayer, first.transform.parent);
        Assert.Same(_canvas.LowerLayer, guide.transform.parent);
        Assert.Same(_canvas.UpperLayer, toast.transform.parent);
        Assert.True(Ui.GetSingletonUi(eUIType.GuideView, out GuideView found) && found == guide);
    }

    [Fact]
    public void ShowLayer_SortsByZIndexThenByLatestShow()
    {
        UiPrefab(eUIType.GuideView, "LayerBase.zIndex=1");
        UiPrefab(eUIType.AgeTipDialog, "LayerBase.zIndex=1");
        UiPrefab(eUIType.ToastDialog, "LayerBase.zIndex=0");

        Ui.ShowLayer<GuideView>(eUIType.GuideView).name = "guide";
        Ui.ShowLayer<AgeTipDialog>(eUIType.AgeTipDialog).name = "age";
        Ui.ShowLayer<ToastDialog>(eUIType.ToastDialog).name = "toast";
        Assert.Equal(new[] { "toast", "guide", "age" }, Children(_canvas.NormalLayer));

        // Showing an open layer again brings it to the top of its z-index.
        Ui.ShowLayer<GuideView>(eUIType.GuideView);
        Assert.Equal(new[] { "toast", "age", "guide" }, Children(_canvas.NormalLayer));
    }

    // ---- close: OnClose, the callback with its data (once), then UIManager lets the layer go ----

    [Fact]
    public void Close_RunsTheCallbackWithItsDataThenTheLayerGoes()
    {
        UiPrefab(eUIType.AgeTipDialog);
        var got = new List<LayerReturnData>();
        var dialog = Ui.ShowLayer<AgeTipDialog>(eUIType.AgeTipDialog, d => got.Add(d));
        var data = new LayerReturnData();

        dialog.Close(data);
        dialog.Close(data);
        EngineHost.RunFrame();

        Assert.Equal(new[] { data }, got);
        Assert.True(dialog == null);
        Assert.False(Ui.GetSingletonUi(eUIType.AgeTipDialog, out AgeTipDialog _));
        Assert.NotSame(dialog, Ui.ShowLayer<AgeTipDialog>(eUIType.AgeTipDialog));
    }

    [Fact]
    public void BtnClose_ClosesEvenWhenInitEventIsOverridden()
    {
        // CommonAlertDialog overrides InitEvent without calling base; btnClose is its placeholder child.
        UiPrefab(eUIType.CommonAlertDialog);
        var closed = 0;
        var alert = Ui.ShowLayer<CommonAlertDialog>(eUIType.CommonAlertDialog, d => closed++);
        alert.transform.Find("btnClose").GetComponent<Button>().onClick.Invoke();
        EngineHost.RunFrame();
        Assert.Equal(1, closed);
        Assert.True(alert == null);
    }

    [Fact]
    public void SceneLayer_BuildsItselfOnWakeAndClosesWithoutUIManager()
    {
        var toast = EngineHost.CreateRoot("ToastDialog ToastDialog\n  text Text inactive").GetComponent<ToastDialog>();
        Assert.True(toast.transform.Find("text").gameObject.activeSelf);

        toast.Close();
        EngineHost.RunFrame();
        Assert.True(toast == null);
    }

    // ---- dialogs hold PlayerMgr's UI-ignore count while open, and give it back exactly once ----

    [Fact]
    public void Dialogs_HoldTheUiIgnoreUntilEachIsGone()
    {
        UiPrefab(eUIType.AgeTipDialog);
        UiPrefab(eUIType.GameAgreementDialog);
        UiPrefab(eUIType.GuideView);

        Ui.ShowLayer<GuideView>(eUIType.GuideView);
        Assert.False(Player.GetUiIgnore());

        var age = Ui.ShowLayer<AgeTipDialog>(eUIType.AgeTipDialog);
        Ui.ShowLayer<AgeTipDialog>(eUIType.AgeTipDialog);
        Ui.ShowLayer<GameAgreementDialog>(eUIType.GameAgreementDialog);
        Assert.True(Player.GetUiIgnore());

        // Closed, then destroyed at the end of the frame: one hold given back, the other dialog's kept.
        age.Close();
        EngineHost.RunFrame();
        Assert.True(Player.GetUiIgnore());

        // Destroyed without Close.
        Ui.CloseAllLayer();
        EngineHost.RunFrame();
        Assert.False(Player.GetUiIgnore());
        Ui.ShowLayer<AgeTipDialog>(eUIType.AgeTipDialog);
        Assert.True(Player.GetUiIgnore());
    }

    // ---- canvas: closing a layer's children also unregisters the layers among them ----

    [Fact]
    public void CloseLowLayer_DestroysItsChildrenAndAShowAfterMakesANewLayer()
    {
        UiPrefab(eUIType.GuideView, "LayerBase.layerLevel=0");
        var guide = Ui.ShowLayer<GuideView>(eUIType.GuideView);
        var other = EngineHost.CreateRoot("Label");
        Ui.AddLowerLayer(other.transform, Vector3.zero);

        Ui.CloseLowLayer();
        EngineHost.RunFrame();

        Assert.True(guide == null);
        Assert.True(other == null);
        var again = Ui.ShowLayer<GuideView>(eUIType.GuideView);
        Assert.True(again != null);
        Assert.Same(_canvas.LowerLayer, again.transform.parent);
    }

    // ---- pools: a returned object is handed out again before a new one, a destroyed one never ----

    private Pool StartPool()
    {
        WritePrefab("pool", "TestSlider", "TestSlider FishSlider");
        Singleton<AutoConfig>.Instance.o_config_pool_map = new Dictionary<int, AutoConfig.o_config_pool>
        {
            { 1, new AutoConfig.o_config_pool { id = 1, name = AutoConfig.ePoolName.FruitCorn, resBundle = "pool", resName = "TestSlider" } },
        };
        Singleton<PoolMgr>.Instance.OnStart();
        Assert.True(Singleton<PoolMgr>.Instance.GetPool(AutoConfig.ePoolName.FruitCorn, out var pool));
        return pool;
    }

    [Fact]
    public void Pool_HandsBackAReturnedObjectBeforeMakingANewOne()
    {
        var pool = StartPool();
        var a = pool.RentObject<FishSlider>();
        var b = pool.RentObject<FishSlider>();
        Assert.NotSame(a, b);
        Assert.True(a.gameObject.activeSelf);

        a.AddValue(0.6f);
        pool.GiveBackObject(a);
        pool.GiveBackObject(a);
        Assert.False(a.gameObject.activeSelf);
        Assert.Same(_canvas.PoolLayer, a.transform.parent);

        var again = pool.RentObject<FishSlider>();
        Assert.Same(a, again);
        Assert.True(again.gameObject.activeSelf);
        // OnInit ran: the slider starts from 0 again, so 0.5 does not fill it.
        Assert.False(again.AddValue(0.5f));
        // It was given back twice but is handed out once.
        Assert.NotSame(a, pool.RentObject<FishSlider>());
    }

    [Fact]
    public void Pool_NeverHandsOutADestroyedObject()
    {
        var pool = StartPool();
        var parked = pool.RentObject<FishSlider>();
        var kept = pool.RentObject<FishSlider>();
        var shown = pool.RentObject<FishSlider>();
        pool.GiveBackObject(parked);
        UnityEngine.Object.Destroy(parked.gameObject);
        pool.GiveBackObject(kept);
        // Out on the lower layer when it is closed, and given back in the same frame.
        Ui.AddLowerLayer(shown.transform, Vector3.zero);
        Ui.CloseLowLayer();
        pool.GiveBackObject(shown);
        EngineHost.RunFrame();

        // A second OnStart (the loading screen after a fish trip) keeps the pool and what it holds.
        Singleton<PoolMgr>.Instance.OnStart();
        Assert.True(Singleton<PoolMgr>.Instance.GetPool(AutoConfig.ePoolName.FruitCorn, out var same));
        Assert.Same(pool, same);

        Assert.Same(kept, pool.RentObject<FishSlider>());
        var fresh = pool.RentObject<FishSlider>();
        Assert.True(fresh != null);
        Assert.DoesNotContain(fresh, new[] { kept, parked, shown });
        Assert.True(fresh.gameObject.activeInHierarchy);
    }
}
