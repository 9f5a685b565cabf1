using UnityEngine;

public class Box_Paper : MonoBehaviour
{
    public UISprite sprite_som;
    public UILabel label_gold;
}
