// Stand-in for the ad network SDK: a rewarded video is watched to the end one frame after it is shown; an interstitial shows nothing.
using System;
using UnityEngine;

namespace Ads
{
    public static class AdNetwork
    {
        /// <summary>Rewarded videos shown (and interstitials shown) since the start or the last EngineHost.Reset.</summary>
        public static int VideosShown { get; private set; }

        public static int InterstitialsShown { get; private set; }

        static AdNetwork()
        {
            EngineLoop.OnReset += () => VideosShown = InterstitialsShown = 0;
        }

        /// <summary>Plays a rewarded video; at the start of the next frame it closes and reports onClosed(true): watched to the end.</summary>
        public static void ShowRewardedVideo(Action<bool> onClosed)
        {
            VideosShown++;
            EngineLoop.Context.Post(_ => onClosed(true), null);
        }

        public static void ShowInterstitial()
        {
            InterstitialsShown++;
        }
    }
}
