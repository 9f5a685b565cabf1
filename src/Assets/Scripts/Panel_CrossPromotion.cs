/*
 * Checks a cross-promotion status with the server and acts on the reply. Start sends a CP_STATUS
 * packet with the device ID and player ID. GameManager delivers the server's response to
 * HandleEvent, which either slides this panel on screen or shows a popup and grants 100 leaves.
 * Request opens the store page for bundleID. The panel registers as a listener in Awake and
 * unregisters in OnDestroy, so responses are only handled while the panel exists.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class Panel_CrossPromotion : Popup_Base
{
	public enum TYPE
	{
		NORMAL = 0,
		NOT_INSTALL,
		NOT_RECEIVED
	}

	private TYPE currentType;

	public UILabel label_text;

	/// <summary>
	/// Request inserts this app identifier into the store URL it opens.
	/// </summary>
	string bundleID = "com.is.monsterdefence";

	// Use this for initialization
	void Awake()
	{
		// Registering here lets HandleEvent receive the reply to the packet sent in Start.
		GameManager.Get().AddListener(this);
	}

	public void OnDestroy()
	{
		GameManager.Get().RemoveListener(this);
	}

	void Start()
	{
		currentType = TYPE.NORMAL;
		CheckCrossPromotion();
	}

	// Update is called once per frame
	void Update()
	{

	}

	private void CheckCrossPromotion()
	{
		som.Packet packet = new som.Packet();
		som.CPStatus cpStatus = new som.CPStatus();

		packet.type = som.Packet.Type.CP_STATUS;
		cpStatus.deviceUID = SystemInfo.deviceUniqueIdentifier;
		cpStatus.playerID = GameManager.Get().tplayer.id;
		Utility.AppendValue(packet, cpStatus);

		HttpConnection.Get().SendPacket(packet);
	}

	public override void HandleEvent(GameEvent e)
	{
		if(e.type == GameEventType.MESSAGE)
		{
			// Only CP_STATUS_RESULT packets are handled. Every other packet type reaching this
			// listener is ignored.
			som.Packet packet = e.args[0] as som.Packet;
			if(packet.type == som.Packet.Type.CP_STATUS_RESULT)
			{
				som.CPStatusResult status = Utility.GetExtensible<som.CPStatusResult>(packet);

				// 미설치
				if(status.cpStatus == som.CP_STATUS.NOT_INSTALL)
				{
					// 설치하세요
					ShowCrossPromotion();
					currentType = TYPE.NOT_INSTALL;
				}
					// 미수령
				else if(status.cpStatus == som.CP_STATUS.NOT_RECEIVED)
				{
					var popup = GameManager.Get().ShowPopup("Popup_Confirm") as Popup_Confirm;
					popup.label_text.text = "몬스터 키우기 디펜스가 나뭇잎 100개를 드립니다.";
					// The 100 leaves are added as soon as the popup is shown, without waiting for
					// the player to confirm it.
					GameManager.Get().tplayer.AddLeaf(100);
				}
			}
		}
	}

	private void ShowCrossPromotion()
	{
		// Slides the panel in from x 900 to x 131 at y -424 over one second.
		var tween = transform.DOLocalMove(new Vector3(131, -424, 0), 1);
		tween.ChangeEndValue(new Vector3(131, -424, 0), -1, false);
		tween.ChangeStartValue(new Vector3(900, -424, 0));
	}

	public void Request()
	{
		string link = string.Format("https://play.google.com/store/apps/details?id={0}", bundleID);
		Application.OpenURL(link);
	}

	/// <summary>
	/// Sends the same CP_STATUS packet as CheckCrossPromotion, so any reply arrives at HandleEvent.
	/// </summary>
	private void RequestReward()
	{
		som.Packet packet = new som.Packet();
		som.CPStatus cpStatus = new som.CPStatus();

		packet.type = som.Packet.Type.CP_STATUS;
		cpStatus.deviceUID = SystemInfo.deviceUniqueIdentifier;
		cpStatus.playerID = GameManager.Get().tplayer.id;
		Utility.AppendValue(packet, cpStatus);

		HttpConnection.Get().SendPacket(packet);
	}
}
