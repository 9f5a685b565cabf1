/*
 * Sells six upgrades in a shop panel, each tied to one level counter on the player (heart chance,
 * leaf chance, three kinds of damage reduction, extra heart). Refresh walks the cells in index
 * order. For each cell it fetches the shop row for the current level and the next level through
 * GetShopInfo, then fills in the text or shows the cell as maxed out. BuyProduct maps a button
 * string to one of the same counters, charges the next-level price in gold or leaf, raises the
 * level, flags the parent popup and saves. It then calls Refresh so the cells match the new
 * levels.
 */
using UnityEngine;

using System.Collections.Generic;

//모험물자 상점
public class Panel_Adventure:Shop_Base
{
    /// <summary>
    /// BuyProduct sets this popup's isUpdate flag after every successful purchase.
    /// </summary>
    public Popup_shop parent;

    /// <summary>
    /// Refresh binds each index to a fixed stat, so the cells must be ordered heart chance, leaf
    /// chance, block, plane, bird damage reduction, then extra heart.
    /// </summary>
    public Cell_Shop_OneItem[] items = new Cell_Shop_OneItem[6];

    void Start()
    {
        // Fills the cells once with the player's saved levels when the panel starts.
        Refresh();
    }

    void Update()
    {

    }

    /// <summary>
    /// Rebuilds every cell's labels from the player's current levels. BuyProduct calls it after
    /// each purchase attempt, so this is the single place where cell text is set.
    /// </summary>
    public void Refresh()
    {
        for(int i = 0;i < items.Length;i++)
        {
            Shop_info i_info = null;
            Shop_info n_info = null;

            // i_info is the row for the current level and n_info the row for the level after it.
            // For example, heartprobability 3 looks up levels 3 and 4 of HEARTPROBABILITY.
            if(i == 0)
            {
                i_info = GetShopInfo("HEARTPROBABILITY",GameManager.Get().tplayer.heartprobability);
                n_info = GetShopInfo("HEARTPROBABILITY",GameManager.Get().tplayer.heartprobability + 1);
            } else if(i == 1)
            {
                i_info = GetShopInfo("LEAFPROBABILITY",GameManager.Get().tplayer.leafprobability);
                n_info = GetShopInfo("LEAFPROBABILITY",GameManager.Get().tplayer.leafprobability + 1);
            } else if(i == 2)
            {
                i_info = GetShopInfo("REDUCEBLOCKDAMAGE",GameManager.Get().tplayer.reduceblockdamage);
                n_info = GetShopInfo("REDUCEBLOCKDAMAGE",GameManager.Get().tplayer.reduceblockdamage + 1);
            } else if(i == 3)
            {
                i_info = GetShopInfo("REDUCEPLANEDAMAGE",GameManager.Get().tplayer.reduceplanedamage);
                n_info = GetShopInfo("REDUCEPLANEDAMAGE",GameManager.Get().tplayer.reduceplanedamage + 1);
            } else if(i == 4)
            {
                i_info = GetShopInfo("REDUCEBIRDDAMAGE",GameManager.Get().tplayer.reducebirddamage);
                n_info = GetShopInfo("REDUCEBIRDDAMAGE",GameManager.Get().tplayer.reducebirddamage + 1);
            } else if(i == 5)
            {
                i_info = GetShopInfo("PLUSHEART",GameManager.Get().tplayer.plusheart);
                n_info = GetShopInfo("PLUSHEART",GameManager.Get().tplayer.plusheart + 1);
            }

            // A missing next-level row is treated as the upgrade being at its highest level.
            if(n_info != null)
            {
                // The cell's GameObject tag picks the localized format with current and next
                // values. For "percent" both values are scaled by 100, so 0.05 shows as 5. A cell
                // with any other tag keeps its old description.
                if(items[i].gameObject.tag == "time")
                    items[i].label_desc.text = string.Format(Localization.Get("S00138"),i_info.VALUE,n_info.VALUE);
                else if(items[i].gameObject.tag == "amount")
                    items[i].label_desc.text = string.Format(Localization.Get("S00137"),i_info.VALUE,n_info.VALUE);
                else if(items[i].gameObject.tag == "percent")
                    items[i].label_desc.text = string.Format(Localization.Get("S00140"),i_info.VALUE * 100,n_info.VALUE * 100);
                else if(items[i].gameObject.tag == "minuate")
                    items[i].label_desc.text = string.Format(Localization.Get("S00139"),i_info.VALUE,n_info.VALUE);
                // The level label shows the current level, while the price below belongs to the
                // next level.
                items[i].label_effect.text = string.Format("Level {0}",i_info.LEVEL);
                // PRICE is a string parsed as an unsigned number. Text that is not a non-negative
                // whole number makes Parse throw.
                items[i].label_price.text = string.Format("{0}",Utility.ShortMoney(ulong.Parse(n_info.PRICE),false));

                // Stores the next-level row's key and level on the cell.
                items[i].shop_key = n_info.KEY;
                items[i].level = n_info.LEVEL;

            } else
            {
                // A maxed cell hides its buy button, shows the max marker and describes only the
                // current value, using the single-value format strings.
                items[i].obj_button.SetActive(false);
                items[i].obj_max.SetActive(true);
                if(items[i].gameObject.tag == "time")
                    items[i].label_desc.text = string.Format(Localization.Get("S00148"),i_info.VALUE);
                else if(items[i].gameObject.tag == "amount")
                    items[i].label_desc.text = string.Format(Localization.Get("S00147"),i_info.VALUE);
                else if(items[i].gameObject.tag == "percent")
                    items[i].label_desc.text = string.Format(Localization.Get("S00150"),i_info.VALUE * 100);
                else if(items[i].gameObject.tag == "minuate")
                    items[i].label_desc.text = string.Format(Localization.Get("S00149"),i_info.VALUE);

            }
        }
    }

