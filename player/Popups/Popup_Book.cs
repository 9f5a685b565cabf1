using UnityEngine;

public static partial class Layouts
{
    static GameObject PopupBook()
    {
        return Layout.Popup<Popup_Book>("Popup_Book");
    }
}
