/*
 * A dialog whose button leads to the fishing scene once LevelMgr's shown level reaches 9. Below
 * that level the button text shows a lock message, and pressing it calls OnDestroy instead of
 * leaving.
 */
using MEvent;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class GameDialog : DialogBase
{
    [SerializeField] private Button BtnEnter;

    protected override void InitEvent()
    {
        BtnEnter.onClick.AddListener(OnBtnEnter);
    }

    protected override void InitUI()
    {
        Text text = BtnEnter.transform.Find("Text").GetComponent<Text>();
        if (Singleton<LevelMgr>.Instance.GetShowLevel() < 9)
        {
            text.text = "10级开启";
        }
        else
        {
            text.text = "立即前往";
        }
    }

    private void OnBtnEnter()
    {
        if (Singleton<LevelMgr>.Instance.GetShowLevel() < 9)
        {
            OnDestroy();
        }
        else
        {
            // Notifies LogicManager before the asynchronous FishScene load begins.
            Singleton<LogicManager>.Instance.OnChangeFishScene();
            SceneManager.LoadSceneAsync("FishScene");
        }
    }
}
