using System;
using System.Collections;
using System.Text;
using Newtonsoft.Json;
using UnityEngine;
using UnityEngine.Networking;

namespace Farm.NetRequest
{
    /// <summary>
    /// The game's server calls. Each is a coroutine (run it with StartCoroutine) that posts JSON
    /// to the server named by the setting FARM_SERVER_URL and hands the answer's text to ok, or
    /// the error to err: an empty text when the server can't be reached or no server is set (for
    /// a login that means "play offline"), the HTTP error when it refuses. The reports (ad
    /// rewards, events, records) only log the result, as RequestManager does.
    /// </summary>
    public static class GameNetMgr
    {
        private const string ServerUrlSetting = "FARM_SERVER_URL";

        /// <summary>
        /// Registers (no username) or logs in; the answer is the LoginData JSON.
        /// </summary>
        public static IEnumerator LoginUser(Player player, Action<string> ok, Action<string> err)
        {
            return Post("/login", player, ok, err);
        }

        /// <summary>
        /// Real-name check; the answer carries errorcode (0 or -1: verified) and msg.
        /// </summary>
        public static IEnumerator SendUserIndentity(int uid, string channel, string name, string idNo, Action<string> ok, Action<string> err)
        {
            return Post("/identity", new { userid = uid, channel, name, idnum = idNo }, ok, err);
        }

        /// <summary>
        /// Reports a watched ad: adPos is the placement (1001-1018), type the reward kind (0 none,
        /// 1 gold, 2 diamond or item) and num its amount.
        /// </summary>
        public static IEnumerator SendADReward(int appId, string account, int adPos, int adKind, int num = 0, int type = 0, string extra = "")
        {
            return Post("/adreward", new { userid = StorageMgr.GetUserId(), appId, account, adPos, adKind, num, type, extra }, null, null);
        }

        /// <summary>
        /// Reports a player event: 1001 task reward, 1003 warehouse collected, 1004 harvest.
        /// </summary>
        public static IEnumerator SendPlayerEvent(int uid, int eventId, string desc)
        {
            return Post("/event", new { userid = uid, eventid = eventId, desc }, null, null);
        }

        public static IEnumerator SendPlayerRecordLog(PlayerRecord record)
        {
            return Post("/record", record, null, null);
        }

        private static IEnumerator Post(string path, object body, Action<string> ok, Action<string> err)
        {
            string server = Environment.GetEnvironmentVariable(ServerUrlSetting);
            if (string.IsNullOrEmpty(server))
            {
                Debug.Log("~~~ no game server (" + ServerUrlSetting + " is not set): " + path);
                yield return null;
                err?.Invoke(string.Empty);
                yield break;
            }

            byte[] bytes = Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(body));
            using (UnityWebRequest webRequest = new UnityWebRequest(server.TrimEnd('/') + path, "POST"))
            {
                webRequest.uploadHandler = new UploadHandlerRaw(bytes);
                webRequest.downloadHandler = new DownloadHandlerBuffer();
                webRequest.SetRequestHeader("Content-Type", "application/json;charset=utf-8");
                yield return webRequest.SendWebRequest();
                if (webRequest.result == UnityWebRequest.Result.Success)
                {
                    Debug.Log("~~~" + webRequest.downloadHandler.text);
                    ok?.Invoke(webRequest.downloadHandler.text);
                }
                else
                {
                    Debug.Log("~~~" + webRequest.error);
                    err?.Invoke(webRequest.result == UnityWebRequest.Result.ConnectionError ? string.Empty : webRequest.error);
                }
            }
        }
    }
}
