// Stand-in for the Java side of the Android build (Unity's AndroidJavaObject/AndroidJavaClass and the game's activity): answered from this machine.
using System;
using System.IO;
using System.Linq;
using System.Net.NetworkInformation;
using System.Net.Sockets;

namespace UnityEngine
{
    public class AndroidJavaObject
    {
        internal readonly string className;

        /// <summary>
        /// Only stores the class name; Unity's public AndroidJavaObject constructor creates a Java
        /// instance through JNI.
        /// </summary>
        internal AndroidJavaObject(string className)
        {
            this.className = className;
        }

        public T GetStatic<T>(string fieldName) => (T)JavaActivity.GetStatic(className, fieldName);

        public T CallStatic<T>(string methodName, params object[] args) => (T)JavaActivity.CallStatic(className, methodName, args);

        public void CallStatic(string methodName, params object[] args) => JavaActivity.CallStatic(className, methodName, args);
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(className)
        {
        }
    }

    /// <summary>
    /// UnityPlayer.currentActivity and the static methods of the game's activity that AndroidSender calls. The channel is
    /// the setting FARM_CHANNEL ("local" when unset). thirdPartyAuth is the anti-addiction service: it approves, and in the
    /// next frame sends enterGame to the object holding Starter, as UnitySendMessage would.
    /// </summary>
    internal static class JavaActivity
    {
        private const string Player = "com.unity3d.player.UnityPlayer";
        private const string Activity = "com.unity3d.player.UnityPlayerActivity";

        /// <summary>
        /// Only UnityPlayer.currentActivity is answered, with a new name-only object on each call,
        /// and any other field throws MissingFieldException, whereas Unity reads the Java static
        /// field through JNI.
        /// </summary>
        internal static object GetStatic(string className, string field)
        {
            if (className == Player && field == "currentActivity")
            {
                return new AndroidJavaObject(Activity);
            }
            throw new MissingFieldException(className, field);
        }

        internal static object CallStatic(string className, string method, object[] args)
        {
            switch (className == Activity ? method : null)
            {
                case "getFarmDeviceId":
                    string id = File.Exists("/etc/machine-id") ? File.ReadAllText("/etc/machine-id").Trim() : "";
                    return id != "" ? id : Environment.MachineName;
                case "getGameChannel":
                    string channel = Environment.GetEnvironmentVariable("FARM_CHANNEL");
                    return string.IsNullOrEmpty(channel) ? "local" : channel;
                case "getSystemVersion":
                    return Environment.OSVersion.Version.ToString();
                case "getIPAddress":
                    return NetworkInterface.GetAllNetworkInterfaces()
                        .Where(n => n.OperationalStatus == OperationalStatus.Up && n.NetworkInterfaceType != NetworkInterfaceType.Loopback)
                        .SelectMany(n => n.GetIPProperties().UnicastAddresses)
                        .Select(a => a.Address)
                        .FirstOrDefault(a => a.AddressFamily == AddressFamily.InterNetwork)?.ToString() ?? "127.0.0.1";
                case "login":
                    return null;
                case "thirdPartyAuth":
                    EngineLoop.Context.Post(_ => EnterGame(), null);
                    return null;
                default:
                    throw new MissingMethodException(className, method);
            }
        }

        private static void EnterGame()
        {
            GameObject holder = EngineLoop.AllLiveObjects().FirstOrDefault(g => g.components.Any(c => !c.destroyed && c.GetType().Name == "Starter"));
            if (holder == null)
            {
                Debug.LogError("UnitySendMessage: no object holds Starter");
                return;
            }
            holder.SendMessage("enterGame", "", SendMessageOptions.DontRequireReceiver);
        }
    }
}
