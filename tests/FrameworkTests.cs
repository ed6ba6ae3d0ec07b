/*
 * Exercises the game's framework classes directly, without a scene. An EventSystem is bound and
 * fired, and its OnUpdate is pumped between EngineHost.RunFrame calls to see on which frame queued
 * events go out. A TimerManager is advanced one OnFixedUpdate at a time through Run, so every call
 * can be logged with its step. The time, grid and path helpers are checked against worked numbers.
 * Each test builds its own bus, timer manager or grid.
 */
using System.Collections.Generic;
using MEvent;
using UnityEngine;
using Xunit;

// The game's framework rules: event bus, timers, time and grid maths, path grid.
public class FrameworkTests
{
    // ---- FireNextFrame goes out on a later frame, never the one it was queued in, to the handlers bound then ----

    [Fact]
    public void FireNextFrame_WaitsForALaterFrame()
    {
        var bus = new EventSystem();
        var got = new List<eEventType>();
        bus.Bind(eEventType.TaskComplete, a => { got.Add(eEventType.TaskComplete); bus.FireNextFrame(eEventType.TaskUpdate); });
        bus.Bind(eEventType.TaskUpdate, a => got.Add(eEventType.TaskUpdate));
        // This handle is unbound after its event is queued but before it is sent, so its handler
        // must never run.
        var unbound = bus.Bind(eEventType.AutoTextPlayEnd, a => got.Add(eEventType.AutoTextPlayEnd));
        bus.FireNextFrame(eEventType.TaskComplete);
        bus.FireNextFrame(eEventType.AutoTextPlayEnd);
        bus.UnBind(unbound);
        // This is still the frame the events were queued in, so nothing may be sent yet.
        bus.OnUpdate();
        Assert.Empty(got);
        EngineHost.RunFrame();
        bus.OnUpdate();
        // A second pump in the same frame must not send the TaskUpdate that was queued during the
        // first one.
        bus.OnUpdate();
        // Queued while sending: another frame.
        Assert.Equal(new[] { eEventType.TaskComplete }, got);
        EngineHost.RunFrame();
        bus.OnUpdate();
        Assert.Equal(new[] { eEventType.TaskComplete, eEventType.TaskUpdate }, got);
    }

    // ---- Fire while handlers bind, unbind or fire ----

    [Fact]
    public void Fire_UsesASnapshotSkipsHandlersUnboundDuringItAndMayFireAgain()
    {
        var bus = new EventSystem();
        var got = new List<string>();
        EventObject b = null;
        CommonFunc c = a => got.Add("c");
        // Handler a fires AddGold synchronously, so "gold 2.5" is logged before any later SellItem
        // handler. On the first fire, b is skipped because it was unbound mid-send, and c is not
        // called because it was bound after the handler list was taken.
        bus.Bind(eEventType.SellItem, a => { got.Add("a"); bus.UnBind(b); bus.Bind(eEventType.SellItem, c); bus.Fire(eEventType.AddGold, 2.5f); });
        b = bus.Bind(eEventType.SellItem, a => got.Add("b"));
        bus.Bind(eEventType.AddGold, a => got.Add("gold " + (float)a[0]));
        bus.Fire(eEventType.SellItem, 1);
        Assert.Equal(new[] { "a", "gold 2.5" }, got);
        got.Clear();
        // On the second fire c is part of the snapshot and runs after a. A single "c" shows that a
        // binding c again added no second entry.
        bus.Fire(eEventType.SellItem, 1);
        Assert.Equal(new[] { "a", "gold 2.5", "c" }, got);
    }

    [Fact]
    public void Bind_SameHandlerTwiceIsCalledOnce_UnBindNullIsIgnored()
    {
        var bus = new EventSystem();
        int got = 0;
        CommonFunc h = a => got++;
        var first = bus.Bind(eEventType.WorldLoaded, h);
        // Binding the same delegate again returns the first entry, so the fire below calls it
        // once.
        Assert.Same(first, bus.Bind(eEventType.WorldLoaded, h));
        bus.UnBind(null);
        bus.Fire(eEventType.WorldLoaded);
        Assert.Equal(1, got);
        bus.UnBind(first);
        bus.Fire(eEventType.WorldLoaded);
        Assert.Equal(1, got);
    }

