/*
 * Shop box base whose ClickClose plays a sound, hides the box and fires the stored callback once.
 */
using System;
using UnityEngine;

public class Box_Base : MonoBehaviour
{
    private Action callback;

    public void Insert_callback(Action _callback)
    {
        callback = _callback;
    }

    public void ClickClose()
    {
        AudioController.Play("se_base_btn");
        gameObject.SetActive(false);
        if (callback != null)
        {
            Action done = callback;
            // Cleared first, so a close triggered again from inside the callback runs nothing.
            callback = null;
            done();
        }
    }
}
