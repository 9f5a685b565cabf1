/*
 * Builds the mailbox popup. The empty state gets a sprite, and the topaz and gold reward objects
 * each get an icon and an amount label and start hidden.
 */
using UnityEngine;

public static partial class Layouts
{
    static GameObject PopupMailbox()
    {
        return Host.Template(() =>
        {
            Popup_Mailbox popup = Layout.Scene<Popup_Mailbox>("Popup_Mailbox");
            popup.obj_empty.AddComponent<UISprite>().spriteName = "mailbox_empty";
            foreach (GameObject reward in new[] { popup.obj_topaz, popup.obj_gold })
            {
                Layout.Make<UISprite>(reward.transform, "icon");
                Layout.Make<UILabel>(reward.transform, "amount");
                reward.SetActive(false);
            }
            // The single mail row is built under the list view's item list rather than the popup
            // root, and it starts inactive.
            Cell_OneMailbox row = Layout.Make<Cell_OneMailbox>(popup.listView.m_scItemList.transform, "item");
            row.obj_disable.AddComponent<UISprite>().spriteName = "mailbox_received";
            row.gameObject.SetActive(false);
            return popup.gameObject;
        });
    }
}
