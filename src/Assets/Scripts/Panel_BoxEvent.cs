/*
 * Runs the event box panel, which offers a limited number of box openings with a six-hour wait
 * after each one. The panel stays visible only while the event data has openings left and its end
 * date has not passed. Start calls CheckEventData, which either hides the panel or calls
 * RefreshTime. RefreshTime works out the remaining wait from the stored last-open ticks and arms
 * the countdown that FixedUpdate runs down until the box can be opened. OpenBox spends one
 * opening, stamps the current time and refreshes, then rolls the wooden or fabric reward according
 * to the event data's isWoodenBox flag. Both rolls create basket items, mark them in the player's
 * book and show the results on the matching box object.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Analytics;

public class Panel_BoxEvent : MonoBehaviour
{
	public UILabel label_count;
	public UILabel label_timer;
	public GameObject obj_panel;
	public Animator eventBox_ani;
	public UILabel label_period;
	
	/// <summary>
	/// True while a countdown is running. FixedUpdate only ticks deltaEventTime while this is set,
	/// and clears it once the count reaches zero.
	/// </summary>
	bool waitForEvent = false;
	/// <summary>
	/// Gate for OpenBox. RefreshTime sets it when the cooldown has passed, and OpenBox clears it
	/// before doing anything else, so a repeated call cannot spend a second opening.
	/// </summary>
	bool canOpenEventBox = false;
	
	DateTime lastOpenTime = new DateTime();
	/// <summary>
	/// Seconds left until the box may be opened again. RefreshTime seeds it and each fixed step
	/// lowers it.
	/// </summary>
	double deltaEventTime = 0;
	
	public Box_Wooden boxWooden;
	public Box_Fabric boxFabric;
	
	void Start()
	{
		CheckEventData();
	}

	void FixedUpdate()
	{
		if(waitForEvent)
		{
			deltaEventTime -= Time.deltaTime;
			
			// From one hour up, only the hour count plus one is shown: 7500 s gives hour 2 and the
			// label "3hrs". Below an hour the label shows minutes and zero-padded seconds, so 125
			// s shows "2:05" and 42 s shows "0:42".
			int hour = (int)(deltaEventTime/3600);
			if ( hour > 0)
			{
				label_timer.text = string.Format("{0}hrs", hour+1);
			}
			else 
			{
				int min = (int)(deltaEventTime/60);
				int sec = (int)(deltaEventTime % 60);
				if(min > 0)
				{ 
					label_timer.text = string.Format("{0}:{1:00}", min, sec);
				}
				else
				{
					label_timer.text = string.Format("0:{0:00}", sec);
				}
			}
			
			// When the count runs out, RefreshTime rebuilds the state from the stored time, which
			// also switches the animator to the openable state.
			if(deltaEventTime <= 0)
			{
				waitForEvent = false;
				label_timer.text = "Open";
				canOpenEventBox = true;
				RefreshTime();
			}
		}
	}
	
	/// <summary>
	/// Hides the panel at once when no openings remain; otherwise the labels and timer come from
	/// RefreshTime.
	/// </summary>
	void CheckEventData()
	{
		if(GameManager.Get().myEventData.openCount > 0)
		{
			RefreshTime();
		}
		else
		{
			obj_panel.SetActive(false);
		}
	}
	
	/// <summary>
	/// Recomputes every shown value from GameManager's event data, so it can be called any number
	/// of times. The two early returns hide the panel and leave the countdown fields untouched.
	/// </summary>
	public void RefreshTime()
	{		
		if(GameManager.Get().myEventData.openCount == 0)
		{
			obj_panel.SetActive(false);
			return;
		}
		
		// The stored values are raw DateTime ticks, and both they and "now" are treated as local
		// time when compared.
		var now = UnbiasedTime.Instance.Now().ToLocalTime();
		
		var endEventDate = new DateTime(long.Parse(GameManager.Get().myEventData.EventEndDate));
		// The period label shows the day before EventEndDate; an end on the 10th shows the 9th.
		var lastEventDay = endEventDate.AddDays(-1);
		label_period.text = string.Format(Localization.Get("S00176", true), lastEventDay.Month, lastEventDay.Day);
		
		// event end
		if(long.Parse(GameManager.Get().myEventData.EventEndDate) < now.Ticks)
		{
			obj_panel.SetActive(false);
			return;
		}
		
		// The cooldown runs six hours from the last opening. If the box was opened two hours ago,
		// span is 4 h = 14400 s and the countdown starts. If it was opened seven hours ago, span
		// is negative and the box can be opened.
		lastOpenTime = new DateTime(long.Parse(GameManager.Get().myEventData.lastOpenEventBoxTime));
		lastOpenTime = lastOpenTime.AddHours(6);
		TimeSpan span = lastOpenTime-now;
		
		if(span.TotalSeconds > 0)
		{
			waitForEvent = true;
			deltaEventTime = span.TotalSeconds;			
		}
		
		// fix time error
		if(span.TotalSeconds > 24*3600)
		{
			deltaEventTime = 24*3600;
			GameManager.Get().myEventData.lastOpenEventBoxTime = UnbiasedTime.Instance.Now().ToLocalTime().Ticks.ToString();
		}
		
		Utility.SetActive(label_timer, true);
		
		if(span.TotalSeconds < 0)
		{
			label_timer.text = "Open";
		}
		
		label_count.text = GameManager.Get().myEventData.openCount.ToString();
		// The animator's "show" value is 0 when the box can be opened and 1 while waiting.
		canOpenEventBox = span.TotalSeconds <= 0;
		if(canOpenEventBox)
		{
			eventBox_ani.SetInteger("show", 0);
		}
		else
		{
			eventBox_ani.SetInteger("show", 1);
		}
	}
	
	/// <summary>
	/// Order matters here. The count is lowered and the time stamped before RefreshTime runs, so
	/// the refresh starts the new six-hour wait and hides the panel if this was the last opening.
	/// The reward is rolled only after that.
	/// </summary>
	public void OpenBox()
	{
		if(canOpenEventBox)
		{
			canOpenEventBox = false;
			
			GameManager.Get().myEventData.openCount -= 1;
			GameManager.Get().myEventData.lastOpenEventBoxTime = UnbiasedTime.Instance.Now().ToLocalTime().Ticks.ToString();
			RefreshTime();
			
			if (GameManager.Get().myEventData.isWoodenBox)
			{
				OpenWoodenBox();			
			}
			else
			{
				OpenFebricBox();
			}
		}
	}
	
	/// <summary>
	/// Rolls three items, each drawn on its own from Random.Range(1, 101), which gives 1..100. The
	/// bands are 1-9 for type 8 (9%), 10-24 for type 7 (15%), 25-44 for type 6 (20%), 45-89 for
	/// type 5 (45%) and 90-100 for type 4 (11%).
	/// </summary>
	public void OpenFebricBox() // Fabric
	{
		AudioController.Play("se_base_btn");
		AudioController.Play("se_chest_open");
		
		// Analytics
		string eventID = "EVENT_FEBRICBOX";
		var evtParams = new Dictionary<string, object>();
		evtParams.Add("AMOUNT", 1);
		Analytics.CustomEvent(eventID, evtParams);
		
		List<int> randomSom = new List<int>();
		List<OneBasketSom> somList = new List<OneBasketSom>();
		for(int i=0 ; i<3 ; ++i)
		{
			var rnd = UnityEngine.Random.Range(1, 101);
			if(rnd < 10)
			{
				OneBasketSom newSom = new OneBasketSom();
				newSom.MakeBasketSom(8, OneBasketSom.STATE.WORKING, true);
				// In Scene_Basket the item is held back in somList and added through
				// Scene_Basket.AddBasketSom when the box's callback runs, which also counts it in
				// totalmadesom. In any other scene it goes straight into the player's BasketSom
				// list.
				if(Application.loadedLevelName == "Scene_Basket")
				{
					somList.Add(newSom);
				}
				else
				{
					GameManager.Get().tplayer.BasketSom.Add(newSom);
				}
				// The book entry is marked at roll time, whatever the scene.
				GameManager.Get().tplayer.myBookInfo[8] = true;
				randomSom.Add(8);
			}
			else if(rnd < 25)
			{
				OneBasketSom newSom = new OneBasketSom();
				newSom.MakeBasketSom(7, OneBasketSom.STATE.WORKING, true);
				if(Application.loadedLevelName == "Scene_Basket")
				{
					somList.Add(newSom);
				}
				else
				{
					GameManager.Get().tplayer.BasketSom.Add(newSom);
				}
				GameManager.Get().tplayer.myBookInfo[7] = true;
				randomSom.Add(7);
			}
			else if(rnd < 45)
			{
				OneBasketSom newSom = new OneBasketSom();
				newSom.MakeBasketSom(6, OneBasketSom.STATE.WORKING, true);
				if(Application.loadedLevelName == "Scene_Basket")
				{
					somList.Add(newSom);
				}
				else
				{
					GameManager.Get().tplayer.BasketSom.Add(newSom);
				}
				GameManager.Get().tplayer.myBookInfo[6] = true;
				randomSom.Add(6);
			}
			else if(rnd < 90)
			{
				OneBasketSom newSom = new OneBasketSom();
				newSom.MakeBasketSom(5, OneBasketSom.STATE.WORKING, true);
				if(Application.loadedLevelName == "Scene_Basket")
				{
					somList.Add(newSom);
				}
				else
				{
					GameManager.Get().tplayer.BasketSom.Add(newSom);
				}
				GameManager.Get().tplayer.myBookInfo[5] = true;
				randomSom.Add(5);
			}
			else
			{
				OneBasketSom newSom = new OneBasketSom();
				newSom.MakeBasketSom(4, OneBasketSom.STATE.WORKING, true);
				if(Application.loadedLevelName == "Scene_Basket")
				{
					somList.Add(newSom);
				}
				else
				{
					GameManager.Get().tplayer.BasketSom.Add(newSom);
				}
				GameManager.Get().tplayer.myBookInfo[4] = true;
				randomSom.Add(4);
			}
		}
		
		// randomSom holds exactly three entries here, since the loop adds one per pass.
		boxFabric.sprite_som1.spriteName = string.Format("{0}@256", randomSom[0]);
		boxFabric.sprite_som2.spriteName = string.Format("{0}@256", randomSom[1]);
		boxFabric.sprite_som3.spriteName = string.Format("{0}@256", randomSom[2]);
		
		Utility.SetActive(boxFabric, true);
		// Outside Scene_Basket, somList is empty, so this callback adds nothing.
		boxFabric.Insert_callback(()=>{
			foreach(var som in somList)
			{
				Scene_Basket.Get().AddBasketSom(som);
				GameManager.Get().tplayer.totalmadesom+=1;
			}
		});
	}
	
	// ---------------------- Wooden
	
	public void OpenWoodenBox() // Wooden
	{				
		AudioController.Play("se_base_btn");
		AudioController.Play("se_chest_open");
		
		// Analytics
		string eventID = "EVENT_WOODENBOX";
		var evtParams = new Dictionary<string, object>();
		evtParams.Add("AMOUNT", 1);
		Analytics.CustomEvent(eventID, evtParams);
		
		List<int> randomSom = new List<int>();
		List<OneBasketSom> somList = new List<OneBasketSom>();
		// Rolls five items with these bands: 1-2 type 14 (2%), 3-7 type 13 (5%), 8-14 type 12
		// (7%), 15-29 type 11 (15%), 30-49 type 10 (20%), 50-89 type 9 (40%), 90-100 type 8 (11%).
		// Scene handling and book marking work as in the fabric roll.
		for(int i=0 ; i<5 ; ++i)
		{
			var rnd = UnityEngine.Random.Range(1, 101);
			if(rnd < 3)
			{
				OneBasketSom newSom = new OneBasketSom();
				newSom.MakeBasketSom(14, OneBasketSom.STATE.WORKING, true);
				if(Application.loadedLevelName == "Scene_Basket")
				{
					somList.Add(newSom);
				}
				else
				{
					GameManager.Get().tplayer.BasketSom.Add(newSom);
				}
				GameManager.Get().tplayer.myBookInfo[14] = true;
				randomSom.Add(14);
			}
			else if(rnd < 8)
			{
				OneBasketSom newSom = new OneBasketSom();
				newSom.MakeBasketSom(13, OneBasketSom.STATE.WORKING, true);
				if(Application.loadedLevelName == "Scene_Basket")
				{
					somList.Add(newSom);
				}
				else
				{
					GameManager.Get().tplayer.BasketSom.Add(newSom);
				}
				GameManager.Get().tplayer.myBookInfo[13] = true;
				randomSom.Add(13);
			}
			else if(rnd < 15)
			{
				OneBasketSom newSom = new OneBasketSom();
				newSom.MakeBasketSom(12, OneBasketSom.STATE.WORKING, true);
				if(Application.loadedLevelName == "Scene_Basket")
				{
					somList.Add(newSom);
				}
				else
				{
					GameManager.Get().tplayer.BasketSom.Add(newSom);
				}
				GameManager.Get().tplayer.myBookInfo[12] = true;
				randomSom.Add(12);
			}
			else if(rnd < 30)
			{
				OneBasketSom newSom = new OneBasketSom();
				newSom.MakeBasketSom(11, OneBasketSom.STATE.WORKING, true);
				if(Application.loadedLevelName == "Scene_Basket")
				{
					somList.Add(newSom);
				}
				else
				{
					GameManager.Get().tplayer.BasketSom.Add(newSom);
				}
				GameManager.Get().tplayer.myBookInfo[11] = true;
				randomSom.Add(11);
			}
			else if(rnd < 50)
			{
				OneBasketSom newSom = new OneBasketSom();
				newSom.MakeBasketSom(10, OneBasketSom.STATE.WORKING, true);
				if(Application.loadedLevelName == "Scene_Basket")
				{
					somList.Add(newSom);
				}
				else
				{
					GameManager.Get().tplayer.BasketSom.Add(newSom);
				}
				GameManager.Get().tplayer.myBookInfo[10] = true;
				randomSom.Add(10);
			}
			else if(rnd < 90)
			{
				OneBasketSom newSom = new OneBasketSom();
				newSom.MakeBasketSom(9, OneBasketSom.STATE.WORKING, true);
				if(Application.loadedLevelName == "Scene_Basket")
				{
					somList.Add(newSom);
				}
				else
				{
					GameManager.Get().tplayer.BasketSom.Add(newSom);
				}
				GameManager.Get().tplayer.myBookInfo[9] = true;
				randomSom.Add(9);
			}
			else
			{
				OneBasketSom newSom = new OneBasketSom();
				newSom.MakeBasketSom(8, OneBasketSom.STATE.WORKING, true);
				if(Application.loadedLevelName == "Scene_Basket")
				{
					somList.Add(newSom);
				}
				else
				{
					GameManager.Get().tplayer.BasketSom.Add(newSom);
				}
				GameManager.Get().tplayer.myBookInfo[8] = true;
				randomSom.Add(8);
			}
		}
		
		// The five sprites read indexes 0..4, one per pass of the loop.
		boxWooden.sprite_som1.spriteName = string.Format("{0}@256", randomSom[0]);
		boxWooden.sprite_som2.spriteName = string.Format("{0}@256", randomSom[1]);
		boxWooden.sprite_som3.spriteName = string.Format("{0}@256", randomSom[2]);
		boxWooden.sprite_som4.spriteName = string.Format("{0}@256", randomSom[3]);
		boxWooden.sprite_som5.spriteName = string.Format("{0}@256", randomSom[4]);
		
		Utility.SetActive(boxWooden, true);
		boxWooden.Insert_callback(()=>{
			foreach(var som in somList)
			{
				Scene_Basket.Get().AddBasketSom(som);
				GameManager.Get().tplayer.totalmadesom += 1;	
			}
		});
	}
}
