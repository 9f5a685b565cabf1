using UnityEngine;

public static partial class Layouts
{
    static GameObject PopupMailbox()
    {
        return Layout.Popup<Popup_Mailbox>("Popup_Mailbox");
    }
}
