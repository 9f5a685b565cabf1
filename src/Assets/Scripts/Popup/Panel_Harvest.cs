/*
 * Drives the harvest-upgrade shop panel. Refresh fills six upgrade cells from the player's stat
 * levels and the shop table, FixedUpdate shows and counts down two timed nutrient items, and
 * BuyProduct handles a purchase named by a button string. Each stat cell reads the table row for
 * its current level and the row for level+1, and a missing next row is shown as maxed. Each
 * successful purchase spends from GameManager.Get().tplayer, saves shop info, sets parent.isUpdate
 * and logs an analytics event, and then Refresh redraws the cells. The nutrient timers are stored
 * as tick strings on GameManager and run ten minutes from purchase.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using DG.Tweening;
using UnityEngine.Analytics;

public class Panel_Harvest : Shop_Base {

	// Use this for initialization
	void Start () {
		Refresh();
	}

	public Popup_shop parent;
	public GameObject   obj_nutrientBuy;
	public GameObject   obj_apply;
	public	UILabel		label_ApplyTime;
	public UILabel    label_nutrientDesc;
	public GameObject   obj_nutrientX4Buy;
	public GameObject   obj_applyX4;
	public	UILabel		label_ApplyTimeX4;
	public UILabel    label_nutrientX4Desc;
	/// <summary>
	/// Refresh maps slots 0 to 5, in order, to MAKESOM, AUTOMERGE, TREELEVEL, BASKETCAP, POOPSPEED
	/// and POOPOFFTIME, so the scene's cells must be assigned in that order.
	/// </summary>
	public Cell_Shop_OneItem[] items = new Cell_Shop_OneItem[6];
	void FixedUpdate()
	{
		// lastNutrientTime holds the purchase moment as DateTime ticks in a string, written by
		// BuyProduct.
		DateTime nutrientEnd = new DateTime (long.Parse (GameManager.Get ().lastNutrientTime));
		// Now is converted to local time because the purchase ticks were also taken from local
		// time, so the subtraction compares like with like.
		DateTime now = UnbiasedTime.Instance.Now().ToLocalTime();

		double leftTime = 0;
		// The effect lasts ten minutes. If it was bought at 12:00:00 and checked at 12:07:30, span
		// is 150 seconds.
		nutrientEnd = nutrientEnd.AddMinutes (10);
		TimeSpan span = nutrientEnd - now;
		if(span.TotalSeconds > 0)
		{
			leftTime = span.TotalSeconds;
		}		

		// While the timer runs, the apply panel with its countdown replaces the buy button. Once
		// span turns negative, the buy button returns.
		obj_nutrientBuy.SetActive (span.TotalSeconds < 0);
		obj_apply.SetActive (span.TotalSeconds > 0);

		if (leftTime > 0) {
			leftTime -= Time.deltaTime;
			// For example, 150.4 seconds left gives minutes 2 and seconds 30, shown as 2:30. 45
			// seconds left gives 0:45.
			int minutes = (int)(leftTime / 60);
			int seconds = (int)(leftTime % 60);		

			if(minutes > 0)
				label_ApplyTime.text = string.Format (minutes + ":{0:00}", seconds);
			else
				label_ApplyTime.text = string.Format ("0:{0:00}", seconds);
		}
		
		// The same countdown runs for the second nutrient item, with its own stored ticks and its
		// own buy and apply objects.
		DateTime nutrientX4End = new DateTime (long.Parse (GameManager.Get ().lastNutrientX4Time));
		double leftTimeX4 = 0;
		nutrientX4End = nutrientX4End.AddMinutes (10);
		TimeSpan spanX4 = nutrientX4End - now;
		if(spanX4.TotalSeconds > 0)
		{
			leftTimeX4 = spanX4.TotalSeconds;
		}		
		
		obj_nutrientX4Buy.SetActive (spanX4.TotalSeconds < 0);
		obj_applyX4.SetActive (spanX4.TotalSeconds > 0);
		
		if (leftTimeX4 > 0) {
			leftTimeX4 -= Time.deltaTime;
			int minutes = (int)(leftTimeX4 / 60);
			int seconds = (int)(leftTimeX4 % 60);		
			
			if(minutes > 0)
				label_ApplyTimeX4.text = string.Format (minutes + ":{0:00}", seconds);
			else
				label_ApplyTimeX4.text = string.Format ("0:{0:00}", seconds);
		}
	}

	/// <summary>
	/// Redraws every upgrade cell from the player's current levels, then fills both nutrient
	/// descriptions. BuyProduct calls it after every purchase attempt.
	/// </summary>
	public void Refresh()
	{		
		for (int i = 0; i < items.Length; i++) {
			Shop_info current = null;
			Shop_info next = null;
			// Each slot reads the shop row for the owned level and the row one level higher for
			// the same stat key.
			if(i == 0)
			{
				current = GetShopInfo("MAKESOM",GameManager.Get().tplayer.makesom);
				next = GetShopInfo("MAKESOM",GameManager.Get().tplayer.makesom+1);
			}
			else if(i == 1)
			{
				current = GetShopInfo("AUTOMERGE",GameManager.Get().tplayer.automerge);
				next = GetShopInfo("AUTOMERGE",GameManager.Get().tplayer.automerge+1);
			}
			else if(i == 2)
			{
				current = GetShopInfo("TREELEVEL",GameManager.Get().tplayer.treelevel);
				next = GetShopInfo("TREELEVEL",GameManager.Get().tplayer.treelevel+1);
			}
			else if(i == 3)
			{
				current = GetShopInfo("BASKETCAP",GameManager.Get().tplayer.basketcap);
				next = GetShopInfo("BASKETCAP",GameManager.Get().tplayer.basketcap+1);
			}
			else if(i == 4)
			{
				current = GetShopInfo("POOPSPEED",GameManager.Get().tplayer.poopspeed);
				next = GetShopInfo("POOPSPEED",GameManager.Get().tplayer.poopspeed+1);
			}
			else if(i == 5)
			{
				current = GetShopInfo("POOPOFFTIME",GameManager.Get().tplayer.poopofftime);
				next = GetShopInfo("POOPOFFTIME",GameManager.Get().tplayer.poopofftime+1);
			}

			// A row for level+1 means another upgrade exists. The cell shows the buy button,
			// describes the change from the current value to the next, and is priced from the next
			// row.
			if(next!= null)
			{
				items[i].obj_button.SetActive(true);
				items[i].obj_max.SetActive(false);
				// The cell's GameObject tag picks the localized format. Tags other than these four
				// leave label_desc unchanged.
				if(items[i].gameObject.tag=="time")
				{	
					items[i].label_desc.text = string.Format(Localization.Get("S00138",true),current.VALUE,next.VALUE );
				}
				else if(items[i].gameObject.tag=="amount")
				{
					items[i].label_desc.text = string.Format(Localization.Get("S00137",true),current.VALUE,next.VALUE );
				}
				else if(items[i].gameObject.tag == "percent")
				{
					// Percent values are stored as fractions, so a VALUE of 0.25 displays as 25.
					items[i].label_desc.text = string.Format(Localization.Get("S00140",true),current.VALUE*100,next.VALUE*100 );
				}
				else if(items[i].gameObject.tag == "minuate")
				{
					items[i].label_desc.text = string.Format(Localization.Get("S00139",true),current.VALUE,next.VALUE);
				}
				
				items[i].label_effect.text = string.Format("Level {0}",current.LEVEL);
				// PRICE is a numeric string. It is parsed as ulong here for ShortMoney, while
				// BuyProduct parses the same field as long.
				items[i].label_price.text = string.Format("{0}",Utility.ShortMoney(ulong.Parse(next.PRICE)));
				
				// The cell keeps the key and level of the upgrade it would buy, not of the one
				// already owned.
				items[i].shop_key = next.KEY;
				items[i].level = next.LEVEL;
			}
			else
			{
				// With no next row the stat is at its top level, so the button is hidden, the max
				// marker is shown, and only the current value is described.
				items[i].obj_button.SetActive(false);
				items[i].obj_max.SetActive(true);
				if(items[i].gameObject.tag=="time")
				{	
					items[i].label_desc.text = string.Format(Localization.Get("S00148",true),current.VALUE );
				}
				else if(items[i].gameObject.tag=="amount")
				{
					items[i].label_desc.text = string.Format(Localization.Get("S00147",true),current.VALUE );
				}
				else if(items[i].gameObject.tag == "percent")
				{
					items[i].label_desc.text = string.Format(Localization.Get("S00150",true),current.VALUE*100 );
				}
				else if(items[i].gameObject.tag == "minuate")
				{
					items[i].label_desc.text = string.Format(Localization.Get("S00149",true),current.VALUE);
				}
			}
		}
		
		// Both nutrient descriptions share one localized string. The 10 matches the ten-minute
		// duration used in FixedUpdate and BuyProduct, and only the second argument differs.
		label_nutrientDesc.text = string.Format (Localization.Get ("S00172", true), 10, 2);
		label_nutrientX4Desc.text = string.Format (Localization.Get ("S00172", true), 10, 3);
	}

	/// <summary>
	/// Each stat branch looks up the level+1 row and pays in gold when UNIT is "GOLD" or in leaves
	/// otherwise. On success it raises the level by one, saves, and logs the new level; when funds
	/// are short only the error sound plays. An unmatched string changes nothing but still reaches
	/// the final Refresh.
	/// </summary>
	public void BuyProduct(string _str)
	{
		// Balances are read once up front. Each branch spends at most once, so this snapshot stays
		// valid for the affordability check.
		long iMyGold = GameManager.Get().tplayer.MyGold;
		long iMyLeaf = GameManager.Get().tplayer.MyLeaf;
		if (_str == "FasterSom") 
		{
			// The price comes from the level being bought: at makesom 3, the row for level 4 is
			// charged.
			Shop_info info = GetShopInfo("MAKESOM", GameManager.Get().tplayer.makesom+1);
			long price = long.Parse(info.PRICE);

			long my = info.UNIT == "GOLD" ? iMyGold:iMyLeaf;
			if(price <= my)
			{				
				if(info.UNIT == "GOLD")
					GameManager.Get().tplayer.SubGold(price);
				else
					GameManager.Get().tplayer.SubLeaf(price);

				AudioController.Play ("se_upgrade");
				// Raising the level before Refresh makes the cell move on to the following tier.
				GameManager.Get().tplayer.makesom++;
				// parent.isUpdate tells the owning shop popup that balances or levels changed.
				parent.isUpdate = true;
				GameManager.Get().tplayer.SaveShopInfo();
				
				Dictionary<string, object> logEvent = new Dictionary<string, object> ();
				logEvent.Add ("LEVEL", GameManager.Get().tplayer.makesom);
				Analytics.CustomEvent (_str, logEvent);
			}
			else {
				AudioController.Play ("se_btn_error");
			}
		} 
		else if (_str == "AutoMerge") 
		{
			Shop_info info = GetShopInfo("AUTOMERGE", GameManager.Get().tplayer.automerge+1);
			long price = long.Parse(info.PRICE);
			
			long my = info.UNIT == "GOLD" ? iMyGold:iMyLeaf;
			if(price <= my)
			{		
				if(info.UNIT == "GOLD")
					GameManager.Get().tplayer.SubGold(price);
				else
					GameManager.Get().tplayer.SubLeaf(price);

				AudioController.Play ("se_upgrade");
				GameManager.Get().tplayer.automerge++;
				parent.isUpdate = true;
				GameManager.Get().tplayer.SaveShopInfo();
				
				Dictionary<string, object> logEvent = new Dictionary<string, object> ();
				logEvent.Add ("LEVEL", GameManager.Get().tplayer.automerge);
				Analytics.CustomEvent (_str, logEvent);
			}
			else {
				AudioController.Play ("se_btn_error");
			}
		}
		else if (_str == "GrowTree") 
		{
			Shop_info info = GetShopInfo("TREELEVEL", GameManager.Get().tplayer.treelevel+1);
			long price = long.Parse(info.PRICE);
			
			long my = info.UNIT == "GOLD" ? iMyGold:iMyLeaf;
			if(price <= my)
			{		
				if(info.UNIT == "GOLD")
					GameManager.Get().tplayer.SubGold(price);
				else
					GameManager.Get().tplayer.SubLeaf(price);

				AudioController.Play ("se_upgrade");
				GameManager.Get().tplayer.treelevel++;
				// The tree's visuals upgrade at once only when the tree scene is loaded.
				// Elsewhere, only the saved level changes.
				if(Application.loadedLevelName == "Scene_Tree")
				{
					Scene_Tree.Get().UpGradeTree();
				}
				parent.isUpdate = true;
				GameManager.Get().tplayer.SaveShopInfo();
				
				Dictionary<string, object> logEvent = new Dictionary<string, object> ();
				logEvent.Add ("LEVEL", GameManager.Get().tplayer.treelevel);
				Analytics.CustomEvent (_str, logEvent);
			}
			else {
				AudioController.Play ("se_btn_error");
			}
		} 
		else if (_str == "BasketCapacity") 
		{
			Shop_info info = GetShopInfo("BASKETCAP", GameManager.Get().tplayer.basketcap+1);
			long price = long.Parse(info.PRICE);
			
			long my = info.UNIT == "GOLD" ? iMyGold:iMyLeaf;
			if(price <= my)
			{		
				if(info.UNIT == "GOLD")
					GameManager.Get().tplayer.SubGold(price);
				else
					GameManager.Get().tplayer.SubLeaf(price);

				AudioController.Play ("se_upgrade");
				GameManager.Get().tplayer.basketcap++;
				parent.isUpdate = true;
				GameManager.Get().tplayer.SaveShopInfo();
				
				Dictionary<string, object> logEvent = new Dictionary<string, object> ();
				logEvent.Add ("LEVEL", GameManager.Get().tplayer.basketcap);
				Analytics.CustomEvent (_str, logEvent);
			}
			else {
				AudioController.Play ("se_btn_error");
			}
		} 
		else if (_str == "FasterGold") 
		{
			Shop_info info = GetShopInfo("POOPSPEED", GameManager.Get().tplayer.poopspeed+1);
			long price = long.Parse(info.PRICE);
			
			long my = info.UNIT == "GOLD" ? iMyGold:iMyLeaf;
			if(price <= my)
			{		
				if(info.UNIT == "GOLD")
					GameManager.Get().tplayer.SubGold(price);
				else
					GameManager.Get().tplayer.SubLeaf(price);

				AudioController.Play ("se_upgrade");
				GameManager.Get().tplayer.poopspeed++;
				parent.isUpdate = true;
				GameManager.Get().tplayer.SaveShopInfo();
				
				Dictionary<string, object> logEvent = new Dictionary<string, object> ();
				logEvent.Add ("LEVEL", GameManager.Get().tplayer.poopspeed);
				Analytics.CustomEvent (_str, logEvent);
			}
			else {
				AudioController.Play ("se_btn_error");
			}
		} 
		else if (_str == "AutoGold") 
		{
			Shop_info info = GetShopInfo("POOPOFFTIME", GameManager.Get().tplayer.poopofftime+1);
			long price = long.Parse(info.PRICE);
			
			long my = info.UNIT == "GOLD" ? iMyGold:iMyLeaf;
			if(price <= my)
			{		
				if(info.UNIT == "GOLD")
					GameManager.Get().tplayer.SubGold(price);
				else
					GameManager.Get().tplayer.SubLeaf(price);

				AudioController.Play ("se_upgrade");
				GameManager.Get().tplayer.poopofftime++;
				parent.isUpdate = true;
				GameManager.Get().tplayer.SaveShopInfo();
				
				Dictionary<string, object> logEvent = new Dictionary<string, object> ();
				logEvent.Add ("LEVEL", GameManager.Get().tplayer.poopofftime);
				Analytics.CustomEvent (_str, logEvent);
			}
			else {
				AudioController.Play ("se_btn_error");
			}
		} 
		else if (_str == "Nutrient")  //아이템 구입 버튼
		{
			// The two nutrient items exclude each other. While the other item's ten minutes are
			// running, this purchase is refused with the error sound.
			DateTime nutrientX4End = new DateTime (long.Parse (GameManager.Get ().lastNutrientX4Time));
			DateTime now = UnbiasedTime.Instance.Now().ToLocalTime();
			
			nutrientX4End = nutrientX4End.AddMinutes (10);
			TimeSpan span = nutrientX4End - now;
			if(span.TotalSeconds > 0)
			{
				AudioController.Play ("se_btn_error");
				// The early return skips the Refresh at the end of the method.
				return;
			}		
			
			// This item has a fixed price of 1 leaf and does not use the shop table.
			long price = 1;
			if(price <= iMyLeaf)
			{		
				GameManager.Get().tplayer.SubLeaf(price);

				// Storing local-time ticks on GameManager and in PlayerPrefs under NUTRIENT starts
				// the ten-minute window that FixedUpdate counts down.
				GameManager.Get().lastNutrientTime = UnbiasedTime.Instance.Now().ToLocalTime().Ticks.ToString();
				PlayerPrefs.SetString ("NUTRIENT", GameManager.Get ().lastNutrientTime);
				
				AudioController.Play ("se_upgrade");
				parent.isUpdate = true;
				GameManager.Get().tplayer.SaveShopInfo();
				
				Dictionary<string, object> logEvent = new Dictionary<string, object> ();
				logEvent.Add ("LEVEL", 1);
				Analytics.CustomEvent (_str, logEvent);
			}
			else {
				AudioController.Play ("se_btn_error");
			}
		}
		else if (_str == "NutrientX4")  //아이템 구입 버튼
		{
			DateTime nutrientEnd = new DateTime (long.Parse (GameManager.Get ().lastNutrientTime));
			DateTime now = UnbiasedTime.Instance.Now().ToLocalTime();
			
			nutrientEnd = nutrientEnd.AddMinutes (10);
			TimeSpan span = nutrientEnd - now;
			if(span.TotalSeconds > 0)
			{
				AudioController.Play ("se_btn_error");
				return;
			}		
			
			// This item costs 5 leaves. Otherwise it mirrors the Nutrient branch with the roles of
			// the two timers swapped.
			long price = 5;
			if(price <= iMyLeaf)
			{		
				GameManager.Get().tplayer.SubLeaf(price);

				GameManager.Get().lastNutrientX4Time = UnbiasedTime.Instance.Now().ToLocalTime().Ticks.ToString();
				PlayerPrefs.SetString ("NUTRIENTX4", GameManager.Get ().lastNutrientX4Time);
				
				AudioController.Play ("se_upgrade");
				parent.isUpdate = true;
				GameManager.Get().tplayer.SaveShopInfo();
				
				Dictionary<string, object> logEvent = new Dictionary<string, object> ();
				logEvent.Add ("LEVEL", 1);
				Analytics.CustomEvent (_str, logEvent);
			}
			else {
				AudioController.Play ("se_btn_error");
			}
			
		}

		// Every outcome that reaches this point redraws the cells, so the shown levels, prices and
		// max markers match the player's state.
		Refresh ();
	}
}
