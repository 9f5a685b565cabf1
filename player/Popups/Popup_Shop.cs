using UnityEngine;

public static partial class Layouts
{
    static GameObject PopupShop()
    {
        return Layout.Popup<Popup_shop>("Popup_Shop");
    }
}
