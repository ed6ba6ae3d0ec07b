/*
 * Mirrors the AudioMgr sound and music flags in toggles and writes changes back. The check button
 * opens the anti-addiction dialog. The real-name button opens identity entry until the ID is
 * checked.
 */
using UnityEngine;
using UnityEngine.UI;

public class SettingDialog : DialogBase
{
    readonly float TogglePositionX = 40f;
    [SerializeField] Toggle toggleSound;
    [SerializeField] Toggle toggleBgm;
    [SerializeField] Toggle toggleShake;
    [SerializeField] Button BtnCheck;
    [SerializeField] Button BtnRealName;

    protected override void InitUI()
    {
        UpdateUI();
    }

    protected override void InitEvent()
    {
        toggleSound.onValueChanged.AddListener((ret) => OnToggleSound(ret));
        toggleBgm.onValueChanged.AddListener((ret) => OnToggleBgm(ret));
        toggleShake.onValueChanged.AddListener((ret) => OnToggleShake(ret));
        BtnCheck.onClick.AddListener(OnBtnCheck);
        BtnRealName.onClick.AddListener(OnBtnRealName);
    }

    /// <summary>
    /// RealNameDialog also calls this after a successful check. It only disables the real-name
    /// button and never enables it again.
    /// </summary>
    public void UpdateUI()
    {
        if (Singleton<StorageMgr>.Instance.isIDCardChecked())
        {
            BtnRealName.GetComponentInChildren<Text>().text = "已认证";
            BtnRealName.interactable = false;
        }

        // Setting isOn fires onValueChanged when the value changes; if listeners are attached,
        // that writes the value just read straight back to AudioMgr.
        toggleBgm.isOn = Singleton<AudioMgr>.Instance.GetBgmFlag();
        toggleSound.isOn = Singleton<AudioMgr>.Instance.GetSoundFlag();
    }

    private void OnToggleSound(bool ret)
    {
        Singleton<AudioMgr>.Instance.SetSoundFlag(ret);
    }

    void OnToggleBgm(bool ret)
    {
        Singleton<AudioMgr>.Instance.SetBgmFlag(ret);
    }

    void OnToggleShake(bool ret)
    {
    }

    void OnBtnCheck()
    {
        Singleton<UIManager>.Instance.ShowLayer<AntiAddictionDialog>(eUIType.AntiAddictionDialog);
    }

    void OnBtnRealName()
    {
        // Guards against a click that arrives before UpdateUI has disabled the button.
        if (Singleton<StorageMgr>.Instance.isIDCardChecked())
        {
            return;
        }

        Singleton<UIManager>.Instance.ShowLayer<RealNameDialog>(eUIType.RealNameDialog);
    }
}
