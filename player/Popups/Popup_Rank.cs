using UnityEngine;

public static partial class Layouts
{
    static GameObject PopupRank()
    {
        return Layout.Popup<Popup_Rank>("Popup_Rank");
    }
}
