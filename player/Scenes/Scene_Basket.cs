using UnityEngine;

public static partial class Layouts
{
    static void SceneBasket()
    {
        Layout.Scene<Scene_Basket>("Scene_Basket");
    }
}
