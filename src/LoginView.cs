/*
 * Logs the player in when the view opens. If the agreement is not yet accepted, the permissions
 * dialog is shown and Login is handed to it as its callback. Login sends either device details or
 * the stored name and id through GameNetMgr. Both result handlers report to TalkingData, then
 * either load "LoadingSence" or go through the real-name check before anti-addiction.
 */
using Farm.NetRequest;
using Newtonsoft.Json;
using System;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class LoginView : LayerBase
{
    [SerializeField] private Text TextAgreement;
    [SerializeField] private Button BtnAgeTip;

    protected override void InitUI()
    {
        if (!StorageMgr.Instance.isAgreeOn())
        {
            UIManager.Instance.ShowLayer<LimitsOfAuthorityDialog>(eUIType.LimitsOfAuthorityDialog, Login);
        }
        else
        {
            Login(null);
        }
    }

    protected override void InitEvent()
    {
        BtnAgeTip.onClick.AddListener(OnBtnAgeTip);
    }

    private void OnBtnAgeTip()
    {
        UIManager.Instance.ShowLayer<AgeTipDialog>(eUIType.AgeTipDialog);
    }

    /// <summary>
    /// 登录
    /// </summary>
    /// <param name="data"></param>
    void Login(LayerReturnData data)
    {
        Debug.Log("CheckPermission : ");
        AndroidSender.Instance.checkPermission();

        string username = PlayerPrefs.GetString(StorageMgr.USER_NAME);
        Player registerData = new Player();
        Debug.Log("Login username : " + username);
        // An empty stored name, as before any successful login saves one, sends device details for
        // registration. Otherwise the saved name, channel and id identify the user.
        if (username == "")
        {
            registerData.imei = AndroidSender.Instance.GetDevice();
            registerData.channel = AndroidSender.Instance.GetGameChannel();
            registerData.clientversion = AndroidSender.Instance.GetSystemVersion();
            registerData.ip = AndroidSender.Instance.GetIPAddress();
        }
        else
        {
            registerData.username = username;
            registerData.channel = AndroidSender.Instance.GetGameChannel();
            registerData.userid = PlayerPrefs.GetInt(StorageMgr.USER_ID);
        }
        string registerStr = JsonConvert.SerializeObject(registerData);
        Debug.Log("farming player : " + registerStr);
        StartCoroutine(GameNetMgr.LoginUser(registerData, OnLoginComplete, onLoginError));
    }

    private void OnLoginComplete(string result)
    {
        Debug.Log("Login Success" + result);
        LoginData loginData = JsonConvert.DeserializeObject<LoginData>(result);
        // An empty answer parses to null: it has no player to report or save.
        if (loginData != null)
        {
            // This check comes before the name is saved below, so OnRegister fires only on the
            // first successful login.
            if (PlayerPrefs.GetString(StorageMgr.USER_NAME) == "")
            {
                TalkingDataSDK.OnRegister(loginData.player.username, TalkingDataProfile.CreateProfile(), "");
            }

            TalkingDataSDK.OnLogin(loginData.player.username, TalkingDataProfile.CreateProfile());
            PlayerPrefs.SetInt(StorageMgr.USER_ID, loginData.player.userid);
            PlayerPrefs.SetString(StorageMgr.USER_NAME, loginData.player.username);
        }
        // When the real-name flag is false, verification is skipped and the game goes straight to
        // the loading scene.
        if (result == string.Empty || !loginData.ifsmrz)
        {
            Close();
            SceneManager.LoadScene("LoadingSence");
            return;
        }

        // If an ID card was already checked, anti-addiction starts at once with the saved id
        // number. Otherwise the real-name dialog runs first and its callback does the same.
        if (StorageMgr.Instance.isIDCardChecked())
        {
            Close();
            AntiAddiction();
        }
        else
        {
            UIManager.Instance.ShowLayer<RealNameDialog>(eUIType.RealNameDialog, OnRealNameCallBack);
        }
    }

    private void onLoginError(string result)
    {
        // A new guest name is made on every call but is only used, and registered, when no name is
        // stored.
        string guestId = "gusetuser- " + Guid.NewGuid();
        string username = PlayerPrefs.GetString(StorageMgr.USER_NAME);
        if (username == "")
        {
            username = guestId;
            TalkingDataSDK.OnRegister(username, null, "");
        }

        TalkingDataSDK.OnLogin(username, null);
        // Unlike the success path, an error with a non-empty message still goes through the
        // real-name check.
        if (result == string.Empty)
        {
            Close();
            SceneManager.LoadScene("LoadingSence");
            return;
        }

        if (StorageMgr.Instance.isIDCardChecked())
        {
            Close();
            AntiAddiction();
        }
        else
        {
            UIManager.Instance.ShowLayer<RealNameDialog>(eUIType.RealNameDialog, OnRealNameCallBack);
        }
    }

    private void OnRealNameCallBack(LayerReturnData data)
    {
        Close();
        AntiAddiction();
    }

    void AntiAddiction()
    {
        // Only a successful login saves USER_ID, so after errors alone this reads PlayerPrefs'
        // default of 0.
        int userID = PlayerPrefs.GetInt(StorageMgr.USER_ID);
        string idnum = PlayerPrefs.GetString(StorageMgr.IDNUM);
        AndroidSender.Instance.EnterAntiAddiction(idnum, Convert.ToString(userID));
    }
}
