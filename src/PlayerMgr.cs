/*
 * Holds player-wide state: whether blocks can be touched, a count of open UIs that block touches,
 * the tree being shaken, and the enhanced state. Enhancement takes effect only in
 * OnPlayEnhanceAniEnd, which sets the flag, strengthens farmers and refreshes the main view.
 * OnEnhance fires the start event and arms a one-shot timer that later clears the flag, weakens
 * farmers and fires the end event. OnEnhanceOver clears the flag and cancels that timer without
 * weakening farmers.
 */
using DG.Tweening;
using UnityEngine;

public class PlayerMgr : Singleton<PlayerMgr>
{
    public bool GetCanTouch()
    {
        return _canTouch;
    }

    public void SetTouchState(bool s)
    {
        _canTouch = s;
    }

    public bool GetUiIgnore()
    {
        // This is a counter, not a flag, so each AddUiIgnore needs a matching ReduceUiIgnore. For
        // example, two adds and one reduce still report true.
        return _uiIgnore > 0;
    }

    public void AddUiIgnore()
    {
        _uiIgnore++;
    }

    public void ReduceUiIgnore()
    {
        _uiIgnore--;
    }

    //    记录正在摇树的树的id
    public int GetShakeTreeId()
    {
        return _shakeTreeId;
    }

    public void SetShakeTreeId(int id)
    {
        _shakeTreeId = id;
    }

    public void MoveToAppleBlock(int id)
    {
        SceneBlock o;
        // Only tree blocks are valid targets; an unknown id or any other block type is ignored.
        if (!Singleton<WorldMgr>.Instance.GetBlock(id, out o) || (o.GetBlockType() != AutoConfig.eBlockType.Tree))
        {
            return;
        }

        ScenePlayer p = Singleton<WorldMgr>.Instance.GetPlayer();
        if (p == null)
        {
            return;
        }

        TreeBlock tb = (TreeBlock)o;
        Vector3 pos = tb.GetShakePosition();

        // A mounted player has OnUseMount called before it walks to the tree's shake position,
        // facing the tree.
        if (p.IsUseMount())
        {
            p.OnUseMount();
        }

        p.SimpleMove(pos, tb.GetTree().transform.position);
    }

    /// <summary>
    /// 人物是否强化
    /// </summary>
    public bool IsEnhance()
    {
        return _isEnhance;
    }
    
    /// <summary>
    /// 人物变成强化状态
    /// </summary>
    public void OnEnhance()
    {
        //  变成强化状态 
        if (_isEnhance)
        {
            return;
        }

        Singleton<MEvent.EventSystem>.Instance.Fire(eEventType.PlayerEnhance);
        
        int delay = TimeUtils.GetTimerDelay(EnhanceCD);
        // Killing first means a second call, made before the animation sets the flag, replaces the
        // running countdown instead of adding another.
        Singleton<TimerManager>.Instance.Kill(eTimerName.PlayerEnhanceCD, this);
        Singleton<TimerManager>.Instance.Launch(eTimerName.PlayerEnhanceCD, delay, 1, 1, this, (args) =>
        {
            // 强化结束
            _isEnhance = false;
            Singleton<WorldMgr>.Instance.WeakenFarmer();
            Singleton<MEvent.EventSystem>.Instance.Fire(eEventType.PlayerEnhanceOver);
        });
    }

    public void OnEnhanceOver()
    {
        _isEnhance = false;
        Singleton<TimerManager>.Instance.Kill(eTimerName.PlayerEnhanceCD, this);
    }

    public void OnPlayEnhanceAniEnd()
    {
        // 动画结束
        _isEnhance = true;
        Singleton<WorldMgr>.Instance.StrengthenFarmer();

        // 刷新UI
        MainView mainView;
        // The plant button is refreshed only when the main view is currently open.
        if (Singleton<UIManager>.Instance.GetSingletonUi(eUIType.MainView, out mainView))
        {
            mainView.UpdateBtnPlantState();
        }
    }
    
    // 是否可以点击方块
    private bool _canTouch = true;

    // 强化参数变量
    private bool _isEnhance = false;
    
    // 持有的UI个数，>0会屏蔽点击方块
    private int _uiIgnore;
    
    // 记录要摇的树id
    private int _shakeTreeId = -1;

    // 强化状态持续时间
    public readonly int EnhanceCD = 180; 
}
