/*
 * Shop popup with four tab panels, only one visible at a time, and gold and leaf totals at the
 * top. Start opens the leaf tab when goToLeafshop is set and the box tab otherwise, then fills
 * both totals. After that, the totals are redrawn only on the next Update after something sets
 * isUpdate.
 */
using UnityEngine;

public class Popup_shop : Popup_Base
{
    public UILabel label_gold;
    public UILabel label_leaf;
    public Panel_Box panel_box;
    public Panel_Harvest panel_harvest;
    public Panel_Adventure panel_adventure;
    public Panel_Leaf panel_leaf;

    public bool goToLeafshop;
    public bool isUpdate;

    void Start()
    {
        ShowPanel(goToLeafshop ? (MonoBehaviour)panel_leaf : panel_box);
        RefreshMoney();
    }

    void Update()
    {
        if (isUpdate)
        {
            isUpdate = false;
            RefreshMoney();
        }
    }

    public void ClickBoxTab()
    {
        ShowPanel(panel_box);
    }

    public void ClickHarvestTab()
    {
        ShowPanel(panel_harvest);
    }

    public void ClickAdventureTab()
    {
        ShowPanel(panel_adventure);
    }

    public void ClickLeafTab()
    {
        ShowPanel(panel_leaf);
    }

    void ShowPanel(MonoBehaviour panel)
    {
        // Each panel is compared with the argument, so passing anything other than one of the four
        // panels hides all of them.
        panel_box.gameObject.SetActive(panel == panel_box);
        panel_harvest.gameObject.SetActive(panel == panel_harvest);
        panel_adventure.gameObject.SetActive(panel == panel_adventure);
        panel_leaf.gameObject.SetActive(panel == panel_leaf);
    }

    void RefreshMoney()
    {
        label_gold.text = Utility.BeautyMoney(GameManager.Get().tplayer.MyGold, false);
        label_leaf.text = Utility.BeautyMoney(GameManager.Get().tplayer.MyLeaf, false);
    }
}
