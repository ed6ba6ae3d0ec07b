// Stand-in for Unity's Animation and Animator: Animation records what is played; nothing moves.
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// Every clip counts as one second long (there is no clip data), so isPlaying turns false after the last queued clip ends,
    /// as the game's NPCs wait for it to. Clip names are not checked.
    /// </summary>
    public class Animation : Behaviour
    {
        private const float ClipLength = 1f;
        private readonly Queue<string> _queue = new Queue<string>();
        private string _clip;
        private float _clipStart;

        public bool isPlaying => Current != null;

        public bool IsPlaying(string name) => Current == name;

        /// <summary>The clip playing now, after moving past the clips that have ended.</summary>
        private string Current
        {
            get
            {
                while (_clip != null && Time.time >= _clipStart + ClipLength)
                {
                    _clipStart += ClipLength;
                    _clip = _queue.Count > 0 ? _queue.Dequeue() : null;
                }
                return _clip;
            }
        }

        public bool Play(string animation)
        {
            _queue.Clear();
            _clip = animation;
            _clipStart = Time.time;
            return true;
        }

        /// <summary>Plays after the clips already playing or queued.</summary>
        public void PlayQueued(string animation)
        {
            if (Current == null)
            {
                Play(animation);
            }
            else
            {
                _queue.Enqueue(animation);
            }
        }

        public void Stop()
        {
            _queue.Clear();
            _clip = null;
        }
    }

    /// <summary>Nothing reads an animator's state, so Play keeps none.</summary>
    public class Animator : Behaviour
    {
        public void Play(string stateName)
        {
        }
    }
}
