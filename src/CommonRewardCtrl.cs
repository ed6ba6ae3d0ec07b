/*
 * Opens reward, blink box, level, new-feature and toast dialogs in response to events. OnStart
 * binds each event type to a handler, which shows the layer through UIManager and passes the event
 * arguments to that dialog's setup method. Each handler casts the arguments by position, so
 * senders must match these layouts exactly or the casts throw.
 */
using MEvent;
using UnityEngine;

public class CommonRewardCtrl : Singleton<CommonRewardCtrl>
{
    public void OnStart()
    {
        Debug.Log("[CommonRewardCtrl:OnStart]");
        Singleton<EventSystem>.Instance.Bind(eEventType.ShowRewardDialog, OnShowRewardDialog);
        Singleton<EventSystem>.Instance.Bind(eEventType.ShowBlinkBoxDialog, OnShowBlinkBoxDialog);
        Singleton<EventSystem>.Instance.Bind(eEventType.ShowLevelRewardDialog, OnLevelRewardDialog);
        Singleton<EventSystem>.Instance.Bind(eEventType.ShowNewFeatureDialog, OnShowNewFeatureDialog);
        Singleton<EventSystem>.Instance.Bind(eEventType.ShowToastDialog, OnShowToastDialog);
    }


    private void OnShowRewardDialog(object[] args)
    {
        // The args are reward type, icon name and count, with an optional fourth
        // RewardShowIntersAd. Only exactly four args with Yes attach ShowInterstitialCallBack to
        // the layer. Fewer than three args throw when indexed.
        if (args.Length == 4 && (RewardShowIntersAd)args[3] == RewardShowIntersAd.Yes)
        {
            var dialog = Singleton<UIManager>.Instance.ShowLayer<CommonRewardDialog>(eUIType.CommonRewardDialog, ShowInterstitialCallBack);
            if (dialog != null)
            {
                dialog.SetRewardType((eCommonRewardType)args[0], (string)args[1], (int)args[2]);
            }
        }
        else
        {
            var dialog = Singleton<UIManager>.Instance.ShowLayer<CommonRewardDialog>(eUIType.CommonRewardDialog, null);
            if (dialog != null)
            {
                dialog.SetRewardType((eCommonRewardType)args[0], (string)args[1], (int)args[2]);
            }
        }
    }

    private void OnShowBlinkBoxDialog(object[] args)
    {
        // The args are block id then blink box id, in the same order as SetRewardBlinkBoxId.
        var dialog = Singleton<UIManager>.Instance.ShowLayer<BlinkBoxRewardDialog>(eUIType.BlinkBoxRewardDialog, null);
        if(dialog != null)
        {
            dialog.SetRewardBlinkBoxId((int)args[0], (int)args[1]);
        }
    }

    private void OnLevelRewardDialog(object[] args)
    {
        // No args are read; the dialog looks up the level itself.
        var dialog = Singleton<UIManager>.Instance.ShowLayer<LevelRewardDialog>(eUIType.LevelRewardDialog, null);
        if (dialog != null)
        {
            dialog.SetReward();
        }
    }

    private void OnShowNewFeatureDialog(object[] args)
    {
        var type = (NewFeatureType)args[0];
        var dialog = Singleton<UIManager>.Instance.ShowLayer<NewFeatureDialog>(eUIType.NewFeatureDialog, null);
        if (dialog != null)
        {
            dialog.SetFeature(type);
        }
    }

    private void OnShowToastDialog(object[] args)
    {
        // The time is the typing duration in seconds that ToastDialog passes to DOText; no
        // completion handler is supplied.
        var content = (string)args[0];
        var time = (int)args[1];
        var dialog = Singleton<UIManager>.Instance.ShowLayer<ToastDialog>(eUIType.ToastDialog, null);
        if (dialog != null)
        {
            dialog.SetToast(content, time, null);
        }
    }
    /// <summary>
    /// Serves as the ShowLayer callback for reward dialogs that asked for an interstitial; the
    /// returned data is ignored.
    /// </summary>
    private void ShowInterstitialCallBack(LayerReturnData data)
    {
        Singleton<InterstitialPlugin>.Instance.showInterstitialAd();
    }
}
