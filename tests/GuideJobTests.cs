/*
 * These tests check the game's progression (story, tutorial, tasks, levels and feature reveals) in
 * two ways. GuideJobTests writes a saved game into a HostSession's own prefs file, then runs the
 * built host in a separate process with scripted wait, drag, tap and show commands. It asserts on
 * each `show` snapshot and on the prefs and save the run left behind. GuideRuleTests runs TaskMgr
 * and LevelMgr in this process against the repo's config. Its constructor clears their singletons
 * and points PlayerPrefs at a temporary file, and Dispose must put both back.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using MEvent;
using UnityEngine;
using Xunit;

// The progression jobs (issue 15): the story, the tutorial, tasks, levels and the new-feature reveal, each through the
// host's built program; the tutorial starts from saved games at a given step. The player spawns on 461 at (4, 48);
// a drag moves it 7 units a second, and an unbought plot's wall holds it while its price drains.
public class GuideJobTests
{
    /// <summary>A game in the tutorial at the given step, past the story, with the plots bought and their blind boxes seen.</summary>
    private static HostSession InTutorial(eGuideStep step, float gold, int exp, params int[] bought)
    {
        var data = new StorageData { GuideStep = step, GoldNum = gold, Exp = exp };
        HostSession.Buy(data, bought);
        data.BlinkBoxReward[3] = 1;
        var session = new HostSession();
        // Only STORYPLAYEND is written, not FIRST_COMPLETE as Played writes, so the host resumes
        // inside the tutorial at the saved GuideStep.
        session.Save(data, StorageMgr.STORYPLAYEND);
        return session;
    }

    [Fact]
    public void StoryPlaysItsDialoguesInTurnOrIsSkippedThenTheTutorialStartsAndItNeverPlaysAgain()
    {
        using (var session = new HostSession())
        {
            // An empty save with no flags, so the story is not marked played and plays from its
            // start.
            session.Save(new StorageData());
            var shows = HostSession.Shows(session.Run("wait 6", "show", "wait 3", "show", "wait 33", "show"));
            // Each of the first two snapshots must hold exactly one "DialogueN:" match, or
            // Assert.Single fails; if the first is Dialogue1, the next must be Dialogue2.
            var dialogues = shows.Take(2).Select(s => int.Parse(Assert.Single(Regex.Matches(s, @"Dialogue(\d+):")).Groups[1].Value)).ToArray();
            Assert.Equal(dialogues[0] + 1, dialogues[1]);
            Assert.DoesNotContain("[StoryView]", shows[2]);
            Assert.Contains("[GuideView]\n  Text: 滑动屏幕移动农夫", shows[2]);
            // Prefs reads the file the run left, and the story flag is stored there as the int 1.
            Assert.Equal(1, session.Prefs()[StorageMgr.STORYPLAYEND].GetInt32());

            // A second Run in the same session reuses PrefsPath, so the flag written above is what
            // keeps the story from replaying.
            var again = session.Run("wait 1", "show");
            Assert.DoesNotContain("[StoryView]", again);
            Assert.Contains("[GuideView]", again);
        }
        using (var session = new HostSession())
        {
            session.Save(new StorageData());
            // Tapping the close button one second in skips the story, and the skip must set the
            // same flag as playing it through.
            var output = session.Run("wait 1", "tap BtnCommonClosed", "wait 1", "show");
            Assert.Contains("tapped BtnCommonClosed", output);
            Assert.DoesNotContain("[StoryView]", output);
            Assert.Contains("[GuideView]", output);
            Assert.Equal(1, session.Prefs()[StorageMgr.STORYPLAYEND].GetInt32());
        }
    }

    [Fact]
    public void TutorialTipsFollowSowingWateringHarvestAndPlotsToTheAppleTreeWhichEndsIt()
    {
        // From the first step: into the corn field 462, its four actions, then the plot 463 (its box already seen); sowing
        // again on the way takes the tutorial back to no earlier step.
        using (var session = InTutorial(eGuideStep.BaseOperate, 0, 0))
        {
            // These twenty commands print six snapshots, shows[0] to shows[5]; the tap on btnClose
            // dismisses the harvest reward before the fifth BtnPlant.
            var shows = HostSession.Shows(session.Run("wait 1", "drag 100 0 0.85", "drag 0 100 0.3", "wait 1", "show",
                "tap BtnPlant", "wait 8", "show", "tap BtnPlant", "wait 8", "show", "tap BtnPlant", "wait 8", "show",
                "tap BtnPlant", "wait 3", "show", "tap btnClose", "tap BtnPlant", "wait 5", "drag 100 0 1.2", "wait 1", "show"));
            Assert.Contains("Text: 点击按钮播种", shows[0]);
            Assert.Contains("Text: 点击按钮浇水", shows[1]);
            Assert.Contains("Text: 再浇一次水", shows[2]);
            Assert.Contains("Text: 点击按钮收获", shows[3]);
            // The reward dialog appears after the fourth BtnPlant, the harvest, together with the
            // tip to move onto the next plot.
            Assert.Contains("[CommonRewardDialog]\n  btnClose (button)\n  TextNum: X600", shows[4]);
            Assert.Contains("Text: 站在木牌上解锁土地", shows[4]);
            Assert.Contains("TextGold: 500", shows[5]);
            Assert.Contains("Text: 解锁", shows[5]);
            Assert.Contains("world: MainScene, block 463", shows[5]);
            // Sowing again after the tutorial moved on must bring back no watering tip, and the
            // saved step must still be BlinkBoxTip.
            Assert.DoesNotContain("Text: 点击按钮浇水", shows[5]);
            Assert.Equal(eGuideStep.BlinkBoxTip, session.Saved().GuideStep);
        }
        // Past the strength tip, the apple tree plot 325 is reached over 463, 417 and the bridge 371.
        using (var session = InTutorial(eGuideStep.StrengthTip, 400, 110, 463, 464, 465, 466, 417, 371))
        {
            // Only two snapshots are taken: one at spawn, where the task and enhance buttons are
            // still hidden, and one on plot 325.
            var shows = HostSession.Shows(session.Run("wait 1", "show", "drag 100 0 1.57", "drag 0 -100 3.5", "wait 1", "show"));
            Assert.DoesNotContain("BtnTask", shows[0]);
            Assert.DoesNotContain("BtnEnhance", shows[0]);
            Assert.Contains("world: MainScene, block 325", shows[1]);
            Assert.Contains("Text: 摇动果树", shows[1]);
            Assert.Contains("TextTask: 解锁15块土地", shows[1]);
            Assert.Contains("BtnEnhance (button)", shows[1]);
            // eGuideStep.Count is the finished state, and reaching it also writes the
            // FIRST_COMPLETE pref.
            Assert.Equal(eGuideStep.Count, session.Saved().GuideStep);
            Assert.Equal(1, session.Prefs()[StorageMgr.FIRST_COMPLETE].GetInt32());

            var again = session.Run("wait 1", "show");
            Assert.DoesNotContain("[GuideView]", again);
            Assert.Contains("TextTask: 解锁15块土地", again);
        }
    }

    [Fact]
    public void TaskProgressMovesWithPlotsAndAFinishedTaskIsClaimedForItsGoldThenTheNextFollowsUntilAllAreDone()
    {
        // 14 plots open; the 15th is 415, south of the spawn.
        var data = HostSession.PastTutorial(1000, 463, 464, 465, 466, 416, 417, 418, 419, 420, 421, 422);
        // With 14 plots counted, the first task shows 14/15, and its slider shows 14/15 = 0.933,
        // printed as 0.93.
        data.TaskParam = 14;
        using (var session = HostSession.Played(data))
        {
            // Five snapshots: the HUD, the task dialog, plot 415 reached, the claim with its
            // reward dialog, and after closing it.
            var shows = HostSession.Shows(session.Run("wait 1", "show", "tap BtnTaskBg", "show", "tap btnClose",
                "drag 0 -100 1.2", "wait 1", "show", "tap BtnTaskBg", "wait 1", "show", "tap btnClose", "wait 3", "show"));
            Assert.Contains("TextTask: 解锁15块土地\n  TextTaskInfo: 14/15", shows[0]);
            Assert.Contains("[TaskDialog]\n  TextGold: 500\n  TextTask: 解锁15块土地\n  SliderTask (slider 0.93)\n  TextProgress: 14/15\n  BtnDo (button)\n  Text: 前往", shows[1]);
            // The second task is already listed, but its Do button stays off until it becomes the
            // current task.
            Assert.Contains("TextTask: 累计获得1000金币\n  SliderTask (slider 0)\n  TextProgress: 0/1000\n  BtnDo (button, off)", shows[1]);
            Assert.Contains("world: MainScene, block 415", shows[2]);
            Assert.Contains("BtnTaskBg (button task1)\n  TextTaskComplete: 领取奖励", shows[2]);
            Assert.Contains("[CommonRewardDialog]\n  btnClose (button)\n  TextNum: X500", shows[3]);
            Assert.Contains("TextTask: 累计获得1000金币\n  TextTaskInfo: 0/1000", shows[3]);
            // The gold task reads 0/1000 while the X500 reward dialog is open and 500/1000 after
            // btnClose, so the reward gold is counted when the dialog closes.
            Assert.Contains("TextTaskInfo: 500/1000", shows[4]);
            Assert.Equal(2, session.Saved().TaskId);
        }
        // The last task claimed: nothing follows.
        data.TaskId = 6;
        data.TaskComplete = true;
        using (var session = HostSession.Played(data))
        {
            var shows = HostSession.Shows(session.Run("wait 1", "tap BtnTaskBg", "tap btnClose", "wait 1", "show"));
            Assert.Contains("TextTaskComplete: 已全部完成", shows[0]);
        }
    }

    [Fact]
    public void APlotsExpRaisesTheLevelWithItsRewardDialogAndFishingOpensAtTen()
    {
        // 5 exp below shown level 10; the grass plot 415, south of the spawn, gives 10.
        var data = HostSession.PastTutorial(1000, 463, 464, 465, 466, 416, 417, 418, 419, 420, 421, 422);
        // 355 exp shows lv:9 at 55/60, so level 9 starts at 300. The grass plot's 10 exp gives
        // 365, which is lv:10 at 5/70 (slider 5/70 = 0.07).
        data.Exp = 355;
        using (var session = HostSession.Played(data))
        {
            // Four snapshots: before, after the early fish tap, after the level-up, and after the
            // fish tap at level 10.
            var shows = HostSession.Shows(session.Run("wait 1", "show", "tap BtnFish", "show", "tap BtnConfirm", "drag 0 -100 1.2", "wait 1", "show",
                "tap btnClose", "tap BtnFish", "wait 3", "show"));
            Assert.Contains("TextLevel: lv:9\n  SliderLevelProgress (slider 0.92)\n  TextLevelProgress: 55/60", shows[0]);
            // Below level 10, BtnFish only shows a notice and the world stays MainScene;
            // BtnConfirm dismisses the notice before the walk.
            Assert.Contains("Content: 全新海域场景将在10级开启哦！", shows[1]);
            Assert.Contains("world: MainScene", shows[1]);
            Assert.Contains("TextLevel: lv:10\n  SliderLevelProgress (slider 0.07)\n  TextLevelProgress: 5/70", shows[2]);
            Assert.Contains("[LevelRewardDialog]\n  btnClose (button)\n  TextNum: LV:10", shows[2]);
            Assert.Contains("world: FishScene", shows[3]);
        }
    }

    [Fact]
    public void BuyingTheTutorialsWarehouseAndWorkerPlotsRevealsThemAndHiresTheFirstFarmer()
    {
        // East along row 10 to the warehouse plot 466, then back into column 5 and south to the worker plot 419.
        using (var session = InTutorial(eGuideStep.WarehouseTip, 1000, 110, 463, 464, 465))
        {
            // Four snapshots, each new-feature dialog before and after its btnClose, with the
            // button it reveals checked in the later one.
            var shows = HostSession.Shows(session.Run("wait 1", "drag 100 0 5", "wait 1", "show", "tap btnClose", "wait 2", "show",
                "drag -100 0 0.3", "drag 0 -100 3", "wait 1", "show", "tap btnClose", "wait 2", "show"));
            Assert.Contains("[NewFeatureDialog]\n  btnClose (button)\n  TextNum: 仓库", shows[0]);
            Assert.DoesNotContain("[NewFeatureDialog]", shows[1]);
            Assert.Contains("BtnWarehouse (button)", shows[1]);
            Assert.Contains("[NewFeatureDialog]\n  btnClose (button)\n  TextNum: 工人", shows[2]);
            Assert.Contains("BtnWorker (button)", shows[3]);
            // Buying the worker plot leaves exactly one farmer in the save.
            Assert.Single(session.Saved().FarmerMap);
        }
    }
}

// The rules under tasks and levels, in process: the game's TaskMgr and LevelMgr over the repo's config, each test on a
// fresh event bus and save.
public class GuideRuleTests : OnRepoAssets
{
    /// <summary>
    /// These singletons are set to null before each test so that each is built anew. AutoConfig is
    /// left out and stays shared; its config is only reloaded.
    /// </summary>
    private static readonly Type[] Fresh = { typeof(Singleton<EventSystem>), typeof(Singleton<StorageMgr>), typeof(Singleton<WorldMgr>),
        typeof(Singleton<TaskMgr>), typeof(Singleton<LevelMgr>) };

    /// <summary>
    /// The previous instances, in Fresh's order, which Dispose restores by index.
    /// </summary>
    private readonly object[] _old;
    private readonly string _oldPrefs = PlayerPrefs.FilePath;
    /// <summary>
    /// Each test instance gets its own prefs file name, so PlayerPrefs writes never reach the host
    /// sessions' files.
    /// </summary>
    private readonly string _prefs = Path.Combine(Path.GetTempPath(), "farm-guide-" + Guid.NewGuid().ToString("N") + ".json");

    private static StorageData Data => Singleton<StorageMgr>.Instance.sData;
    private static EventSystem Events => Singleton<EventSystem>.Instance;

    public GuideRuleTests()
    {
        // The base constructor has already pointed Application.dataPath at the repo's assets, so
        // InitConfig loads the repo's config.
        _old = Fresh.Select(t => HostSession.SwapSingleton(t, null)).ToArray();
        Singleton<AutoConfig>.Instance.InitConfig();
        PlayerPrefs.FilePath = _prefs;
    }

    public override void Dispose()
    {
        for (int i = 0; i < Fresh.Length; i++)
        {
            HostSession.SwapSingleton(Fresh[i], _old[i]);
        }
        PlayerPrefs.FilePath = _oldPrefs;
        // File.Delete does not throw when the test never wrote the file.
        File.Delete(_prefs);
        base.Dispose();
    }

    [Fact]
    public void EachTaskCountsOnlyItsOwnKindOfProgress()
    {
        // The tutorial is marked finished before TaskMgr starts, as a Played save would be.
        PlayerPrefs.SetInt(StorageMgr.FIRST_COMPLETE, 1);
        for (int i = 0; i < 30; i++)
        {
            Singleton<WorldMgr>.Instance.AddOpenBlock(i);
        }
        Singleton<TaskMgr>.Instance.OnStart();
        // Each task type is paired with one event that should advance it; the argument values are
        // meant to reach any goal the config sets.
        var doing = new Dictionary<AutoConfig.eTaskType, (eEventType type, object[] args)>
        {
            [AutoConfig.eTaskType.OpenBlockCount] = (eEventType.AddBlockComplete, new object[] { 463 }),
            [AutoConfig.eTaskType.Gold] = (eEventType.AddGold, new object[] { 5000f }),
            [AutoConfig.eTaskType.Plant] = (eEventType.ItemChange, new object[] { 10001, 50 }),
            [AutoConfig.eTaskType.Warehouse] = (eEventType.CreateWarehouse, new object[] { 3 }),
            [AutoConfig.eTaskType.Farmer] = (eEventType.AddFarmer, new object[] { 3 }),
        };
        var tasks = Singleton<AutoConfig>.Instance.o_config_task_map.Values;
        // The config must use exactly these five types, so a task of a new type fails here until
        // an event is added for it.
        Assert.Equal(doing.Keys.OrderBy(k => k), tasks.Select(t => t.type).Distinct().OrderBy(k => k));
        foreach (var task in tasks)
        {
            Data.TaskId = task.id;
            Data.TaskParam = 0;
            Data.TaskComplete = false;
            // An ItemChange for a different item id than the Plant event's, which must advance no
            // task.
            Events.Fire(eEventType.ItemChange, 10002, 50);
            foreach (var other in doing.Where(d => d.Key != task.type))
            {
                Events.Fire(other.Value.type, other.Value.args);
            }
            // After every other kind's event, the current task must be neither complete nor
            // advanced from 0.
            Assert.False(Data.TaskComplete, "task " + task.id);
            Assert.Equal(0f, Data.TaskParam);

            Events.Fire(doing[task.type].type, doing[task.type].args);
            Assert.True(Data.TaskComplete, "task " + task.id);
            // Its own event must complete the task and carry the progress at least to the task's
            // first param.
            Assert.True(Data.TaskParam >= task.param[0]);
        }
    }

    [Theory]
    [InlineData(4, false, "lv:1 19/20")]
    [InlineData(5, true, "lv:2 0/25")]
    public void ALevelIsReachedWhenItsExpIsReachedExactly(int exp, bool up, string shown)
    {
        Data.Exp = exp;
        var levels = Singleton<LevelMgr>.Instance;
        levels.OnStart();
        bool? fired = null;
        // fired stays null if RefreshLevel never fires, so the false case also requires the event
        // to fire, with false as its argument.
        Events.Bind(eEventType.RefreshLevel, a => fired = (bool)a[0]);

        Events.Fire(eEventType.AddBlock, 463);
        Assert.Equal(exp + 15, Data.Exp);
        Assert.Equal(up, fired);
        Assert.Equal(shown, "lv:" + levels.GetShowLevel() + " " + levels.GetCurrentLevelExp() + "/" + levels.GetLevelAllExp());
    }
}
