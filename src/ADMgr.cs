using System;
using System.Threading;
using Ads;

/// <summary>
/// Rewarded videos. The ad network may report the end of a video on another thread, so the
/// report is posted back to the SynchronizationContext of the (main) thread that showed it and
/// runs in a frame.
/// </summary>
public class ADMgr : Singleton<ADMgr>
{
    /// <summary>
    /// Called by LogicManager; nothing to prepare.
    /// </summary>
    public void OnStart()
    {
    }

    /// <summary>
    /// The canvas's block mask swallows input while the video plays. When the video closes the
    /// mask goes; onReward runs only when it was watched to the end.
    /// </summary>
    public void ShowVideoSimplicity(Action onReward)
    {
        var context = SynchronizationContext.Current;
        Singleton<UIManager>.Instance.ShowBlock();
        AdNetwork.ShowRewardedVideo(watched =>
        {
            if (context != null)
            {
                context.Post(_ => OnVideoClosed(watched, onReward), null);
            }
            else
            {
                OnVideoClosed(watched, onReward);
            }
        });
    }

    private static void OnVideoClosed(bool watched, Action onReward)
    {
        Singleton<UIManager>.Instance.HideBlock();
        if (watched && onReward != null)
        {
            onReward();
        }
    }
}
