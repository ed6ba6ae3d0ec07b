/// <summary>
/// What a ShowRewardDialog event grants (CommonRewardDialog). Its own numbering, not that of
/// eBlinkBoxType or eDailyRewardType.
/// </summary>
public enum eCommonRewardType
{
    Gold,
    Diamond,
    Skin,
    Vehicle,
    Weapon,
}