    /// <summary>
    /// _str names the upgrade to buy. An unrecognised string buys nothing, but the panel is still
    /// refreshed at the end.
    /// </summary>
    public void BuyProduct(string _str)
    {
        // Both balances are read once up front. Each branch then compares the price with one of
        // them, according to the row's UNIT.
        long my_gold = GameManager.Get().tplayer.MyGold;
        long my_leaf = GameManager.Get().tplayer.MyLeaf;

        if(_str == "MoreHeart")
        {
            // The price comes from the next-level row, the same row Refresh shows on this cell's
            // button.
            Shop_info info = GetShopInfo("HEARTPROBABILITY",GameManager.Get().tplayer.heartprobability + 1);
            long price = long.Parse(info.PRICE);

            // Only the exact unit "GOLD" uses gold; any other unit is paid in leaf.
            long my_money = (info.UNIT == "GOLD") ? my_gold : my_leaf;
            // A price equal to the balance is enough. A price of 500 against 500 gold succeeds and
            // leaves 0.
            if(price <= my_money)
            {
                if(info.UNIT == "GOLD")
                    GameManager.Get().tplayer.SubGold(price);
                else
                    GameManager.Get().tplayer.SubLeaf(price);
                // The level goes up only after payment, so the analytics event below reports the
                // new level.
                GameManager.Get().tplayer.heartprobability++;
                AudioController.Play("se_upgrade");
                UnityEngine.Analytics.Analytics.CustomEvent(_str,new Dictionary<string,object>
                {
                    { "LEVEL",GameManager.Get().tplayer.heartprobability}
                });

                // Flags the popup for an update, then saves the new shop levels.
                parent.isUpdate = true;
                GameManager.Get().tplayer.SaveShopInfo();
            } else
            {
                // When funds are short, only the error sound plays; balances and levels stay
                // unchanged.
                AudioController.Play("se_btn_error");
            }
        }
        else if(_str == "MoreLeaf")
        {
            // Same steps as MoreHeart, for the leaf-drop level: next-level price, currency by
            // unit, pay, increment, log, save.
            Shop_info info = GetShopInfo("LEAFPROBABILITY",GameManager.Get().tplayer.leafprobability + 1);
            long price = long.Parse(info.PRICE);
            long my_money = (info.UNIT == "GOLD") ? my_gold : my_leaf;
            if(price <= my_money)
            {
                if(info.UNIT == "GOLD")
                    GameManager.Get().tplayer.SubGold(price);
                else
                    GameManager.Get().tplayer.SubLeaf(price);
                AudioController.Play("se_upgrade");
                GameManager.Get().tplayer.leafprobability++;

                UnityEngine.Analytics.Analytics.CustomEvent(_str,new Dictionary<string,object>
                {
                    { "LEVEL",GameManager.Get().tplayer.leafprobability}
                });
                parent.isUpdate = true;
                GameManager.Get().tplayer.SaveShopInfo();
            } else
            {
                AudioController.Play("se_btn_error");
            }
        }
        else if(_str == "LessBlockDamage")
        {
            // Same purchase steps for the block damage reduction level. Here saving happens before
            // the analytics event.
            Shop_info info = GetShopInfo("REDUCEBLOCKDAMAGE",GameManager.Get().tplayer.reduceblockdamage + 1);
            long price = long.Parse(info.PRICE);

            long my_money = (info.UNIT == "GOLD") ? my_gold : my_leaf;
            if(price <= my_money)
            {
                if(info.UNIT == "GOLD")
                    GameManager.Get().tplayer.SubGold(price);
                else
                    GameManager.Get().tplayer.SubLeaf(price);
                AudioController.Play("se_upgrade");
                GameManager.Get().tplayer.reduceblockdamage++;
                parent.isUpdate = true;
                GameManager.Get().tplayer.SaveShopInfo();

                UnityEngine.Analytics.Analytics.CustomEvent(_str,new Dictionary<string,object>
                {
                    { "LEVEL",GameManager.Get().tplayer.reduceblockdamage}
                });
            } else
            {
                AudioController.Play("se_btn_error");
            }
        }
        else if(_str == "LessPlaneDamage")
        {
            // Same purchase steps for the plane damage reduction level.
            Shop_info info = GetShopInfo("REDUCEPLANEDAMAGE",GameManager.Get().tplayer.reduceplanedamage + 1);
            long price = long.Parse(info.PRICE);

            long my_money = (info.UNIT == "GOLD") ? my_gold : my_leaf;
            if(price <= my_money)
            {
                if(info.UNIT == "GOLD")
                    GameManager.Get().tplayer.SubGold(price);
                else
                    GameManager.Get().tplayer.SubLeaf(price);
                AudioController.Play("se_upgrade");
                GameManager.Get().tplayer.reduceplanedamage++;
                parent.isUpdate = true;
                GameManager.Get().tplayer.SaveShopInfo();
                UnityEngine.Analytics.Analytics.CustomEvent(_str,new Dictionary<string,object>
                {
                    { "LEVEL",GameManager.Get().tplayer.reduceplanedamage}
                });
            } else
            {
                AudioController.Play("se_btn_error");
            }
        }
        else if(_str == "LessBirdDamage")
        {
            // Same purchase steps for the bird damage reduction level.
            Shop_info info = GetShopInfo("REDUCEBIRDDAMAGE",GameManager.Get().tplayer.reducebirddamage + 1);
            long price = long.Parse(info.PRICE);

            long my_money = (info.UNIT == "GOLD") ? my_gold : my_leaf;
            if(price <= my_money)
            {
                if(info.UNIT == "GOLD")
                    GameManager.Get().tplayer.SubGold(price);
                else
                    GameManager.Get().tplayer.SubLeaf(price);
                AudioController.Play("se_upgrade");
                GameManager.Get().tplayer.reducebirddamage++;
                parent.isUpdate = true;
                GameManager.Get().tplayer.SaveShopInfo();
                UnityEngine.Analytics.Analytics.CustomEvent(_str,new Dictionary<string,object>
                {
                    { "LEVEL",GameManager.Get().tplayer.reducebirddamage}
                });
            } else
            {
                AudioController.Play("se_btn_error");
            }
        }
        else if(_str == "MoreHeartRecovery")
        {
            // Same purchase steps for the extra heart level.
            Shop_info info = GetShopInfo("PLUSHEART",GameManager.Get().tplayer.plusheart + 1);
            long price = long.Parse(info.PRICE);

            long my_money = (info.UNIT == "GOLD") ? my_gold : my_leaf;
            if(price <= my_money)
            {
                if(info.UNIT == "GOLD")
                    GameManager.Get().tplayer.SubGold(price);
                else
                    GameManager.Get().tplayer.SubLeaf(price);
                AudioController.Play("se_upgrade");
                GameManager.Get().tplayer.plusheart++;
                parent.isUpdate = true;
                GameManager.Get().tplayer.SaveShopInfo();
                UnityEngine.Analytics.Analytics.CustomEvent(_str,new Dictionary<string,object>
                {
                    { "LEVEL",GameManager.Get().tplayer.plusheart}
                });
            } else
            {
                AudioController.Play("se_btn_error");
            }
        }
        // Runs after every call, including failed and unrecognised ones. After a purchase the
        // bought cell moves on to the next price, or to its max state if no further row exists.
        Refresh();
    }
}
