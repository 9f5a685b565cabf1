/*
 * Runs the startup sequence. Awake and Start restore saved audio, push and timer settings, choose
 * a display language, and wait for a network connection before sending an INIT packet. HandleEvent
 * receives server replies through GameManager. If INIT_RESULT reports service, or an optional
 * update, LoginProcess sends LOGIN. A successful LOGIN_RESULT fills the player data, saves a
 * first-time player, stores the platform ID and loads Scene_Tree. Maintenance, forced updates and
 * other failed logins show a popup whose confirm button quits the app.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Networking;
using UnityEngine.SceneManagement;

public class Scene_Intro : Scene_Base
{
	public UILabel label_loading;
	public UILabel label_version;

	/// <summary>
	/// HandleEvent compares these values with the server's status as ints: UNKWNOWN is -1, SERVICE
	/// 0, UPDATE 1, MAINTENANCE 2 and APPROVAL 3.
	/// </summary>
	public enum GAME_STATUS
	{
		UNKWNOWN = -1,			// 서버점검 여부 판단 불가 ##############
		SERVICE,				// 서비스 중
		UPDATE,					// 서비스 업데이트 요망 #################
		MAINTENANCE,			// 서버 점검 중 ########################
		APPROVAL,				// 심사 중
	}


	// Use this for initialization
	void Awake()
	{
		// Keeps the screen awake and lets the app keep running in the background during loading.
		Screen.sleepTimeout = SleepTimeout.NeverSleep;
		Application.runInBackground = true;

		// Must happen before any packet is sent, so the INIT and LOGIN replies reach HandleEvent.
		GameManager.Get().AddListener(this);
		GameManager.Get().HandleSceneEntered(this);
	}

	void Start()
	{
		GameManager.Get().isFromIntro = true;
		GameManager.Get().isreservedPoop = true;

		// When a key has never been saved, volumes default to full and push defaults to 1.
		GameManager.Get()._bgmVolume = PlayerPrefs.GetFloat("VolumeBGM", 1f);
		GameManager.Get()._fxVolume = PlayerPrefs.GetFloat("VolumeFX", 1f);
		GameManager.Get()._sendPush = PlayerPrefs.GetInt("PUSH", 1);

		AudioController.SetCategoryVolume("BGM", GameManager.Get()._bgmVolume);
		AudioController.SetCategoryVolume("FX", GameManager.Get()._fxVolume);

		// The times are kept as tick-count strings. When a key is missing, the tick count of a
		// fixed past date is used.
		GameManager.Get().lastNutrientTime = PlayerPrefs.GetString("NUTRIENT", new DateTime(2017, 1, 1).Ticks.ToString());
		GameManager.Get().lastNutrientX4Time = PlayerPrefs.GetString("NUTRIENTX4", new DateTime(2017, 1, 1).Ticks.ToString());

		label_version.text = string.Format("v{0}", Application.version);

		// Language Check
		CheckLanguage();

		// With no connection, confirming the popup calls CheckNetwork. That repeats the check and
		// shows the popup again until a connection appears. The check reports only that a
		// connection type is available, not that the server answers.
		if(Application.internetReachability == NetworkReachability.NotReachable)
		{
			// 네트워크 연결 없음.
			label_loading.text = Localization.Get("S00203");
			var popup = GameManager.Get().ShowPopup("Popup_Confirm") as Popup_Confirm;
			popup.label_text.text = Localization.Get("S00203");
			popup.Insert_callback((result) => {
				CheckNetwork();
			});
		}
		else
		{
			ServerToInit();
		}

		// The int Range returns 1 or 2, but both branches set the same one-track playlist and
		// start it after 0.5 s. This only happens when no playlist is set yet.
		int random = UnityEngine.Random.Range(1, 3);

		if (AudioController.GetMusicPlaylist().Length == 0)
		{
			if (random == 1)
			{
				string[] randomBGMArray = { "bgm_main" };
				AudioController.SetMusicPlaylist(randomBGMArray);

				CoroutineManager.PerformWithDelay(() =>
				{
					AudioController.PlayMusicPlaylist();
				}, 0.5f);
			}
			else
			{
				string[] randomBGMArray = { "bgm_main" };
				AudioController.SetMusicPlaylist(randomBGMArray);

				CoroutineManager.PerformWithDelay(() =>
				{
					AudioController.PlayMusicPlaylist();
				}, 0.5f);
			}
		}

		// When remote settings arrive, the event end value and drop chance are read. A default
		// chance of 0 means the 1 to 100 roll in Cell_SOM never succeeds.
		RemoteSettings.Updated += HandleRemoteUpdate;
	}

	private void HandleRemoteUpdate()
	{
		GameManager.Get().christmasEvent = RemoteSettings.GetString("CHRISTMAS_EVENT", "2017.12.26");
		GameManager.Get().CHRISTMASTOMB_PROBABILITY = RemoteSettings.GetInt("CHRISTMAS_PROBABILITY", 0);
	}

	/// <summary>
	/// The retry happens through the popup callback, not through nested calls on the stack.
	/// </summary>
	private void CheckNetwork()
	{
		if (Application.internetReachability == NetworkReachability.NotReachable)
		{
			// 네트워크 연결 없음.
			label_loading.text = Localization.Get("S00203");
			var popup = GameManager.Get().ShowPopup("Popup_Confirm") as Popup_Confirm;
			popup.label_text.text = Localization.Get("S00203");
			popup.Insert_callback((result) => {
				CheckNetwork();
			});
		}
		else
		{
			ServerToInit();
		}
	}

	// Update is called once per frame
	void Update()
	{
	}

	/// <summary>
	/// Sends an empty INIT request. The reply comes back to HandleEvent as INIT_RESULT.
	/// </summary>
	private void ServerToInit()
	{

		// 서버 상태 확인
		som.Packet packet = new som.Packet();
		som.Init init = new som.Init();
		packet.type = som.Packet.Type.INIT;
		Utility.AppendValue(packet, init);
		HttpConnection.Get().SendPacket(packet);

		label_loading.text = Localization.Get("202");
	}

	private void CheckLanguage()
	{
		// A makesom of 0 is treated as a first run, and the language comes from the system
		// setting. Other system languages leave both Language and Localization unchanged. Later
		// runs map the stored value: 0 Korean, 1 English, 2 Thai, 3 Japanese.
		if(GameManager.Get().tplayer.makesom == 0)
		{
			if(Application.systemLanguage == SystemLanguage.Korean)
			{
				GameManager.Get().tplayer.Language = 0;
				Localization.language = "Korean";
			}
			else if(Application.systemLanguage == SystemLanguage.English)
			{
				GameManager.Get().tplayer.Language = 1;
				Localization.language = "English";
			}
			else if(Application.systemLanguage == SystemLanguage.Thai)
			{
				GameManager.Get().tplayer.Language = 2;
				Localization.language = "Thai";
			}
			else if(Application.systemLanguage == SystemLanguage.Japanese)
			{
				GameManager.Get().tplayer.Language = 3;
				Localization.language = "Japanese";
			}
		}
		else
		{
			if(GameManager.Get().tplayer.Language == 0)
			{
				Localization.language = "Korean";
			}
			else if(GameManager.Get().tplayer.Language == 1)
			{
				Localization.language = "English";
			}
			else if(GameManager.Get().tplayer.Language == 2)
			{
				Localization.language = "Thai";
			}
			else if(GameManager.Get().tplayer.Language == 3)
			{
				Localization.language = "Japanese";
			}
		}
	}

	public override void HandleEvent(GameEvent e)
	{
		if (e.type == GameEventType.MESSAGE)
		{
			som.Packet packet = e.args[0] as som.Packet;

			if(packet.type == som.Packet.Type.INIT_RESULT)
			{
				// init 완료
				som.InitResult initResult = Utility.GetExtensible<som.InitResult>(packet);

				// SERVICE goes straight to login. APPROVAL and UNKWNOWN have no branch here, so
				// the scene stays on its loading text.
				if(initResult.common.status == (int)GAME_STATUS.SERVICE)
				{
					// 정상
					StartCoroutine(LoginProcess());
				}
				else if(initResult.common.status == (int)GAME_STATUS.MAINTENANCE)
				{
					// 점검중
					var popup = GameManager.Get().ShowPopup("Popup_Confirm") as Popup_Confirm;
					popup.label_text.text = Localization.Get("S00201");
					popup.Insert_callback((result) => {
						Application.Quit();
					});
				}
				else if(initResult.common.status == (int)GAME_STATUS.UPDATE)
				{
					// 최신버전 필요
					string linkUrl =  initResult.common.androidLink;
					// Only a positive latest version is acted on. If it is above the local
					// version, as converted by Utility.GetVersionInt, the player must update: the
					// confirm button opens the link and quits. Otherwise login continues.
					long latest = initResult.common.latestAndroidVersion;
					if(latest > 0)
					{
						if(latest > Utility.GetVersionInt(Application.version))
						{
							//minus => 강제 업데이트
							var popup = GameManager.Get().ShowPopup("Popup_Confirm") as Popup_Confirm;
							popup.label_text.text = Localization.Get("S00200");
							popup.Insert_callback((result) => {
								// link 
								Application.OpenURL(linkUrl);
								Application.Quit();
							});
						}
						else
						{
							// plus => 선택 업데이트
							StartCoroutine(LoginProcess());
						}
					}
				}
			}
			else if(packet.type == som.Packet.Type.LOGIN_RESULT)
			{
				// 로그인 결과
				som.LoginResult login = Utility.GetExtensible<som.LoginResult>(packet);
				if(login.status == som.STATUS.SUCCESS)
				{
					label_loading.text = "데이터를 로드하고 있습니다.";

					// 정보 셋팅
					GameManager.Get().tplayer.SetADInfo(login.ad);
					GameManager.Get().tplayer.SetAdventureInfo(login.adventure);
					GameManager.Get().tplayer.SetBasketInfo(login.basket);
					GameManager.Get().tplayer.SetPlayerInfo(login.player);
					GameManager.Get().tplayer.SetShopInfo(login.shop);

					bool neddSave = false;
					// An empty stored platform ID means this is the first login on the device. In
					// that case user data is loaded and a full save is scheduled. Otherwise only
					// event data is loaded.
					String platformid = PlayerPrefs.GetString("USER_PLATFORMID", string.Empty);
					if(platformid.Length == 0)
					{
						neddSave = true;
						GameManager.Get().Load_UserData();
					}
					else
					{
						GameManager.Get().Load_EventData();
					}

					// The server's ID replaces the stored one. On the next launch the other branch
					// runs and LoginProcess sends this ID.
					PlayerPrefs.SetString("USER_PLATFORMID", login.player.platformID);

					// A player who has never made a som starts the tutorial at step 0. Anyone else
					// is set to 10.
					if(GameManager.Get().tplayer.totalmadesom == 0)
					{
						GameManager.Get().tplayer.tutorial = 0;
					}
					else
					{
						GameManager.Get().tplayer.tutorial = 10;
					}

					// 서버에서 유저 정보가 없으니 true 아니면 그대로 넘어가는 경우
					if (neddSave)
					{
						// Pushes all four info blocks for a first-time player before the scene
						// change.
						GameManager.Get().tplayer.SaveAdventureInfo();
						GameManager.Get().tplayer.SaveShopInfo();
						GameManager.Get().tplayer.SaveGameInfo();
						GameManager.Get().tplayer.SaveAdInfo();
					}

					SceneManager.LoadScene("Scene_Tree");
				}
				else if(login.status == som.STATUS.NEW_VERSION_REQUIRED)
				{
					//새 버전 필요
					var popup = GameManager.Get().ShowPopup("Popup_Confirm") as Popup_Confirm;
					// A new-version requirement, an app under review, and any other status each
					// show a message whose confirm button quits.
					popup.label_text.text = Localization.Get("S00199");
					popup.Insert_callback((result) => {
						Application.Quit();
					});

				}
				else if(login.status == som.STATUS.LOCKED)
				{
					// 심사중
					var popup = GameManager.Get().ShowPopup("Popup_Confirm") as Popup_Confirm;
					popup.label_text.text = Localization.Get("S00198");
					popup.Insert_callback((result) => {
						Application.Quit();
					});
				}
				else
				{
					//오류
					var popup = GameManager.Get().ShowPopup("Popup_Confirm") as Popup_Confirm;
					popup.label_text.text = Localization.Get("S00197");
					popup.Insert_callback((result) => {
						Application.Quit();
					});
				}
			}
		}
	}

	/// <summary>
	/// Does all its work before the single yield. Language 0 maps to Korean, 1 to English, 3 to
	/// Japanese and 2 to Thai. Any other value leaves the packet's default language code.
	/// </summary>
	IEnumerator LoginProcess()
	{
		som.Packet packet = new som.Packet();
		som.Login login = new som.Login();

		packet.type = som.Packet.Type.LOGIN;
		login.clientOS = som.OS_TYPE.OS_ANDROID;
		login.deviceUID = SystemInfo.deviceUniqueIdentifier;

		if(GameManager.Get().tplayer.Language == 0)
		{
			login.languageCode = som.LANGUAGE_CODE.LC_KOREAN;
		}
		else if(GameManager.Get().tplayer.Language == 1)
		{
			login.languageCode = som.LANGUAGE_CODE.LC_ENGLISH;
		}
		else if(GameManager.Get().tplayer.Language == 3)
		{
			login.languageCode = som.LANGUAGE_CODE.LC_JAPANESE;
		}
		else if(GameManager.Get().tplayer.Language == 2)
		{
			login.languageCode = som.LANGUAGE_CODE.LC_THAI;
		}

		string id = PlayerPrefs.GetString("USER_PLATFORMID", string.Empty);

		if(id.Length > 0)
		{
			login.platformID = id;
		}
		else
		{
			// With no stored ID, an empty platform ID is sent.
			login.platformID = string.Empty;
		}

		Utility.AppendValue(packet, login);
		HttpConnection.Get().SendPacket(packet);

		label_loading.text = "로그인을 진행중입니다.";

		yield return null;
	}

	/// <summary>
	/// Cycles the loading dots for 1.3 s. For example, dTime 0.25 gives (int)2.5 = 2, and 2 % 4
	/// selects "Loading.". It then applies the same language choice as CheckLanguage, shows the
	/// ready text for 0.5 s and loads Scene_Tree.
	/// </summary>
	IEnumerator Action_Loading()
	{
		float dTime = 0f;
		while(dTime < 1.3f)
		{
			dTime += Time.deltaTime;
			if(((int)(dTime * 10f)) % 4 == 0)
			{
				label_loading.text = "Loading...";
			}
			else if(((int)(dTime * 10f)) % 4 == 1)
			{
				label_loading.text = "Loading";
			}
			else if(((int)(dTime * 10f)) % 4 == 2)
			{
				label_loading.text = "Loading.";
			}
			else
			{
				label_loading.text = "Loading..";
			}

			yield return new WaitForSeconds(0.05f);
		}

		if(GameManager.Get().tplayer.makesom == 0)
		{
			if(Application.systemLanguage == SystemLanguage.Korean)
			{
				GameManager.Get().tplayer.Language = 0;
				Localization.language = "Korean";
			}
			else if(Application.systemLanguage == SystemLanguage.English)
			{
				GameManager.Get().tplayer.Language = 1;
				Localization.language = "English";
			}
			else if(Application.systemLanguage == SystemLanguage.Thai)
			{
				GameManager.Get().tplayer.Language = 2;
				Localization.language = "Thai";
			}
			else if(Application.systemLanguage == SystemLanguage.Japanese)
			{
				GameManager.Get().tplayer.Language = 3;
				Localization.language = "Japanese";
			}
		}
		else
		{
			if(GameManager.Get().tplayer.Language == 0)
			{
				Localization.language = "Korean";
			}
			else if(GameManager.Get().tplayer.Language == 1)
			{
				Localization.language = "English";
			}
			else if(GameManager.Get().tplayer.Language == 2)
			{
				Localization.language = "Thai";
			}
			else if(GameManager.Get().tplayer.Language == 3)
			{
				Localization.language = "Japanese";
			}
		}

		label_loading.text = Localization.Get("S00143");
		yield return new WaitForSeconds(0.5f);

		SceneManager.LoadScene("Scene_Tree");
	}

	public void GotoTreeScene()
	{
	}
}
