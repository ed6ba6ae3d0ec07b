/// <summary>
/// Timer keys for TimerManager; a timer is identified by its name and its owner.
/// </summary>
public enum eTimerName
{
    AppleTreeMature,
    CloseBtnShow,
    CreateAllFish,
    CreateBlock,
    CreateFish,
    CreatePiggy,
    DailySignCD,
    EnhanceTime,
    FishAccelerate,
    FishThink,
    GuideDialog,
    MagicGiftDialogCD,
    MagicGiftIconCD,
    MainViewTipFinger,
    PiggyBankIconCD,
    PiggyGiftBtnShow,
    PlantChangeStage,
    PlayerEffectStop,
    PlayerEnhanceCD,
    PlayerEnhanceDuration,
    SaveData,
    StoryViewTime,
    WarehouseEffectStop,
    WarehousePlayAni,
}
