/// <summary>
/// Tutorial steps, in tutorial order from 0: GuideView indexes its tips by the value, GuideMgr
/// compares steps (&lt;= Sow, &gt;= OpenBlock) and takes the next step as value + 1, and GuideText's
/// inspector index is cast to it. Count means the tutorial is complete.
/// </summary>
public enum eGuideStep
{
    BaseOperate,
    Sow,
    Watering,
    Watering2,
    Harvest,
    OpenBlock,
    BlinkBoxTip,
    Sell,
    WarehouseTip,
    AppleTreeTip,
    StrengthTip,
    WorkerTip,
    Count,
}
