/*
 * Finds the first entry in GameManager's shopInfo whose KEY and LEVEL both match.
 */
using UnityEngine;

public class Shop_Base : MonoBehaviour
{
    public Shop_info GetShopInfo(string key, int level)
    {
        return GameManager.Get().shopInfo.Find(obj => obj.KEY == key && obj.LEVEL == level);
    }
}
