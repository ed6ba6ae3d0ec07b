// Stand-in for the TalkingData analytics SDK: keeps every event it is given in memory and sends nothing.
using System.Collections.Generic;
using UnityEngine;

public static class TalkingDataSDK
{
    /// <summary>
    /// What the game reported, in order: OnEvent calls under their event id; the account and progress calls
    /// under their method name, with their arguments as the data.
    /// </summary>
    public static readonly List<(string Name, double Value, Dictionary<string, object> Data)> Events =
        new List<(string Name, double Value, Dictionary<string, object> Data)>();

    static TalkingDataSDK()
    {
        EngineLoop.OnReset += Events.Clear;
    }

    public static void BackgroundSessionEnabled()
    {
    }

    public static void Init(string appId, string channelId, string custom)
    {
    }

    public static void OnEvent(string eventId, Dictionary<string, object> parameters) => OnEvent(eventId, 0, parameters);

    public static void OnEvent(string eventId, double eventValue, Dictionary<string, object> parameters) =>
        Events.Add((eventId, eventValue, parameters));

    public static void OnRegister(string profileId, TalkingDataProfile profile, string invitationCode) =>
        Record("OnRegister", profileId, invitationCode);

    public static void OnLogin(string profileId, TalkingDataProfile profile) => Record("OnLogin", profileId, null);

    public static void OnLevelPass(string profileId, string levelId) => Record("OnLevelPass", profileId, levelId);

    public static void OnGuideFinished(string profileId, string content) => Record("OnGuideFinished", profileId, content);

    static void Record(string name, string profileId, string detail) =>
        Events.Add((name, 0, new Dictionary<string, object> { { "profileId", profileId }, { "detail", detail } }));
}
