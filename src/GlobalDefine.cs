/// <summary>
/// Shared constants. The 46 by 11 map size sets the bounds that Point2 checks and the size of the
/// path grid. IsDebug always returns false.
/// </summary>
public static class GlobalDefine
{
    public static bool IsDebug(){
        return false;
    }
    public const int BlockWidth = 6;
    public const int BlockHeight = 6;
    public const int GrassWidth = 5;
    public const int GrassHeight = 5;
    public const int ReduceNum = 4;

    public const int MapWidth = 46;
    public const int MapHeight = 11;
    public const float WorldHight = 1.3f;

    public const int Nodelay = 0;
    public const int Unlimited = -1;
    public const string ConfigPath = "XmlConfig";
}
