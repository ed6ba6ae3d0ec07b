/*
 * Drives the startup loading bar. It starts the game logic, fills the slider while the asset
 * bundle preload queue drains, then loads "MainScene" and lets it activate once the bar reaches
 * 0.9. The age tip button opens its dialog over this view.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class LoadingView : LayerBase
{
    [SerializeField] private Slider slider;
    [SerializeField] private Button BtnAgeTip;

    protected override void InitUI()
    {
        BtnAgeTip.onClick.AddListener(OnBtnAgeTip);
        StartCoroutine(LoadScene());
        TDGAScript.TrackNewer("新手-进入游戏-进度条加载", "开始加载进度条", StorageMgr.LOADING_START);
    }

    private void OnBtnAgeTip()
    {
        UIManager.Instance.ShowLayer<AgeTipDialog>(eUIType.AgeTipDialog);
    }

    IEnumerator LoadScene()
    {

        LogicManager.Instance.OnStart();

        slider.value = 0.1f;
        yield return null;
        while (AssetBundleMgr.GetPreLoadAssetBundleQueue().Count > 0)
        {
            // The bar shows GetSize out of 50, so a size of 25 fills half, sampled every 0.1
            // seconds.
            slider.value = LogicManager.GetSize() / 50f;
            yield return new WaitForSeconds(0.1f);
        }

        AsyncOperation async = SceneManager.LoadSceneAsync("MainScene");
        async.allowSceneActivation = false;
        yield return null;

        while (!async.isDone)
        {
            if (async.progress < 0.9f)
            {
                slider.value = async.progress;
            }
            else
            {
                slider.value = 1f;
            }

            // Held-back progress stops at 0.9, which sets the bar to 1 and passes this check.
            // Without it, isDone never turns true.
            if (slider.value >= 0.9f)
            {
                async.allowSceneActivation = true;
            }

            yield return null;
        }
    }
}
