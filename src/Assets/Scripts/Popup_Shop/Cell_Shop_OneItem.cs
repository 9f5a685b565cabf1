/*
 * Data holder for one shop row: its widgets plus a shop_key with a level.
 */
using UnityEngine;

public class Cell_Shop_OneItem : MonoBehaviour
{
    public GameObject obj_button;
    public GameObject obj_max;
    public UILabel label_desc;
    public UILabel label_effect;
    public UILabel label_price;

    public string shop_key;
    public int level;
}