    private class Listener : MonoBehaviour
    {
        public int Calls;
        public void OnEvent(params object[] args) { Calls++; }
    }

    [Fact]
    public void Fire_SkipsHandlersOfDestroyedObjects()
    {
        var bus = new EventSystem();
        var listener = new GameObject("listener").AddComponent<Listener>();
        // The handler belongs to a MonoBehaviour, so after its GameObject is destroyed the bus
        // skips it and Calls stays at 1.
        bus.Bind(eEventType.AppleDrop, listener.OnEvent);
        bus.Fire(eEventType.AppleDrop, 1, 10);
        Object.DestroyImmediate(listener.gameObject);
        bus.Fire(eEventType.AppleDrop, 2, 10);
        Assert.Equal(1, listener.Calls);
    }

    // ---- Timers: delay, interval, count, Kill by a boxed owner, changes inside a callback ----

    private static void Run(TimerManager timers, int steps, ref int step)
    {
        for (int i = 0; i < steps; i++)
        {
            // step is raised before each OnFixedUpdate, so a callback sees the 1-based number of
            // the update it runs in.
            step++;
            timers.OnFixedUpdate();
        }
    }

    [Fact]
    public void Timer_FirstCallAfterDelayThenEveryIntervalCountTimes()
    {
        var timers = new TimerManager();
        var calls = new List<string>();
        int step = 0;
        // The first call comes on step 3, and the next ones every 5 steps, at 8 and 13. There are
        // no more, though 30 steps run.
        timers.Launch(eTimerName.FishThink, 3, 3, 5, this, a => calls.Add("fish@" + step));
        // With Nodelay the timer fires on step 1, and the object array is passed as the callback's
        // argument, so a[0] is 461.
        timers.Launch(eTimerName.CreatePiggy, GlobalDefine.Nodelay, 1, 1, this, a => calls.Add(a[0] + "@" + step), new object[] { 461 });
        Assert.Empty(calls);
        Run(timers, 30, ref step);
        Assert.Equal(new[] { "461@1", "fish@3", "fish@8", "fish@13" }, calls);
    }

    [Fact]
    public void Timer_KillMatchesABoxedOwnerAndRemovesEveryTimerOfThatKey()
    {
        var timers = new TimerManager();
        var calls = new List<int>();
        int step = 0;
        int objId = 7;
        // A delay of 0 also fires from step 1, so the four unlimited timers make 8 calls over 2
        // steps.
        timers.Launch(eTimerName.CreateFish, 0, GlobalDefine.Unlimited, 1, objId, a => calls.Add(1));
        timers.Launch(eTimerName.CreateFish, 0, GlobalDefine.Unlimited, 1, objId, a => calls.Add(1));
        timers.Launch(eTimerName.CreateFish, 0, GlobalDefine.Unlimited, 1, 8, a => calls.Add(8));
        timers.Launch(eTimerName.GuideDialog, 0, GlobalDefine.Unlimited, 1, eGuideStep.Sell, a => calls.Add(2));
        Run(timers, 2, ref step);
        Assert.Equal(8, calls.Count);
        calls.Clear();
        // A freshly boxed 7 still matches both timers owned by objId, so owners are compared by
        // value. The timer owned by 8 survives.
        timers.Kill(eTimerName.CreateFish, 7);
        timers.Kill(eTimerName.GuideDialog, eGuideStep.Sell);
        Run(timers, 3, ref step);
        Assert.Equal(new[] { 8, 8, 8 }, calls);
    }

    [Fact]
    public void Timer_CallbackMayKillItselfAndLaunchAnother()
    {
        var timers = new TimerManager();
        var calls = new List<string>();
        int step = 0;
        timers.Launch(eTimerName.StoryViewTime, 0, GlobalDefine.Unlimited, 1, this, a =>
        {
            calls.Add("first@" + step);
            timers.Kill(eTimerName.StoryViewTime, this);
            // CloseBtnShow is killed before its first call, so "killed" never appears.
            timers.Kill(eTimerName.CloseBtnShow, this);
            // The replacement is launched on step 1 with a delay of 2, so it fires once, on step
            // 3.
            timers.Launch(eTimerName.StoryViewTime, 2, 1, 1, this, b => calls.Add("second@" + step));
        });
        timers.Launch(eTimerName.CloseBtnShow, 0, GlobalDefine.Unlimited, 1, this, a => calls.Add("killed@" + step));
        Run(timers, 5, ref step);
        Assert.Equal(new[] { "first@1", "second@3" }, calls);
    }

