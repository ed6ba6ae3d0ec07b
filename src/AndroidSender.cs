/*
 * Lets Unity scripts call static Java methods on the current Android activity's class. Each
 * wrapper calls one Java method by name, and the string-returning ones log the result before
 * returning it. The activity is looked up once through Unity's player class and cached, and every
 * later call reuses it.
 */
using UnityEngine;

public class AndroidSender : Singleton<AndroidSender>
{
    /// <summary>
    /// Null until the first CurrentContext call fills it, then kept for the object's lifetime.
    /// </summary>
    private AndroidJavaObject _currentActivity;
    public AndroidJavaObject CurrentContext()
    {
        // The static field is read only on the first call. Later calls return the cached object
        // without checking whether the activity has changed.
        if (_currentActivity == null)
        {
            AndroidJavaClass unityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
            _currentActivity = unityPlayer.GetStatic <AndroidJavaObject>("currentActivity");
        }
        return _currentActivity;
    }

    #region 方法2,unity层调java层方法
    public string GetDevice()
    {
        // CallStatic on the activity object invokes a static method of the activity's Java class,
        // not an instance method.
        string result = CurrentContext().CallStatic <string>("getFarmDeviceId");
        Debug.Log("Android Sender DeviceId : " + result);
        return result;
    }
    public string GetGameChannel()
    {

        string result = CurrentContext().CallStatic<string>("getGameChannel");
        Debug.Log("Android Sender GameChannel : " + result);
        return result;
    }
    public string GetSystemModel()
    {
        string result = CurrentContext().CallStatic<string>("getSystemModel");
        Debug.Log("Android Sender SystemModel : " + result);
        return result;
    }
    public string GetUserIP()
    {
        // The activity itself is passed as the single Java argument.
        string result = CurrentContext().CallStatic<string>("getIPAddress", CurrentContext());
        Debug.Log("Android Sender UserIp : " + result);
        return result;
    }
    public string GetIPAddress()
    {
        // Calls the same Java method with the same argument as GetUserIP; only the log label
        // differs.
        string result = CurrentContext().CallStatic<string>("getIPAddress", CurrentContext());
        Debug.Log("Android Sender IPAddress : " + result);
        return result;
    }
    public string GetASVersionName()
    {
        string result = CurrentContext().CallStatic<string>("getASVersionName");
        Debug.Log("Android Sender ASVersionName : " + result);
        return result;
    }
    public string GetSystemVersion()
    {
        string result = CurrentContext().CallStatic<string>("getSystemVersion");
        Debug.Log("Android Sender SystemVersion : " + result);
        return result;
    }
    public void EnterAntiAddiction(string idNumber, string userId)
    {
        // Passes both strings to the Java side in this order; nothing is returned or logged.
        CurrentContext().CallStatic("thirdPartyAuth", idNumber, userId);
    }
    #endregion

    #region 权限申请
    public void checkPermission()
    {
        Debug.Log("Android Sender RequestPermission : ");
        // Only invokes the Java static method login; nothing here waits for or reads a permission
        // result.
        CurrentContext().CallStatic("login");
    }



    #endregion
}
