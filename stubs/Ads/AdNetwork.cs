// Stand-in for the ad network SDK: a rewarded video is watched to the end one frame after it is shown; an interstitial shows nothing but a line on standard error.
using System;
using UnityEngine;

namespace Ads
{
    public static class AdNetwork
    {
        /// <summary>Rewarded videos shown since the start or the last EngineHost.Reset.</summary>
        public static int VideosShown { get; private set; }

        static AdNetwork()
        {
            EngineLoop.OnReset += () => VideosShown = 0;
        }

        /// <summary>Plays a rewarded video; at the start of the next frame it closes and reports onClosed(true): watched to the end.
        /// The video covers the game as a phone's does: OnApplicationPause(true) while it plays, (false) the frame after it closes.</summary>
        public static void ShowRewardedVideo(Action<bool> onClosed)
        {
            VideosShown++;
            EngineHost.Pause(true);
            EngineLoop.Context.Post(_ =>
            {
                onClosed(true);
                EngineLoop.Context.Post(__ => EngineHost.Pause(false), null);
            }, null);
        }

        public static void ShowInterstitial() => Console.Error.WriteLine("Ads: interstitial shown");
    }
}
