// Stand-in for FSG MeshAnimator: records the animations played; every clip lasts one second and loops.
using System;
using UnityEngine;

namespace FSG.MeshAnimator
{
    public class MeshAnimator : MonoBehaviour
    {
        const float ClipLength = 1f;

        /// <summary>The clip that Play() starts (a name here; an animation asset in the real component).</summary>
        public string defaultAnimation;

        /// <summary>Raised with the clip's name each time the playing clip reaches its end.</summary>
        public event Action<string> OnAnimationFinished;

        // The clip playing (the last one played), and how far into it.
        string playing;
        double time;

        public void Play() => Play(defaultAnimation);

        public void Play(string animationName)
        {
            playing = animationName;
            time = 0;
        }

        void Update()
        {
            if (playing == null)
                return;
            time += Time.deltaTime;
            if (time >= ClipLength)
            {
                time -= ClipLength;
                OnAnimationFinished?.Invoke(playing);
            }
        }
    }
}
