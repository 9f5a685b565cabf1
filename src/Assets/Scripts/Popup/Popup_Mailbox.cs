/*
 * Lists the player's gift-box mail and grants rewards when the server confirms a claim. Start
 * wires the list view to mailbox_list and requests the gift boxes. HandleEvent replaces the list
 * on the load response. On a reward response it records the claim in GotReward, greys out the
 * matching cell, plays a floating reward and adds gold or leaves. OnCancel saves game info before
 * closing.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;

public class Popup_Mailbox : Popup_Base {

	public CUIListView listView;
	public GameObject obj_topaz;
	public GameObject obj_gold;
	public GameObject obj_empty;
	public List< som.TGiftBox > mailbox_list = new List< som.TGiftBox > ();
	/// <summary>
	/// GotReward holds the entries claimed while this popup is open. OnUpdateItem matches them by
	/// reference to grey out cells, and HandleEvent matches them by id to ignore repeat
	/// confirmations.
	/// </summary>
	public List<som.TGiftBox> GotReward = new List<som.TGiftBox>();
	void Awake () {
		base.Awake();
	}

	void Start () {
	
		// The delegates must be set before Init, so the list view can ask for the item count and
		// cell contents.
		listView.OnUpdateItem = OnUpdateItem;
		listView.OnGetItemCount = OnGetItemCount;
		listView.Init ();
		
		RequestMailboxInfo ();
	}

	void Update () {
	}
	
	
	void RequestMailboxInfo()
	{
		som.Packet packet = new som.Packet ();
		som.LoadGiftBox loadGiftBoxReq = new som.LoadGiftBox ();
		packet.type = som.Packet.Type.REQ_LOAD_GIFT_BOX;
		loadGiftBoxReq.playerID = GameManager.Get ().tplayer.id;		
		Utility.AppendValue (packet, loadGiftBoxReq);
		HttpConnection.Get().SendPacket(packet);
	}
	
	public int OnGetItemCount ()
	{
		return 	mailbox_list.Count;
	}
	
	public void OnUpdateItem(int _index, GameObject _obj)
	{
		Cell_OneMailbox cell_reward = _obj.GetComponent<Cell_OneMailbox> ();
		som.TGiftBox baseInfo = mailbox_list [_index];
		if (baseInfo.iconType == som.ICON_TYPE.GOLD )
			cell_reward.sprite_icon.spriteName = "shop_icon_gold_1";
		else if( baseInfo.iconType == som.ICON_TYPE.LEAF )
			cell_reward.sprite_icon.spriteName = "shop_icon_leaf_10";
		else
			cell_reward.sprite_icon.spriteName = "icon_som";
		
		cell_reward.label_subject.text = Localization.Get (baseInfo.localizeKey);
		string rewardInfo;
		
		if (baseInfo.rewardType == som.ITEM_TYPE.LEAF) {
			rewardInfo = Localization.Get ("S00191")+ string.Format (Localization.Get ("S00147"), baseInfo.rewardAmount);
		}
		else if (baseInfo.rewardType == som.ITEM_TYPE.GOLD) {
			rewardInfo = Localization.Get ("S00190") + string.Format (Localization.Get ("S00147"), baseInfo.rewardAmount);
		}
		else
			rewardInfo = "Error";
		
		cell_reward.label_content.text = rewardInfo;		
		
		// expiredAt is in Unix seconds. It is scaled to milliseconds and added to the 1970 UTC
		// epoch. Only the largest nonzero unit is shown: 26 hours left shows 1 day, 90 minutes
		// shows 1 hour, and under a minute shows the minutes string with a "<" prefix and 1.
		long getMs = baseInfo.expiredAt * 1000;
		System.DateTime dateFrom= new System.DateTime(1970, 1, 1, 0, 0, 0,System.DateTimeKind.Utc);
		System.DateTime expired =  dateFrom.AddMilliseconds (getMs);
		System.TimeSpan term = (expired - System.DateTime.UtcNow);
		if (term.Days > 0) {
			cell_reward.label_timer.text = string.Format ("{0} {1}", term.Days, Localization.Get ("S00192"));
		} else if (term.Hours > 0) {
			cell_reward.label_timer.text = string.Format ("{0} {1}", term.Hours, Localization.Get ("S00193"));
		} else if (term.Minutes > 0) {
			cell_reward.label_timer.text = string.Format (Localization.Get("S00149"), term.Minutes);
		} else {
			cell_reward.label_timer.text = string.Format ("<"+Localization.Get("S00149"), 1);
		}
		
		som.TGiftBox got = GotReward.Find (obj => obj == baseInfo);
		cell_reward.obj_disable.SetActive (got != null);
		cell_reward.baseInfo = baseInfo;
		cell_reward.parent = this;
		Utility.SetActive (cell_reward, true);	
	}

	public override void HandleEvent (GameEvent e)
	{
		if (e.type == GameEventType.MESSAGE) {
			som.Packet recvPkt = e.args[0] as som.Packet;
			
			if (recvPkt.type == som.Packet.Type.RES_LOAD_GIFT_BOX) {
				som.LoadGiftBoxResult result = Utility.GetExtensible<som.LoadGiftBoxResult> (recvPkt);
				// The load response replaces the whole list rather than merging into it.
				mailbox_list.Clear ();
				mailbox_list.AddRange (result.giftboxes);
				
				// The screen is unlocked, the list is rebuilt starting from the first item, and
				// the empty marker appears only when no mail came back.
				GameManager.Get ().UnlockScreen ();
				listView.Reset ();
				listView.SetFocus (0);
				obj_empty.SetActive (mailbox_list.Count == 0);
			}
			else if(recvPkt.type == som.Packet.Type.RES_GIFT_BOX_REWARD)
			{
				som.GiftBoxRewardResult result = Utility.GetExtensible<som.GiftBoxRewardResult>(recvPkt);
				if(result.status == som.STATUS.OK)
				{					
					som.TGiftBox alreadyGot = GotReward.Find (obj => obj.id == result.id);
					// A confirmation for an id already in GotReward is ignored, so the currency is
					// added at most once per id while the popup lives.
					if (alreadyGot == null) {
						som.TGiftBox mailbox = mailbox_list.Find (obj => obj.id == result.id);
						GotReward.Add (mailbox);
						// Only cells currently instantiated under the list get the disabled
						// overlay and the floating effect. Other cells pick up the overlay from
						// GotReward when OnUpdateItem redraws them.
						Cell_OneMailbox[] cells = listView.m_scItemList.GetComponentsInChildren<Cell_OneMailbox> ();
						foreach (Cell_OneMailbox cell_reward in cells) {
							if (cell_reward.baseInfo.id == result.id) {
								cell_reward.obj_disable.SetActive (true);
								MakeRewards (mailbox.rewardType, mailbox.rewardAmount, cell_reward.label_content.gameObject);
							}
						}
						if (mailbox.rewardType == som.ITEM_TYPE.LEAF) {
							GameManager.Get ().tplayer.AddLeaf (mailbox.rewardAmount);
						} else if (mailbox.rewardType == som.ITEM_TYPE.GOLD) {
							GameManager.Get ().tplayer.AddGold (mailbox.rewardAmount);
						}
					}
				}
				
				// The screen is unlocked whatever the status, including failures and repeats.
				GameManager.Get ().UnlockScreen ();
			}
		}		
	}

	public void MakeRewards(som.ITEM_TYPE _rewardType, long _number = 1, GameObject _target = null)
	{
		StartCoroutine(MakeReward(_rewardType, _number, _target));
	}
	
	/// <summary>
	/// Picks the gold effect for any type other than leaf and places a copy under _target, or under
	/// this popup if _target is null. It labels the copy with +amount, floats it up 80 units over
	/// two seconds while it fades out, and destroys it when the move finishes. The single yield
	/// only makes this a coroutine.
	/// </summary>
	IEnumerator MakeReward(som.ITEM_TYPE _rewardType, long _amount, GameObject _target)
	{
		GameObject obj_reward;
		if (_rewardType == som.ITEM_TYPE.LEAF) {
			obj_reward = obj_topaz;
		} else if (_rewardType == som.ITEM_TYPE.GOLD) {
			obj_reward = obj_gold;
		} else {
			obj_reward = obj_gold;
		}
		
		GameObject tmp = GameObject.Instantiate (obj_reward, Vector3.zero, Quaternion.identity);
		

		if (_target != null)
			tmp.transform.parent = _target.transform;
		else
			tmp.transform.parent = transform;
		
		tmp.transform.localPosition = Vector3.zero;
		tmp.transform.localScale = Vector3.one;
		tmp.SetActive (true);
		tmp.GetComponentInChildren<UISprite> ().transform.localScale = Vector3.one * 0.5f;
		tmp.GetComponentInChildren<UILabel> ().text = string.Format ("+{0}", _amount);
		
		Tweener tm = tmp.transform.DOLocalMoveY (80, 2.0f);
		tm.OnComplete (() => {
			DestroyObject (tmp);
		});
		TweenAlpha ta = TweenAlpha.Begin (tmp, 2.0f, 0);
		ta.from = 1f;
		ta.to = 0;
		yield return null;
	}
	
	public override void OnCancel()
	{
		// Saving before the base close persists the currency added by claims in HandleEvent.
		GameManager.Get ().tplayer.SaveGameInfo ();
		base.OnCancel ();
	}
}
