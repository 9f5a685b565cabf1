/*
 * A mailbox row whose OnReceive asks the server for the reward of gift box baseInfo on behalf of
 * GameManager's tplayer.
 */
using UnityEngine;

public class Cell_OneMailbox : MonoBehaviour
{
    public UISprite sprite_icon;
    public UILabel label_subject;
    public UILabel label_content;
    public UILabel label_timer;
    public GameObject obj_disable;

    public som.TGiftBox baseInfo;
    public Popup_Mailbox parent;

    public void OnReceive()
    {
        som.Packet packet = new som.Packet();
        som.GiftBoxReward reward = new som.GiftBoxReward();
        packet.type = som.Packet.Type.REQ_GIFT_BOX_REWARD;
        reward.playerID = GameManager.Get().tplayer.id;
        reward.id = baseInfo.id;
        Utility.AppendValue(packet, reward);
        HttpConnection.Get().SendPacket(packet);
        // Locking after the synchronous send is still in time, because HttpConnection reports the
        // result only from its next Update.
        GameManager.Get().LockScreen();
    }
}
