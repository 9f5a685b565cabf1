/*
 * Builds the ranking popup. Its left menu and order tabs each get two children, white and yellow
 * are set as the plain and own-row backgrounds, and one hidden row with a "rank_back" sprite goes
 * under the list view.
 */
using UnityEngine;

public static partial class Layouts
{
    static GameObject PopupRank()
    {
        return Host.Template(() =>
        {
            Popup_Rank popup = Layout.Scene<Popup_Rank>("Popup_Rank");
            popup.left_menu = new[] { Layout.Child(popup, "menu_total"), Layout.Child(popup, "menu_my") };
            popup.left_order = new[] { Layout.Child(popup, "order_made"), Layout.Child(popup, "order_distance") };
            popup.basic_back = Color.white;
            popup.my_back = Color.yellow;
            Cell_One_Rank row = Layout.Make<Cell_One_Rank>(popup.listView.m_scItemList.transform, "item");
            row.sprite_back.spriteName = "rank_back";
            row.gameObject.SetActive(false);
            return popup.gameObject;
        });
    }
}
