/*
 * Holds one ranking row's widgets, its TRanking entry and the owning Popup_Rank, with no logic of
 * its own.
 */
using UnityEngine;

public class Cell_One_Rank : MonoBehaviour
{
    public UISprite sprite_back;
    public UISprite sprite_rank;
    public UILabel label_rank;
    public UILabel label_nickname;
    public UILabel label_playTime;

    public som.TRanking baseInfo;
    public Popup_Rank parent;
}
