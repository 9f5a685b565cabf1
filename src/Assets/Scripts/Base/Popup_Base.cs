/*
 * Base behaviour for popups. On Awake a popup slides in from 900 units above to the origin over
 * half a second and registers as an event listener. Hide slides it back out and destroys it when
 * the tween ends. OnDestroy unregisters it and removes it from GameManager's popup list.
 */
using UnityEngine;

public class Popup_Base : MonoBehaviour, EventListener {

    public delegate void Callback(int result);
    protected Callback callback;

    public virtual void Awake()
    {
        TweenPosition tweenPos = TweenPosition.Begin(gameObject, 0.5f, Vector3.zero);
        tweenPos.from = new Vector3(0,900,0);
        tweenPos.to = Vector2.zero;
        GameManager.Get().AddListener(this);
    }

    public virtual void OnDestroy()
    {
        GameManager.Get().RemoveListener(this);
        GameManager.Get().HandlePopupHided(this);
    }

    public virtual void Hide()
    {
        TweenPosition tweenPos = TweenPosition.Begin(gameObject, 0.5f, new Vector3(0,900,0));
        tweenPos.from = Vector3.zero;
        tweenPos.to = new Vector3(0,900,0);
        tweenPos.onFinished.Add(new EventDelegate(this, "OnHideFinished"));
    }

    /// <summary>
    /// OK reports 1 and Cancel reports 0 to the stored callback, which runs at once while the hide
    /// tween is still playing.
    /// </summary>
    public virtual void OnOK()
    {
        AudioController.Play("se_base_btn");
        Hide();
        if (callback != null)
            callback(1);
    }

    public virtual void Insert_callback(Callback _callback)
    {
        callback = _callback;
    }

    public virtual void OnCancel()
    {
        Hide();
        AudioController.Play("se_base_btn");
        if (callback != null)
            callback(0);
    }

    public void OnHideFinished()
    {
        Destroy(gameObject);
    }

    public virtual void HandleEvent(GameEvent e)
    {
    }
}
