/*
 * Builds the shop popup. The harvest and adventure panels are filled with six item cells each, and
 * labels and objects are reparented so that hiding a parent also hides what it holds. The box
 * panel gets FREE and 3 labels, and its four box views start hidden.
 */
using UnityEngine;

public static partial class Layouts
{
    static GameObject PopupShop()
    {
        return Host.Template(() =>
        {
            Popup_shop shop = Layout.Scene<Popup_shop>("Popup_Shop");
            Panel_Box box = shop.panel_box;
            // The tag array's length sets the cell count, and tags are assigned in order. The
            // harvest cells become time, time, amount, amount, percent and minuate.
            shop.panel_harvest.items = ShopItems(shop.panel_harvest, new[] { "time", "time", "amount", "amount", "percent", "minuate" });
            shop.panel_adventure.items = ShopItems(shop.panel_adventure, new[] { "percent", "percent", "percent", "percent", "percent", "percent" });
            ShopUnder(shop.panel_harvest.label_ApplyTime, shop.panel_harvest.obj_apply);
            ShopUnder(shop.panel_harvest.label_ApplyTimeX4, shop.panel_harvest.obj_applyX4);
            // Builds the chain label_freeTime under obj_freeTime under obj_NotFreeBox, with the ad
            // price placed beside it under obj_NotFreeBox.
            ShopUnder(box.label_freeTime, box.obj_freeTime);
            ShopUnder(box.obj_freeTime.transform, box.obj_NotFreeBox);
            ShopUnder(box.obj_adBoxPrice.transform, box.obj_NotFreeBox);
            Layout.Make<UILabel>(box.obj_freeBox.transform, "label").text = "FREE";
            Layout.Make<UILabel>(box.obj_adBoxPrice.transform, "label").text = "3";
            foreach (Box_Base view in new Box_Base[] { box.boxPaper, box.boxFabric, box.boxWooden, box.boxMagic })
            {
                view.gameObject.SetActive(false);
            }
            return shop.gameObject;
        });
    }

    /// <summary>
    /// Passes false for worldPositionStays, so the child keeps its local position relative to its
    /// new parent.
    /// </summary>
    static void ShopUnder(Component child, GameObject parent)
    {
        child.transform.SetParent(parent.transform, false);
    }

    static Cell_Shop_OneItem[] ShopItems(Component panel, string[] tags)
    {
        Cell_Shop_OneItem[] items = Layout.Many<Cell_Shop_OneItem>(panel, "item", tags.Length);
        for (int i = 0; i < items.Length; i++)
        {
            items[i].tag = tags[i];
            // The max marker starts hidden. Its MAX label is created beneath it, so the label
            // shows only when the marker does.
            items[i].obj_max.SetActive(false);
            ShopUnder(items[i].label_price, items[i].obj_button);
            Layout.Make<UILabel>(items[i].obj_max.transform, "label").text = "MAX";
        }
        return items;
    }
}
