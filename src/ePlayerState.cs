/// <summary>
/// ScenePlayer's states; the state machine keys them by Enum.GetName, so the names matter.
/// </summary>
public enum ePlayerState
{
    Idle,
    Move,
}
