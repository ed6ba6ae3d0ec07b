using System;
using Newtonsoft.Json;
using UnityEngine;

/// <summary>
/// The save game: sData, kept as JSON in PlayerPrefs under STORAGE_DATA, and the PlayerPrefs keys
/// of the flags and user data that live beside it.
/// </summary>
public class StorageMgr : Singleton<StorageMgr>
{
    // Flags, each set to 1 once.
    public const string AGREEMENT = "AGREEMENT";
    public const string FIRST_COMPLETE = "FIRST_COMPLETE";
    public const string ID_CARD_CHECK = "ID_CARD_CHECK";
    public const string STORYPLAYEND = "STORYPLAYEND";
    public const string FSHARKTREE = "FSHARKTREE";
    // User data.
    public const string USER_ID = "USER_ID";
    public const string USER_NAME = "USER_NAME";
    public const string IDNUM = "IDNUM";
    // One-shot analytics markers (TDGAScript.TrackNewer).
    public const string TD_ACTIVE = "TD_ACTIVE";
    public const string LOADING_START = "LOADING_START";
    public const string STARTLOAD_MAIN = "STARTLOAD_MAIN";
    public const string USER_START_MOVE = "USER_START_MOVE";
    public const string FIRST_SOW = "FIRST_SOW";
    public const string FIRST_WATERING = "FIRST_WATERING";
    public const string SECOND_WATERING = "SECOND_WATERING";
    public const string FIRST_HARVEST = "FIRST_HARVEST";
    public const string SHARKTREE = "SHARKTREE";
    public const string SHARKTREE_END = "SHARKTREE_END";
    public const string HIREWORK = "HIREWORK";
    public const string OPEN_BLOCK = "OPEN_BLOCK";
    public const string STRENGTHTIP = "STRENGTHTIP";
    public const string SELL = "SELL";

    private const string STORAGE_DATA = "STORAGE_DATA";
    /// <summary>
    /// How soon a change reported by DataChange is written.
    /// </summary>
    private const float SaveDelay = 2f;

    private static readonly JsonSerializerSettings JsonSettings = new JsonSerializerSettings { NullValueHandling = NullValueHandling.Ignore };

    private bool _loaded;
    private bool _dirty;

    public StorageData sData { get; private set; } = new StorageData();

    /// <summary>
    /// Loads sData and hands it to the managers (LogicManager runs this after the config and the
    /// timers). LoadingView runs it again after each fishing trip: the running game is then saved
    /// first, so nothing is lost and the offline time starts from now, and every manager reloads
    /// from a fresh copy of what was written. Then a timer writes the changes DataChange reports.
    /// </summary>
    public void OnStart()
    {
        if (_loaded)
        {
            SaveData();
        }
        sData = Load();
        _loaded = true;
        Singleton<WorldMgr>.Instance.InitData();
        Singleton<SkinMgr>.Instance.InitData();
        Singleton<VehicleMgr>.Instance.InitData();
        Singleton<WeaponMgr>.Instance.InitData();
        Singleton<BlinkBoxMgr>.Instance.InitData();
        Singleton<FarmerMgr>.Instance.InitData();
        Singleton<MoneyMgr>.Instance.InitData();
        Singleton<OfflineMgr>.Instance.InitData();
        Singleton<DailySignMgr>.Instance.InitData();
        // Today's sign-in gold is rolled from the unlock blocks, which stand only once the world is
        // built, so DailySignMgr loads again then (binding again keeps the one handle).
        Singleton<MEvent.EventSystem>.Instance.Bind(eEventType.WorldLoaded, OnWorldLoaded);

        int delay = TimeUtils.GetTimerDelay(SaveDelay);
        Singleton<TimerManager>.Instance.Kill(eTimerName.SaveData, this);
        Singleton<TimerManager>.Instance.Launch(eTimerName.SaveData, delay, GlobalDefine.Unlimited, delay, this, OnSaveTimer);
    }

    /// <summary>
    /// Collects the managers' state into sData and writes it. Does nothing before the first
    /// OnStart, so that a quit during login never writes a blank game over the saved one.
    /// </summary>
    public void SaveData()
    {
        if (!_loaded)
        {
            return;
        }
        Singleton<WorldMgr>.Instance.SaveData();
        Singleton<FarmerMgr>.Instance.SaveData();
        Singleton<SkinMgr>.Instance.SaveData();
        Singleton<VehicleMgr>.Instance.SaveData();
        Singleton<WeaponMgr>.Instance.SaveData();
        Singleton<BlinkBoxMgr>.Instance.SaveData();
        Singleton<OfflineMgr>.Instance.SaveData();
        Singleton<DailySignMgr>.Instance.SaveData();
        PlayerPrefs.SetString(STORAGE_DATA, JsonConvert.SerializeObject(sData, JsonSettings));
        PlayerPrefs.Save();
        _dirty = false;
    }

    /// <summary>
    /// Marks the save data changed; the save timer writes it within SaveDelay seconds, so a burst
    /// of changes (UnlockBlock spends gold every fixed step) is written once.
    /// </summary>
    public void DataChange()
    {
        _dirty = true;
    }

    private void OnWorldLoaded(params object[] args)
    {
        Singleton<DailySignMgr>.Instance.InitData();
    }

    private void OnSaveTimer(params object[] args)
    {
        if (_dirty)
        {
            SaveData();
        }
    }

    /// <summary>
    /// A new game when nothing is saved or the save cannot be read.
    /// </summary>
    private static StorageData Load()
    {
        if (PlayerPrefs.HasKey(STORAGE_DATA))
        {
            try
            {
                StorageData data = JsonConvert.DeserializeObject<StorageData>(PlayerPrefs.GetString(STORAGE_DATA), JsonSettings);
                if (data != null)
                {
                    return data;
                }
            }
            catch (Exception e)
            {
                Debug.LogError(e);
            }
        }
        return new StorageData();
    }

    public bool isAgreeOn()
    {
        return PlayerPrefs.GetInt(AGREEMENT) == 1;
    }

    public bool isFirstComplete()
    {
        return PlayerPrefs.GetInt(FIRST_COMPLETE) == 1;
    }

    public bool isIDCardChecked()
    {
        return PlayerPrefs.GetInt(ID_CARD_CHECK) == 1;
    }

    public bool isStoryPlayEnd()
    {
        return PlayerPrefs.GetInt(STORYPLAYEND) == 1;
    }

    /// <summary>
    /// True once the player has sown for the first time (its analytics marker is set).
    /// </summary>
    public bool isNonFirstOp()
    {
        return PlayerPrefs.HasKey(FIRST_SOW);
    }

    public static bool isFShakeTree()
    {
        return PlayerPrefs.GetInt(FSHARKTREE) == 1;
    }

    public static int GetUserId()
    {
        return PlayerPrefs.GetInt(USER_ID);
    }

    public static string GetUserName()
    {
        return PlayerPrefs.GetString(USER_NAME);
    }
}
