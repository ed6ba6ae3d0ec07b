/*
 * Shows a one-button alert with a title and a message. The static show opens it through UIManager,
 * fills both texts and subscribes the caller's callback. Pressing the button runs Confirmed, shows
 * an interstitial ad, then closes the dialog.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class CommonAlertDialog : DialogBase
{
    [SerializeField] private Button BtnConfirm;
    [SerializeField] private Text Content;
    [SerializeField] private Text Title;

    /// <summary>
    /// Starts with an empty handler, so Invoke always has a target even when show is passed null,
    /// since adding a null delegate leaves the event unchanged.
    /// </summary>
    public event Action Confirmed = () => { };

    public void setContent(string content)
    {
        Content.text = content;
    }

    public void setTitle(string title)
    {
        Title.text = title;
    }

    protected override void InitUI()
    {
    }

    protected override void InitEvent()
    {
        BtnConfirm.onClick.AddListener(onConfirm);
    }

    private void onConfirm()
    {
        Confirmed?.Invoke();
        Singleton<InterstitialPlugin>.Instance.showInterstitialAd(); //插屏广告
        Close(null);
    }

    public static void show(string title, string content, Action confirm)
    {
        var dialog = Singleton<UIManager>.Instance.ShowLayer<CommonAlertDialog>(eUIType.CommonAlertDialog);
        dialog.setContent(content);
        dialog.setTitle(title);
        dialog.Confirmed += confirm;
    }
}
