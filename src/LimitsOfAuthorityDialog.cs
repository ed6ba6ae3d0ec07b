/*
 * Shows the permissions notice before play. Accepting stores the agreement flag in PlayerPrefs,
 * asks Android for external storage write permission if it is missing, then closes the dialog.
 * Closing or rejecting quits the application. The two agreement buttons open their own dialogs on
 * top through UIManager.
 */
using UnityEngine;
using UnityEngine.UI;
using AndroidPermission = UnityEngine.Android.Permission;

/// <summary>
/// 权限声明对话框
/// </summary>
public class LimitsOfAuthorityDialog : DialogBase
{
    [SerializeField] private Button BtnClose;
    [SerializeField] private Button BtnOk;
    [SerializeField] private Button BtnReject;
    [SerializeField] private Button BtnGameAgreement;
    [SerializeField] private Button BtnPrivacyAgreement;

    protected override void InitEvent()
    {
        BtnClose.onClick.AddListener(OnBtnClose);
        BtnOk.onClick.AddListener(OnBtnOk);
        BtnGameAgreement.onClick.AddListener(OnBtnGameAgreement);
        BtnPrivacyAgreement.onClick.AddListener(OnBtnPrivacyAgreement);
        // Rejecting is wired to the same handler as closing, so both quit.
        BtnReject.onClick.AddListener(OnBtnClose);
    }

    private void OnBtnClose()
    {
        Application.Quit();
    }

    private void OnBtnOk()
    {
        PlayerPrefs.SetInt(StorageMgr.AGREEMENT, 1);
        OlderVersion();
        Close();
    }

    private void OnBtnGameAgreement()
    {
        UIManager.Instance.ShowLayer<GameAgreementDialog>(eUIType.GameAgreementDialog);
    }

    private void OnBtnPrivacyAgreement()
    {
        UIManager.Instance.ShowLayer<PrivacyAgreementDialog>(eUIType.PrivacyAgreementDialog);
    }

    void OlderVersion()
    {
        // The request is made only when the permission is not yet granted, so a user who already
        // allowed it sees no prompt.
        if (!AndroidPermission.HasUserAuthorizedPermission(AndroidPermission.ExternalStorageWrite))
            AndroidPermission.RequestUserPermission(AndroidPermission.ExternalStorageWrite);
    }
}
