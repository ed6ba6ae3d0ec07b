/// <summary>
/// The optional fourth argument of ShowRewardDialog. Senders pass ShowIntersAd and
/// CommonRewardCtrl tests for Yes: they are the same value, so the interstitial follows.
/// </summary>
public enum RewardShowIntersAd
{
    No,
    Yes,
    ShowIntersAd = Yes,
}
