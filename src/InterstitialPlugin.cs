using Ads;

/// <summary>
/// Interstitial ads: shown and forgotten; nothing waits for them.
/// </summary>
public class InterstitialPlugin : Singleton<InterstitialPlugin>
{
    public void showInterstitialAd()
    {
        AdNetwork.ShowInterstitial();
    }
}
