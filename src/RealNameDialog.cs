/*
 * Collects a name and an ID number and rejects empty fields with a tip. It sends both with the
 * stored user id and game channel. The JSON reply decides the result: errorcode 0 or -1 marks the
 * ID as checked in PlayerPrefs, closes the dialog and refreshes an open SettingDialog. Any other
 * reply shows the server's msg or a generic error.
 */
using System;
using System.Collections.Generic;
using Farm.NetRequest;
using Newtonsoft.Json;
using UnityEngine;
using UnityEngine.UI;

public class RealNameDialog : DialogBase
{
    [SerializeField] InputField InputName;
    [SerializeField] InputField InputId;
    [SerializeField] Button BtnOk;
    [SerializeField] Text MessageTips;

    protected override void InitEvent()
    {
        BtnOk.onClick.AddListener(OnBtnOk);
    }

    void OnBtnOk()
    {
        var idnum = InputId.text;
        var username = InputName.text;
        // Only exactly empty text is rejected; whitespace passes through to the server.
        if (username == "")
        {
            MessageTips.text = "名字不得为空,请重新填写";
            return;
        }

        if (idnum == "")
        {
            MessageTips.text = "请如实填写您的身份证号!";
            return;
        }

        StartCoroutine(GameNetMgr.SendUserIndentity(PlayerPrefs.GetInt(StorageMgr.USER_ID),
            Singleton<AndroidSender>.Instance.GetGameChannel(), username, idnum, onIndentityComplete, onIndentityError));
    }

    void onIndentityComplete(string result)
    {
        Debug.Log("onIndentityComplete : " + result);
        var dic = JsonConvert.DeserializeObject<Dictionary<string, object>>(result);
        if (dic.TryGetValue("errorcode", out var errorcode))
        {
            var code = Convert.ToInt32(errorcode);
            if (code == 0 || code == -1)
            {
                PlayerPrefs.SetInt(StorageMgr.ID_CARD_CHECK, 1);
                // Stores the field's text as it is when the reply arrives, which is not
                // necessarily the value that was sent.
                PlayerPrefs.SetString(StorageMgr.IDNUM, InputId.text);
                Close();
                if (Singleton<UIManager>.Instance.GetSingletonUi<SettingDialog>(eUIType.SettingDialog, out var dialog))
                    dialog.UpdateUI();
                return;
            }
        }

        // Reached when errorcode is missing or is neither 0 nor -1.
        if (dic.TryGetValue("msg", out var value))
        {
            MessageTips.text = Convert.ToString(value);
            return;
        }

        MessageTips.text = "身份信息错误,请重新输入!";
    }

    void onIndentityError(string error)
    {
        MessageTips.text = "身份信息错误,请重新输入!";
    }
}
