/*
 * Offers the player gold for a rewarded video. The amount is set on open from the number of opened
 * blocks. Any Close makes the pig on _blockIndex leave and may show an interstitial ad. A one-shot
 * timer reveals the base close button after 4 delay units.
 */
using System.Collections.Generic;
using Farm.NetRequest;
using MEvent;
using UnityEngine;
using UnityEngine.UI;

public class PiggyGiftDialog : DialogBase
{
    [SerializeField] private Button BtnAD;
    [SerializeField] private Text TextNum;
    private int _blockIndex;
    private int _goldNum;

    protected override void InitUI()
    {
        // num = r * total^0.3 * log10(total) + 1, with r in [1.1, 1.5), and the gold is floor(num
        // * 1000). With 100 open blocks and r = 1.2: 1.2 * 3.981 * 2 + 1 = 10.555, giving 10555; a
        // single open block gives 1000.
        var total = Singleton<WorldMgr>.Instance.GetOpenBlockCount();
        var ratio = Random.Range(11f, 15f) / 10f;
        var num = ratio * Mathf.Pow(total, 0.3f) * (float) System.Math.Log10(total) + 1;
        _goldNum = Mathf.FloorToInt(num * 1000);
        TextNum.text = $"X{_goldNum}";
    }

    protected override void InitEvent()
    {
        Singleton<TimerManager>.Instance.Kill(eTimerName.PiggyGiftBtnShow, this);
        Singleton<TimerManager>.Instance.Launch(eTimerName.PiggyGiftBtnShow, TimeUtils.GetTimerDelay(4), 1, 1, this,
            ShowCloseBtn);
        BtnAD.onClick.AddListener(OnBtnAd);
    }

    /// <summary>
    /// Unless this is called, _blockIndex stays 0 and Close passes 0 to PiggyDisappear.
    /// </summary>
    public void SetBlockIndex(int blockIndex)
    {
        _blockIndex = blockIndex;
    }

    /// <summary>
    /// OnReward ends here too, so the pig leaves whether or not the video was watched.
    /// </summary>
    public override void Close(LayerReturnData data = null)
    {
        base.Close(data);
        Singleton<TimerManager>.Instance.Kill(eTimerName.PiggyGiftBtnShow, this);
        Singleton<PiggyGiftCtrl>.Instance.PiggyDisappear(_blockIndex);
        showInterstitialAd();
    }

    private void showInterstitialAd()
    {
        // An int Random.Range gives 0 to 99, so rand <= 25 matches 26 values: a 26% chance, and
        // only after the tutorial with more than 30 open blocks.
        var rand = Random.Range(0, 100);
        if (Singleton<StorageMgr>.Instance.isFirstComplete()
            && Singleton<WorldMgr>.Instance.GetOpenBlockCount() > 30
            && rand <= 25)
            InterstitialPlugin.Instance.showInterstitialAd();
    }

    private void ShowCloseBtn(params object[] param)
    {
        btnClose.gameObject.SetActive(true);
    }

    private void OnBtnAd()
    {
        var eventDict = new Dictionary<string, object>();
        TalkingDataSDK.OnEvent("佩奇的礼物-广告点击", eventDict);
        Singleton<ADMgr>.Instance.ShowVideoSimplicity(OnReward);
    }

    private void OnReward()
    {
        Singleton<EventSystem>.Instance.FireNextFrame(eEventType.ShowRewardDialog,
            eCommonRewardType.Gold, "gold0", _goldNum);

        StartCoroutine(GameNetMgr.SendADReward(7, "", 1005, 102, _goldNum, 1));

        var eventDict = new Dictionary<string, object>();
        TalkingDataSDK.OnEvent("佩奇的礼物-广告完成", eventDict);
        Close();
    }
}