    // ---- Time and grid maths ----

    [Fact]
    public void GetTimerDelay_CountsFixedStepsOfTwentyMilliseconds()
    {
        // A fixed step is 0.02 s, so 1 s is 50 steps and 180 s is 9000.
        Assert.Equal(50, TimeUtils.GetTimerDelay(1f));
        Assert.Equal(25, TimeUtils.GetTimerDelay(0.5f));
        Assert.Equal(9000, TimeUtils.GetTimerDelay(180));
        // GetTimeFormat turns steps back into minutes and seconds: 120 s is 6000 steps and shows
        // as 02:00.
        Assert.Equal("02:00", TimeUtils.GetTimeFormat(TimeUtils.GetTimerDelay(120), "{0}:{1}"));
        Assert.Equal("01:01", TimeUtils.GetTimeFormat(TimeUtils.GetTimerDelay(61), TimeUtils.TimeFormat[0]));
    }

    [Fact]
    public void Grid_IndexIsRowTimes46PlusColumnOnFiveUnitCells()
    {
        // 95 = 2 x 46 + 3, which is column 3, row 2.
        Assert.Equal((3, 2), GameUtils.GetBlockXY(95));
        Assert.Equal(95, GameUtils.GetBlockIndex(new Vector3(15, 0, 10)));
        // x 4 falls in column 1 (5 ± 2.5) and z 48 in row 10 (50 ± 2.5), giving 10 x 46 + 1 = 461.
        // The height 1.3 does not move the cell.
        Assert.Equal(461, GameUtils.GetBlockIndex(new Vector3(4, 1.3f, 48)));
        Assert.Equal(-1, GameUtils.GetBlockIndex(new Vector3(-5, 0, 0)));
        // z 55 is row 11, past the last row, so it is off the grid like the negative x above.
        Assert.Equal(-1, GameUtils.GetBlockIndex(new Vector3(0, 0, 55)));
        // Both overloads give the cell centre at height 0.
        GameUtils.GetBlockPosition(95, out var byIndex);
        GameUtils.GetBlockPosition(3, 2, out var byXY);
        Assert.Equal(new Vector3(15, 0, 10), byIndex);
        Assert.Equal(byIndex, byXY);
    }

    // ---- Path grid ----

    [Fact]
    public void PathGrid_GoesAroundTheListedWalls()
    {
        // 5 x 3; the list holds the walls: column 2 is open only in row 2.
        var walls = new List<Point2> { new Point2(2, 0), new Point2(2, 1) };
        var grid = new PathGrid(5, 3, walls);
        grid.ResetFindPath();
        var path = grid.FindPath(new Point2(0, 0), new Point2(4, 0));
        // The walls force the path down to row 2 and back up. That is 4 moves across, 2 down and 2
        // up, so 8 moves make 9 cells counting both ends.
        Assert.Equal(9, path.Count);
        Assert.Equal(new Point2(0, 0), path[0]);
        Assert.Equal(new Point2(4, 0), path[8]);
        for (int i = 1; i < path.Count; i++)
        {
            Assert.DoesNotContain(path[i], walls);
            // Neighbouring cells must differ by one step along a single axis, so the path has no
            // diagonal moves.
            Assert.Equal(1, System.Math.Abs(path[i].x - path[i - 1].x) + System.Math.Abs(path[i].y - path[i - 1].y));
        }
        walls.Add(new Point2(2, 2));
        // With (2, 2) walled too, column 2 is closed and FindPath returns an empty list.
        Assert.Empty(new PathGrid(5, 3, walls).FindPath(new Point2(0, 0), new Point2(4, 0)));
        // FindWayHelper's grid walks open cells only (none is open here); IsValid is true inside the 46 x 11 map.
        Singleton<FindWayHelper>.Instance.OnInit();
        Assert.Empty(Singleton<FindWayHelper>.Instance.FindPath(new Point2(0, 0), new Point2(2, 0)));
        Assert.True(new Point2(45, 10).IsValid());
        Assert.False(new Point2(46, 0).IsValid());
    }
}
