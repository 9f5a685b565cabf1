using System;
using UnityEngine;

public class Box_Wooden : MonoBehaviour
{
    public UISprite sprite_som1;
    public UISprite sprite_som2;
    public UISprite sprite_som3;
    public UISprite sprite_som4;
    public UISprite sprite_som5;

    private Action callback;

    public void Insert_callback(Action _callback)
    {
        callback = _callback;
    }
}
