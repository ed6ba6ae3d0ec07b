/*
 * Runs the first-time tutorial as a step machine whose current step is persisted in StorageMgr's
 * sData.GuideStep. OnInit either shows the background story or resumes the guide at the saved
 * step. When the guide is unfinished, OnStart binds handlers that move the step forward when
 * plants change stage, blocks are unlocked, items are sold, the story ends or a guide text
 * finishes typing. Handlers write the new step into sData before asking GuideView to show or hide
 * the tip whose array index is that step's enum value, and several show helpers check the stored
 * step, so that order matters. OnGuideComplete stores eGuideStep.Count and the FIRST_COMPLETE
 * PlayerPrefs flag; OnEnd releases the bindings and kills two dialog timers.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using MEvent;

/// <summary>
/// 新手引导
/// </summary>
public class GuideMgr : Singleton<GuideMgr>
{
    /// <summary>
    /// True from StartGuide until OnGuideComplete; IsInGuide exposes it to other systems.
    /// </summary>
    private bool _inGuide = false;
    /// <summary>
    /// One-shot latch for OnPlayerEnterPlantBlock. It lives only in memory, so each new session can
    /// show the sow prompt once again.
    /// </summary>
    private bool _isShowSow = false;//第一次进入，是否已经提示过播种

    /// <summary>
    /// Block indices compared with the first argument of the AddBlock event in OnAddBlock; any
    /// other index leaves the guide unchanged.
    /// </summary>
    private const int GuideOpenBlockIndex = 463;//解锁的木牌
    private const int GuideWarehouseIndex = 466;//解锁仓库
    private const int GuideOpenStoreIndex = 464;//解锁礼品店
    private const int GuideOpenAppleIndex = 325;//解锁果树园
    private const int GuideOpenStrengthIndex = 372;//解锁强化
    private const int GuideOpenWorkerIndex = 419;//解锁工人

    /// <summary>
    /// Handles are kept so OnEnd can unbind them; all stay null when OnStart returns early because
    /// the guide is already finished.
    /// </summary>
    private EventObject _playerDoActionEO = null;                   //执行某个动作
    private EventObject _playerEnterPlantBlockEO = null;            //进入种植地块
    private EventObject _plantChangeStageCompleteEO = null;         //改变某个阶段的显示
    private EventObject _addBlockEO = null;                         //解锁某个地块
    private EventObject _sellItemEO = null;                         //售卖
    private EventObject _storyViewPlayEndEO = null;                 //剧情播放结束事件
    private EventObject _AutoPlayEndEO = null;                      //自动播放结束事件

    private GuideView _view = null;

    public void OnStart()
    {
        Debug.Log("[GuideMgr:OnStart]");
        // When the guide is already complete, no handlers are bound, so no event in this class can
        // move the step.
        bool isFinish = Singleton<StorageMgr>.Instance.isFirstComplete();
        //新手教程结束 除非删除本地数据，否则不会再进入教程
        if (isFinish) return;

        //启动事件注册
        var eventSystem = Singleton<EventSystem>.Instance;
        _playerDoActionEO = eventSystem.Bind(eEventType.PlayerDoAction, OnPlayerDoAction);                                          //比如玩家点击了收获，表示收获对应的对话的框可以关闭了
        _playerEnterPlantBlockEO = eventSystem.Bind(eEventType.PlayerEnterPlantBlock, OnPlayerEnterPlantBlock);
        _plantChangeStageCompleteEO = eventSystem.Bind(eEventType.PlantChangeStageComplete,OnPlantChangeStageComplete);           //整块地图改变状态  比如进入第一状态、成熟状态
        _addBlockEO = eventSystem.Bind(eEventType.AddBlock, OnAddBlock);                                                            //解锁地块 根据索引处理对应的位置需要显示哪段对话
        _sellItemEO = eventSystem.Bind(eEventType.SellItem, OnSellItem);                                                            //售卖 处理对应的位置需要显示哪段对话
        _storyViewPlayEndEO = eventSystem.Bind(eEventType.StoryViewPlayEnd, onStoryPlayEnd);                                        //剧情语音播放完成 则开启找游戏中对应的引导
        // GuideTextPlayEnd carries a GuideText's index, which OnNextStep reads as the step that
        // just finished.
        _AutoPlayEndEO = eventSystem.Bind(eEventType.GuideTextPlayEnd, OnNextStep);                                                                   //自动播放结束事件，判断是否需要继续下一步
    }

    public void OnEnd()
    {
        var eventSystem = Singleton<EventSystem>.Instance;
        eventSystem.UnBind(_playerDoActionEO);
        eventSystem.UnBind(_playerEnterPlantBlockEO);
        eventSystem.UnBind(_plantChangeStageCompleteEO);
        eventSystem.UnBind(_addBlockEO);
        eventSystem.UnBind(_sellItemEO);
        eventSystem.UnBind(_storyViewPlayEndEO);
        eventSystem.UnBind(_AutoPlayEndEO);

        // These dialog timers are keyed by timer name plus step, so each step's timer has to be
        // killed on its own.
        var timerMgr = Singleton<TimerManager>.Instance;
        timerMgr.Kill(eTimerName.GuideDialog, eGuideStep.Sell);
        timerMgr.Kill(eTimerName.GuideDialog, eGuideStep.WarehouseTip);
    }

    /// <summary>
    /// 一进入游戏
    /// </summary>
    public void OnInit()
    {
        bool isFinish = Singleton<StorageMgr>.Instance.isFirstComplete();         //新手引导的流程是否完成
        bool isStoryPlayEnd = Singleton<StorageMgr>.Instance.isStoryPlayEnd();    //游戏中的背景故事剧情是否第一次播放过
        // The story always comes first: when it has not played, the guide is not started here but
        // later by onStoryPlayEnd, once StoryView closes. When both are done, nothing is shown.
        if (!isStoryPlayEnd)                   //背景剧情没有播放过
        {
            StartPlayBackgroundStory();                                           //播放背景剧情
        }
        else if (!isFinish)                    //新手引导播放过，但是没有结束
        {
            StartGuide();                                                         //播放新手引导流程
        }
    }

    /*************************        事件响应        ************************/

    /// <summary>
    /// 进入到种植块
    /// </summary>
    /// <param name="args"></param>
    private void OnPlayerEnterPlantBlock(params System.Object[] args)
    {
        //第一次开始的时候，因为这个事件会触发多次
        if (!_isShowSow)
        {
            _isShowSow = true;
            // Only steps up to Sow are pulled to Sow, so entering a block later in the guide never
            // rewinds progress.
            if (Singleton<StorageMgr>.Instance.sData.GuideStep <= eGuideStep.Sow)   //显示分两种，一种是可操作下，第一次进入到game的时候显示，一种是操作事件后显示
            {
                Singleton<StorageMgr>.Instance.sData.GuideStep = eGuideStep.Sow;            //目前阶段是引导播种，在进入了种植块后更改为引导播种，本质上是相等的，为的是保证每次不管是否播放的是第一次播放
                // Hides every tip whose index is below Sow's, clearing leftover earlier prompts
                // before the sow tip is shown.
                _view.HideTip(Singleton<StorageMgr>.Instance.sData.GuideStep);
                OnGuideSow();
            }
        }
    }

    private void OnSellItem(params System.Object[] args)
    {
        // Selling counts as a guide step only while the guide is unfinished, and it jumps the
        // stored step straight to WarehouseTip.
        if (!Singleton<StorageMgr>.Instance.isFirstComplete())
        {
            TDGAScript.TrackNewer("新手-进入游戏-售卖", "新手售卖", StorageMgr.SELL);   //完成售卖
            Singleton<StorageMgr>.Instance.sData.GuideStep = eGuideStep.WarehouseTip;   //完成售卖才进入以下阶段
        }
    }

    private void OnNextStep(params System.Object[] args)
    {
        // args[0] must be a boxed int; the GuideText index is read as an eGuideStep. Example: an
        // index equal to BaseOperate runs OnGuideHide(BaseOperate), which stores Sow, and then
        // OnGuide gets BaseOperate+1, which OnGuide ignores unless that value is BaseOperate.
        eGuideStep step = (eGuideStep)args[0];
        OnGuideHide(step);              //隐藏上一步
        int intStep = ((int)args[0] + 1);
        OnGuide((eGuideStep)intStep);   //显示下一步
    }

    private void onStoryPlayEnd(params System.Object[] args)
    {
        StartGuide();                   //显示新手引导
    }

    public bool IsInGuide()
    {
        return _inGuide;
    }

    /// <summary>
    /// 开始播放背景剧情
    /// </summary>
    private void StartPlayBackgroundStory()
    {
        Singleton<UIManager>.Instance.ShowLayer<StoryView>(eUIType.StoryView);
    }

    /// <summary>
    /// 开始新手引导的流程
    /// </summary>
    private void StartGuide()
    {
        // _view is assigned only here, and the handlers that call _view rely on StartGuide having
        // already run.
        _inGuide = true;
        _view = Singleton<UIManager>.Instance.ShowLayer<GuideView>(eUIType.GuideView);
        //播放进入游戏主页面剧情
        eGuideStep step = Singleton<StorageMgr>.Instance.sData.GuideStep;        //引导阶段
        OnGuide(step);
    }

    /// <summary>
    /// 显示基础的操作按钮
    /// </summary>
    private void OnGuideBaseOperate()
    {
        // The show helpers that carry this guard do nothing unless the stored step matches, which
        // is why callers store the step first.
        if (Singleton<StorageMgr>.Instance.sData.GuideStep != eGuideStep.BaseOperate) return;
        _view.ShowGuideTip(eGuideStep.BaseOperate);
    }
    /// <summary>
    /// 播种效果
    /// </summary>
    private void OnGuideSow()
    {
        if (Singleton<StorageMgr>.Instance.sData.GuideStep != eGuideStep.Sow)
            return;
        _isADEnhance = true;
        _view.ShowGuideTip(Singleton<StorageMgr>.Instance.sData.GuideStep);
    }
    /// <summary>
    /// 浇水一次播放
    /// </summary>
    private void OnGuideWatering()
    {
        if (Singleton<StorageMgr>.Instance.sData.GuideStep != eGuideStep.Watering)
            return;
        _isADEnhance = false;
        _view.ShowGuideTip(Singleton<StorageMgr>.Instance.sData.GuideStep);
    }
    /// <summary>
    /// 浇水第二次
    /// </summary>
    private void OnGuideWatering2()
    {
        if (Singleton<StorageMgr>.Instance.sData.GuideStep != eGuideStep.Watering2)
            return;
        _view.ShowGuideTip(Singleton<StorageMgr>.Instance.sData.GuideStep);
    }
    /// <summary>
    /// 收获提示
    /// </summary>
    private void OnGuideHarvest()
    {
        if (Singleton<StorageMgr>.Instance.sData.GuideStep != eGuideStep.Harvest)
            return;
        _view.ShowGuideTip(Singleton<StorageMgr>.Instance.sData.GuideStep);
    }
    private void OnGuideOpenBlock()
    {
        if (Singleton<StorageMgr>.Instance.sData.GuideStep != eGuideStep.OpenBlock)
            return;
        // Gold granted when the open-block step starts; the reward dialog is fired on the next
        // frame rather than inside this event handler.
        int rewardNum = 600;
        //播放播种的资源效果，延迟处理
        Singleton<EventSystem>.Instance.FireNextFrame(eEventType.ShowRewardDialog, eCommonRewardType.Gold, "gold0", rewardNum);

        _view.ShowGuideTip(Singleton<StorageMgr>.Instance.sData.GuideStep);
    }

    /// <summary>
    /// Reached when the block GuideOpenBlockIndex is unlocked: the OpenBlock tip is swapped for the
    /// BlinkBoxTip tip, and the stored step is updated in between.
    /// </summary>
    private void OnOpenBlockComplete()
    {
        _view.HideGuideTip(eGuideStep.OpenBlock);
        Singleton<StorageMgr>.Instance.sData.GuideStep = eGuideStep.BlinkBoxTip;        //同时更新珍藏区的颜色
        _view.ShowGuideTip(eGuideStep.BlinkBoxTip);
    }

    /// <summary>
    /// Unlike the guarded helpers, this one sets the step itself, so it shows the Sell tip from any
    /// step.
    /// </summary>
    private void OnGuideSell()
    {
        Singleton<StorageMgr>.Instance.sData.GuideStep = eGuideStep.Sell;
        _view.ShowGuideTip(eGuideStep.Sell);
    }
    private void OnGuideApple()
    {
        Singleton<StorageMgr>.Instance.sData.GuideStep = eGuideStep.AppleTreeTip;
        _view.ShowGuideTip(eGuideStep.AppleTreeTip);

        // The apple-tree tip is the last step: the guide is completed right away, which overwrites
        // the step just stored with Count.
        OnGuideComplete();
    }

    private void OnGuideStrength()
    {
        Singleton<StorageMgr>.Instance.sData.GuideStep = eGuideStep.StrengthTip;     //引导的步骤
        _view.ShowGuideTip(eGuideStep.StrengthTip);     //显示某一步的引导
    }

    private void OnGuideWarehouseTip()
    {
        if (Singleton<StorageMgr>.Instance.sData.GuideStep != eGuideStep.WarehouseTip)
            return;
        _view.ShowGuideTip(eGuideStep.WarehouseTip);
    }

    private bool _isADEnhance = false;
    public void GuideADEnhance(bool ret)
    {
    }

    /// <summary>
    /// 新手机制完成
    /// </summary>
    public void OnGuideComplete()
    {
        _inGuide = false;
        Singleton<StorageMgr>.Instance.sData.GuideStep = eGuideStep.Count;     //记录引导完成
        PlayerPrefs.SetInt(StorageMgr.FIRST_COMPLETE, 1);
        Singleton<EventSystem>.Instance.Fire(eEventType.GuideComplete);
        TalkingDataSDK.OnGuideFinished(StorageMgr.GetUserName(), "新手教程完成!");
        Dictionary<string, object> dic = new Dictionary<string, object>();
        TalkingDataSDK.OnEvent("新手教程完成!", dic);
    }

    private void OnAddBlock(params System.Object[] args)
    {
        // args[0] must be a boxed int block index. The worker case only shows the feature dialog
        // and does not change the step.
        int index = (int)args[0];
        switch (index)
        {
            case GuideOpenBlockIndex:
                OnOpenBlockComplete();
                break;
            case GuideWarehouseIndex:
                Singleton<StorageMgr>.Instance.sData.GuideStep = eGuideStep.WarehouseTip;
                OnGuideWarehouseTip();
                Singleton<EventSystem>.Instance.FireNextFrame(eEventType.ShowNewFeatureDialog, NewFeatureType.Warehouse);   //仓库
                Dictionary<string, object> dic = new Dictionary<string, object>();
                TalkingDataSDK.OnEvent("新手-进入游戏-解锁仓库", dic);
                break;
            case GuideOpenStoreIndex:
                Singleton<StorageMgr>.Instance.sData.GuideStep = eGuideStep.Sell;
                OnGuideSell();
                break;
            case GuideOpenAppleIndex:
                Singleton<StorageMgr>.Instance.sData.GuideStep = eGuideStep.AppleTreeTip;
                OnGuideApple();
                break;
            case GuideOpenStrengthIndex:
                Singleton<StorageMgr>.Instance.sData.GuideStep = eGuideStep.StrengthTip;
                OnGuideStrength();
                break;
            case GuideOpenWorkerIndex:
                Singleton<EventSystem>.Instance.FireNextFrame(eEventType.ShowNewFeatureDialog, NewFeatureType.Worker);   //工人
                break;
        }
    }

    /// <summary>
    /// 播放效果引导主要是响应引导索引发生改变
    /// </summary>
    /// <param name="args"></param>
    private void OnPlayerDoAction(params System.Object[] args)
    {
        // Hides the tip that matches the plant's current stage, as the player acts on it. Example:
        // acting on a Sprout hides the Watering tip. The stored step is not changed here;
        // OnPlantChangeStageComplete does that.
        switch (Singleton<WorldMgr>.Instance.GetCurrentPlantStage())
        {
            case AutoConfig.ePlantStage.Empty:
                _view.HideGuideTip(eGuideStep.Sow);
                break;
            case AutoConfig.ePlantStage.Sprout:
                _view.HideGuideTip(eGuideStep.Watering);
                break;
            case AutoConfig.ePlantStage.Leaf:
                _view.HideGuideTip(eGuideStep.Watering2);
                break;
            case AutoConfig.ePlantStage.Mature:
                _view.HideGuideTip(eGuideStep.Harvest);
                break;
        }
    }

    /// <summary>
    /// 改变了状态的回调
    /// </summary>
    /// <param name="args"></param>
    private void OnPlantChangeStageComplete(params System.Object[] args)
    {
        var guideStep = Singleton<StorageMgr>.Instance.sData.GuideStep;
        //根据一些条件确定是否需要打开这个
        if (guideStep >= eGuideStep.OpenBlock)       //引导步骤大于OpenBlock
        {
            return;
        }

        //Sow播种后显示浇水1  Watering/FirstWatering 浇水1显示浇水2  Watering2/SecondWatering 浇水2显示收获 Harvest
        var plantStage = (AutoConfig.ePlantStage)args[1];
        switch (plantStage)
        {
            case AutoConfig.ePlantStage.Sprout:
                Singleton<StorageMgr>.Instance.sData.GuideStep = eGuideStep.Watering;
                OnGuideWatering();
                break;
            case AutoConfig.ePlantStage.Leaf:
                Singleton<StorageMgr>.Instance.sData.GuideStep = eGuideStep.Watering2;
                OnGuideWatering2();
                break;
            case AutoConfig.ePlantStage.Mature:
                Singleton<StorageMgr>.Instance.sData.GuideStep = eGuideStep.Harvest;
                OnGuideHarvest();
                break;
            case AutoConfig.ePlantStage.Empty:      //这里增加一个解锁地块 而不是收获成功动画
                Singleton<StorageMgr>.Instance.sData.GuideStep = eGuideStep.OpenBlock;
                OnGuideOpenBlock();
                break;
        }
    }

    /// <summary>
    /// 隐藏引导
    /// </summary>
    /// <param name="guideStep"></param>
    private void OnGuideHide(eGuideStep guideStep)
    {
        switch (guideStep)
        {
            // BaseOperate only moves the stored step to Sow without hiding a tip; WorkerTip and
            // steps not listed do nothing.
            case eGuideStep.BaseOperate:
                Singleton<StorageMgr>.Instance.sData.GuideStep = eGuideStep.Sow;
                break;
            case eGuideStep.BlinkBoxTip:
                _view.HideGuideTip(eGuideStep.BlinkBoxTip);
                break;
            case eGuideStep.Sell:
                _view.HideGuideTip(eGuideStep.Sell);
                break;
            case eGuideStep.StrengthTip:
                _view.HideGuideTip(eGuideStep.StrengthTip);
                break;
            case eGuideStep.AppleTreeTip:
                _view.HideGuideTip(eGuideStep.AppleTreeTip);
                break;
            case eGuideStep.WarehouseTip:
                _view.HideGuideTip(eGuideStep.WarehouseTip);
                break;
            case eGuideStep.WorkerTip:
                break;
        }
    }

    private void OnGuide(eGuideStep guideStep)
    {
        // Only BaseOperate is shown through this dispatcher; the other steps are shown directly by
        // their event handlers.
        switch (guideStep)
        {
            case eGuideStep.BaseOperate:
                OnGuideBaseOperate();
                break;
        }
    }

    public void TrackNewerPlant()
    {
        // The state checks run in order and only the first match is tracked, so at most one
        // analytics event fires per call.
        if (Singleton<WorldMgr>.Instance.CurrentIsSowState())
            TDGAScript.TrackNewer("新手-进入游戏-种植", "新手种植", StorageMgr.FIRST_SOW);
        else if (Singleton<WorldMgr>.Instance.CurrentIsWater1State())
            TDGAScript.TrackNewer("新手-进入游戏-浇水1", "新手浇水1", StorageMgr.FIRST_WATERING);
        else if (Singleton<WorldMgr>.Instance.CurrentIsWater2State())
            TDGAScript.TrackNewer("新手-进入游戏-浇水2", "新手浇水2", StorageMgr.SECOND_WATERING);
        else if (Singleton<WorldMgr>.Instance.CurrentIsHarverstState())
            TDGAScript.TrackNewer("新手-进入游戏-收获", "新手收获", StorageMgr.FIRST_HARVEST);
    }

    /// <summary>
    /// Only the Start and End tree events are tracked; any other value is ignored.
    /// </summary>
    public void TrackNewerTree(AutoConfig.eTreeEvent treeEvent)
    {
        //开始摇树
        if (treeEvent == AutoConfig.eTreeEvent.Start)
        {
            TDGAScript.TrackNewer("新手-进入游戏-摇树", "新手开始摇树", StorageMgr.SHARKTREE);
            return;
        }

        //结束摇树
        if (treeEvent == AutoConfig.eTreeEvent.End)
        {
            TDGAScript.TrackNewer("新手-进入游戏-摇树结束", "新手摇树结束", StorageMgr.SHARKTREE_END);
            return;
        }
    }

    public void TrackNewerHireWork()
    {
        TDGAScript.TrackNewer("新手-进入游戏-首次雇佣工人", "首次雇佣工人", StorageMgr.HIREWORK);
    }
    /// <summary>
    /// 新手-进入游戏-开地
    /// </summary>
    public void TrackNewerOpenBlock()
    {
        TDGAScript.TrackNewer("新手-进入游戏-开地", "新手开地", StorageMgr.OPEN_BLOCK);
    }
    public void TrackNewerStrengthTip()
    {
        TDGAScript.TrackNewer("新手-进入游戏-强化领取", "新手强化领取", StorageMgr.STRENGTHTIP);
    }
}
