// Stand-in for the TalkingData analytics SDK: the player profile passed with register and login (no data).
public class TalkingDataProfile
{
    public static TalkingDataProfile CreateProfile() => new TalkingDataProfile();
}
