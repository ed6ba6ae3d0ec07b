/*
 * Starts the TalkingData SDK with the game channel from AndroidSender and records one-time
 * analytics events.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

public class TDGAScript : MonoBehaviour
{
    private readonly string AppId = "YOUR_TALKINGDATA_APP_ID";

    // Start is called before the first frame update
    void Start()
    {
        TalkingDataSDK.BackgroundSessionEnabled();
        Debug.Log($"Unity SDK  init begin ");

        TalkingDataSDK.Init(AppId, Singleton<AndroidSender>.Instance.GetGameChannel(), "");

        Debug.Log($"Unity SDK  init completed ");
        TrackNewer("新手-进入游戏-TD激活", "TDSDK首次激活", StorageMgr.TD_ACTIVE);
    }

    /// <summary>
    /// Sends the event only once per device. The PlayerPrefs key is written after the first send,
    /// so later calls with the same key return early. The event data maps name to 1.
    /// </summary>
    public static void TrackNewer(string title, string name, string pointKey)
    {

        if (PlayerPrefs.HasKey(pointKey))
        {
            return;
        }
        Dictionary<string, object> eventData = new Dictionary<string, object>() { { name, 1 } };

        TalkingDataSDK.OnEvent(title, 0, eventData);
        Debug.Log(title + " | " + name);
        PlayerPrefs.SetInt(pointKey, 1);
    }

}
