/*
 * Selectable that raises separate click, press and release UnityEvents and tracks whether a
 * pointer is held. Each event is dropped while the component is inactive or not interactable.
 * Release fires only for a press that was registered.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine.EventSystems;

public class UIButtonEx : Selectable, IPointerClickHandler, IPointerDownHandler, IPointerUpHandler
{
    UnityEvent _onClick = new UnityEvent();
    UnityEvent _onDown = new UnityEvent();
    UnityEvent _onUp = new UnityEvent();
    /// <summary>
    /// Set on pointer down and cleared on pointer up or disable; Up checks it, so a release without
    /// a matching press raises nothing.
    /// </summary>
    bool _isPointerDown = false;

    /// <summary>
    /// Returns if pointer is down
    /// </summary>
    public bool IsDown
    {
        get { return _isPointerDown; }
    }

    public UnityEvent OnClick
    {
        get
        {
            return _onClick;
        }

        set
        {
            _onClick = value;
        }
    }

    public UnityEvent OnDown
    {
        get
        {
            return _onDown;
        }

        set
        {
            _onDown = value;
        }
    }

    public UnityEvent OnUp
    {
        get
        {
            return _onUp;
        }

        set
        {
            _onUp = value;
        }
    }

    /// <summary>
    /// Trigger the OnClick event.
    /// </summary>
    public virtual void OnPointerClick(PointerEventData eventData)
    {
        Press();
    }

    /// <summary>
    /// Trigger the OnDown event.
    /// </summary>
    /// <param name="eventData"></param>
    public override void OnPointerDown(PointerEventData eventData)
    {
        // The base call runs Selectable's own press handling before the event is raised.
        base.OnPointerDown(eventData);

        _isPointerDown = true;
        Down();
    }

    /// <summary>
    /// Trigger the OnUp event.
    /// </summary>
    /// <param name="eventData"></param>
    public override void OnPointerUp(PointerEventData eventData)
    {
        base.OnPointerUp(eventData);

        // Up must run before the flag is cleared, since it returns early when the flag is false.
        Up();
        _isPointerDown = false;
    }

    protected override void OnDisable()
    {
        base.OnDisable();

        // Clearing here stops IsDown from staying true when the button is disabled mid-press.
        _isPointerDown = false;
    }

    /// <summary>
    /// Call the OnClick event
    /// </summary>
    private void Press()
    {
        if (!IsActive() || !IsInteractable())
            return;

        _onClick.Invoke();
    }

    private void Down()
    {
        if (!IsActive() || !IsInteractable())
            return;

        _onDown.Invoke();
    }
    private void Up()
    {
        if (!IsActive() || !IsInteractable())
            return;

        if (!_isPointerDown)
            return;

        _onUp.Invoke();
    }
}
