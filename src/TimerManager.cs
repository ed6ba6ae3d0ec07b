using System;
using System.Collections.Generic;

/// <summary>
/// Timers counted in fixed steps: OnFixedUpdate (called once per FixedUpdate by LogicManager) is
/// one step (TimeUtils.GetTimerDelay turns seconds into steps). A timer is keyed by its name and its
/// owner, and several may share a key.
/// </summary>
public class TimerManager : Singleton<TimerManager>
{
    private class Timer
    {
        public eTimerName Name;
        public object Owner;
        public int Left;
        public int Count;
        public int Interval;
        public CommonFunc Callback;
        public object[] Args;
        public bool Dead;
    }

    private readonly List<Timer> _timers = new List<Timer>();

    /// <summary>
    /// Drops every timer (LogicManager runs it on each start).
    /// </summary>
    public void OnStart()
    {
        foreach (var t in _timers)
        {
            t.Dead = true;
        }
        _timers.Clear();
    }

    /// <summary>
    /// Calls callback(args) first on the max(delay, 1)-th step after this call, then every interval
    /// steps (at least 1), count times in all; a negative count (GlobalDefine.Unlimited) repeats until
    /// Kill, and 0 counts as 1. Never calls back during Launch itself.
    /// </summary>
    public void Launch(eTimerName name, int delay, int count, int interval, object owner, CommonFunc callback, params object[] args)
    {
        _timers.Add(new Timer
        {
            Name = name, Owner = owner, Left = delay, Count = count == 0 ? 1 : count,
            Interval = Math.Max(1, interval), Callback = callback, Args = args
        });
    }

    /// <summary>
    /// Removes every timer with this name whose owner Equals the given one (owners are often boxed
    /// ints or enums). Safe inside a timer callback: a killed timer is not called again.
    /// </summary>
    public void Kill(eTimerName name, object owner)
    {
        foreach (var t in _timers)
        {
            if (t.Name == name && Equals(t.Owner, owner))
            {
                t.Dead = true;
            }
        }
        _timers.RemoveAll(t => t.Dead);
    }

    /// <summary>
    /// One step for the timers that exist when it starts, in launch order; timers launched by a
    /// callback start counting at the next step. An exception in a callback does not stop the others
    /// (EventSystem.ThrowLater).
    /// </summary>
    public void OnFixedUpdate()
    {
        foreach (var t in _timers.ToArray())
        {
            if (t.Dead || --t.Left > 0)
            {
                continue;
            }
            t.Left = t.Interval;
            if (t.Count > 0 && --t.Count == 0)
            {
                t.Dead = true;
            }
            try
            {
                t.Callback(t.Args);
            }
            catch (Exception e)
            {
                MEvent.EventSystem.ThrowLater(e);
            }
        }
        _timers.RemoveAll(t => t.Dead);
    }
}
