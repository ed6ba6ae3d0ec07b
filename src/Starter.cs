/*
 * Login-scene bootstrap: loads the common-resource and font bundles, keeps the UI canvas and
 * analytics objects across scene loads, and enterGame switches to the loading scene.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;

public class Starter : MonoBehaviour
{
    [RuntimeInitializeOnLoadMethod()]
    static void Initialize()
    {
        var sceneName = SceneManager.GetActiveScene().name;
        if (sceneName == "LoginScene")
        {
        }
    }

    public UICanvas uICanvas;
    public TDGAScript tDGAScript;
    void Awake()
    {
        AssetBundleMgr.LoadAssetBundle(AssetBundlePath.CommonRes);
        AssetBundleMgr.LoadAssetBundle(AssetBundlePath.Font);
        DontDestroyOnLoad(uICanvas);
        DontDestroyOnLoad(tDGAScript);
    }

    public void enterGame() {
        Debug.Log("Unity Login  enterGame ");
        // The scene is loaded by name, so it must be listed in the build settings.
        SceneManager.LoadScene("LoadingSence");
    }
}
