/*
 * Shows a paged collection book of characters, eight per page, beside a detail pane for one
 * character. Start computes the page count from GameManager's somInfo, shows entry 1 and draws
 * page 1. The page buttons change current_page, and Refresh redraws the eight cells from the
 * player's unlock flags. The popup slides in from the left on Awake, and on close it slides out
 * and destroys itself.
 */
using UnityEngine;
using System.Collections.Generic;

public class Popup_Book : Popup_Base {

	public UISprite sprite_main_char;
	public UILabel  label_index;
	public UILabel  label_name;
	public UILabel  label_hp;
	public UILabel  label_poop_value;
	public UILabel  label_haveNum;
	public UILabel  label_note;
	public UILabel  label_page;
	int current_page = 0;
	int max_page = 0;
	public Cell_OneBook[] books = new Cell_OneBook[8];
	
	public void Awake()
	{
		TweenPosition p = TweenPosition.Begin(gameObject, 0.5f, Vector3.zero);
		p.from = new Vector3(-700, 0, 0);
		p.to = Vector3.zero;
		GameManager.Get ().AddListener(this);
	}

	// Use this for initialization
	void Start () {	
		sprite_main_char.spriteName = "1@256";
		current_page = 1;
		// For example, 17 entries give 2.125, which rounds up to 3 pages.
		float max = GameManager.Get().somInfo.Count / 8.0f;
		max_page = Mathf.CeilToInt (max);
		ShowDetailSom (1);
		Refresh ();
	}
	
	// Update is called once per frame
	void Update () {
		
	}

	void Refresh()
	{
		label_page.text = string.Format ("{0} of {1}", current_page, max_page);
		// Every cell is first reset to locked with char_value -1, so cells past the last entry on
		// the final page stay locked.
		foreach (Cell_OneBook book in books) {
			Utility.SetActive(book.sprite_som,false);
			book.obj_locked.SetActive(true);
			book.char_value = -1;
		}
		
		// Entries are numbered from 1: page 2 covers i = 9 to 16, placed into cells k = 0 to 7.
		for(int i=8*(current_page-1)+1,k=0;i <= GameManager.Get ().somInfo.Count && k < 8;i++,k++ ) {			
			// Entry 1 always shows as unlocked, whatever myBookInfo holds.
			if(GameManager.Get ().tplayer.myBookInfo[i] || i == 1) {	
				books[k].obj_locked.SetActive(false);
				Utility.SetActive(books[k].sprite_som,true);
				books[k].sprite_som.spriteName = string.Format ("{0}@256", i);
				books[k].char_value = i;
			} else {
				books[k].obj_locked.SetActive(true);
				Utility.SetActive(books[k].sprite_som,false);
			}
		}
	}
	
	public void ShowNextPage()
	{
		if(current_page < max_page) {
			AudioController.Play("se_base_btn");
			current_page++;
		} else {
			AudioController.Play("se_btn_error");
		}
		// Refresh runs even when the page did not change.
		Refresh ();

	}
	
	public void ShowPreviousPage()
	{
		if(current_page > 1) {
			AudioController.Play("se_base_btn");
			current_page--;
		} else {
			AudioController.Play("se_btn_error");
		}
		Refresh ();
	}

	public void ShowDetailSom(int _index)
	{
		sprite_main_char.spriteName = string.Format ("{0}@256", _index);
		Som_info info = GameManager.Get ().somInfo.Find(obj => obj.INDEX == _index);
		label_index.text = string.Format ("No.{0}", _index);
		label_name.text = Localization.Get(info.NAME,true);
		label_hp.text = info.HP.ToString();
		label_poop_value.text = string.Format ("{0}\n/{1}sec", info.IN_COIN.ToString(), info.IN_TIME.ToString());
		// The owned count is the number of basket entries whose char_value equals this index.
		List< OneBasketSom >haveSom = GameManager.Get().tplayer.BasketSom.FindAll(obj => obj.char_value == _index);
		label_haveNum.text = string.Format ("{0}", haveSom.Count);
		label_note.text = Localization.Get(info.DESC,true);
	}
	
	public void ClickClose()
	{	
		AudioController.Play("se_base_btn");
		
		TweenPosition p = TweenPosition.Begin(gameObject, 0.5f, new Vector3(-700, 0, 0));
		p.from = Vector3.zero;
		p.to = new Vector3(-700, 0, 0);
		p.onFinished.Add(new EventDelegate(this, "OnHideFinished"));
		
		// The callback fires at once, before the slide-out tween finishes and destroys the popup.
		if (callback != null) callback(0);
	}
	
	public void OnHideFinished()
	{
		Destroy (gameObject);
	}
}
