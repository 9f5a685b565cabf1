using UnityEngine;

public class Box_Magic : MonoBehaviour
{
    public UISprite sprite_som1;
    public UISprite sprite_som2;
    public UISprite sprite_som3;
    public UISprite sprite_som4;
    public UISprite sprite_som5;
    public GameObject obj_button;
}
