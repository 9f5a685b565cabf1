/*
 * Takes a typed coupon code and sends it to the server only if it is exactly twelve characters.
 * The server's verdict comes back later as a MESSAGE event in HandleEvent and is shown as a fading
 * alert.
 */
using UnityEngine;

public class Popup_Coupon : Popup_Base {

	public UILabel label_coupon;
	public GameObject obj_alert;
	// Use this for initialization
	void Awake () {
		base.Awake();
	}

	void Start () {
	
		obj_alert.SetActive (false);
	}

	public void CheckCoupon()
	{
		// Input of any other length shows the same message as a rejected coupon, without
		// contacting the server.
		if (label_coupon.text.Length == 12) {
			som.Packet packet = new som.Packet ();
			som.Coupon coupon = new som.Coupon ();
			packet.type = som.Packet.Type.REQ_COUPON;
			coupon.playerID = GameManager.Get ().tplayer.id;
			coupon.couponNo = label_coupon.text;		
			Utility.AppendValue (packet, coupon);
			HttpConnection.Get().SendPacket(packet);
		} else {
			obj_alert.SetActive (true);
			obj_alert.GetComponent<UILabel> ().text = Localization.Get ("S00181");		
			// The alert fades from opaque to transparent over one second.
			TweenAlpha tao = TweenAlpha.Begin(obj_alert, 1.0f, 0);
			tao.from = 1;
			tao.to = 0;
		}
	}

	public override void HandleEvent(GameEvent e)
	{
		if (e.type == GameEventType.MESSAGE) {
			som.Packet recvPkt = e.args[0] as som.Packet;
			// Any status other than OK shows the rejection message.
			if (recvPkt.type == som.Packet.Type.RES_COUPON) {
				som.CouponResult pkt = Utility.GetExtensible<som.CouponResult>(recvPkt);
				if(pkt.status == som.STATUS.OK)
				{
					obj_alert.SetActive (true);
					obj_alert.GetComponent<UILabel> ().text = Localization.Get ("S00182");
					TweenAlpha tao = TweenAlpha.Begin(obj_alert, 1.0f, 0);
					tao.from = 1;
					tao.to = 0;
				}
				else
				{
					obj_alert.SetActive (true);
					obj_alert.GetComponent<UILabel> ().text = Localization.Get ("S00181");
					TweenAlpha tao = TweenAlpha.Begin(obj_alert, 1.0f, 0);
					tao.from = 1;
					tao.to = 0;
				}
			}
		}
	}

}
