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
}
