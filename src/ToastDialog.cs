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
    /// Starts with an empty handler; SetToast appends the caller's handler with +=.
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
        _completed += completed;
        // Types the text over _time seconds, then runs the handlers and closes. A null completed
        // adds nothing.
        text.DOText(_content, _time).OnComplete(OnComplete);
    }


    private void OnComplete()
    {
        _completed?.Invoke();
        Close();
    }
}
