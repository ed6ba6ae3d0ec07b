using DG.Tweening;
using System;
using UnityEngine;
using UnityEngine.UI;

public class ToastDialog : LayerBase
{
    [SerializeField]
    private Text text;

    public string _content;
    public int _time;

    /// <summary>
    /// Starts with an empty handler; SetToast replaces it with the caller's.
    /// </summary>
    public event Action _completed = () =>{ };

    protected override void InitUI()
    {
        text.gameObject.SetActive(true);
    }

    public void SetToast(string content, int time, System.Action completed)
    {
        _content = content;
        _time = time;
        _completed = completed;
        // Types the text over _time seconds, then runs the handler and closes. A toast still open
        // (UIManager hands it back) is replaced: its typing ends and the new text types from blank.
        text.DOKill();
        text.text = string.Empty;
        text.DOText(_content, _time).OnComplete(OnComplete);
    }


    private void OnComplete()
    {
        _completed?.Invoke();
        Close();
    }
}
