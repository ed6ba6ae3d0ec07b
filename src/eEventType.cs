/// <summary>
/// Events of MEvent.EventSystem. Arguments are positional and boxed; the comment gives the payload
/// every sender must pass, as the handlers cast it (an int where a handler casts to int, etc.).
/// </summary>
public enum eEventType
{
    AddBlock,                   // (int block index) a block was bought
    AddBlockComplete,           // (int block index) the bought block and its neighbours are built
    AddDiamond,                 // (int amount) MoneyMgr; handlers ignore the args
    AddFarmer,                  // (int farmer count)
    AddGold,                    // (float amount) MoneyMgr.AddGold; TaskMgr casts args[0] to float
    AppleDrop,                  // (int dropped, int max)
    AutoTextPlayEnd,            // (int index of the dialogue to jump to); StoryView's own Close fires it with none
    ChangeMainCameraOver,       // ()
    ChickenBreed,               // (int animal id)
    CloseView,                  // (eUIType)
    CollectEggs,                // (int animal id)
    ConsumeDiamond,             // (float amount) MoneyMgr; handlers ignore the args
    ConsumeGold,                // (float amount) MoneyMgr; handlers ignore the args
    CreateWarehouse,            // (int opened warehouse count)
    DailySign,                  // (int day)
    FishCapacityChange,         // (int carried, int max)
    GetNewFeature,              // (NewFeatureType)
    GuideComplete,              // ()
    GuideTextPlayEnd,           // (int guide step, read as eGuideStep)
    HarvestFish,                // (int fish object id, int fish id, int line index)
    ItemChange,                 // (int item id, int added count) MoneyMgr.AddItem; never a negative count
    PlantChangeStage,           // (int union id, int delay in fixed steps, Vector3 centre)
    PlantChangeStageComplete,   // (int union id, AutoConfig.ePlantStage)
    PlayPlantCollectAni,        // (int block id, int blink box id, int doubled 0/1)
    PlayShakeTree,              // ()
    PlayerBtnEnhanceClick,      // ()
    PlayerBtnEnhanceObtain,     // ()
    PlayerDoAction,             // ()
    PlayerEnhance,              // ()
    PlayerEnhanceOver,          // ()
    PlayerEnterPlantBlock,      // (int block index)
    PlayerExitAllPlantBlock,    // ()
    PlayerExitPlantBlock,       // (int block index)
    PlayerFarWarehouse,         // (int warehouse block index)
    PlayerNearWarehouse,        // (int warehouse block index)
    RefreshLevel,               // (bool)
    ResetWarehouseResource,     // (int warehouse block index)
    SelectSkin,                 // (int id)
    SelectVehicle,              // (int id)
    SelectWeapon,               // (int id)
    SellAllItem,                // (int total money)
    SellFish,                   // ()
    SellItem,                   // (int market block index)
    ShowBlinkBoxDialog,         // (int block id, int blink box id)
    ShowLevelRewardDialog,      // ()
    ShowNewFeatureDialog,       // (NewFeatureType)
    ShowRewardDialog,           // (eCommonRewardType, string sprite, int amount[, RewardShowIntersAd])
    ShowToastDialog,            // (string text, int seconds)
    SkillLevelChange,           // ()
    StoryViewPlayEnd,           // ()
    TaskComplete,               // ()
    TaskUpdate,                 // ()
    TreeShake,                  // (float drag length)
    UnlockSkin,                 // (int id)
    UnlockVehicle,              // (int id)
    WarehouseItemChange,        // (int warehouse block index)
    WarehouseItemGivePlayer,    // (int warehouse block index)
    WarehouseUpgrade,           // (int warehouse block index)
    WorldLoaded,                // ()
}
