/*
 * A pre-run shop popup where the player toggles three start items, paying gold to select one and
 * getting it refunded on deselect, with matching flags set on Scene_Explore. Awake records each
 * panel's rest position, moves the panels offscreen and hides them. PrePareProduct then slides
 * them in with staggered DOTween moves, and CloseProduct slides them out and hides them. Prices
 * come from tiers of mySom.char_value, set once in Start. An item's selected state lives only in
 * its content object's local y: 0 means unselected, any other value means selected.
 */
using UnityEngine;
using DG.Tweening;

public class Popup_StartItem : MonoBehaviour {
	public UILabel label_gold;
	public UILabel label_leaf;

	[HideInInspector]
	public long price_product1;
	[HideInInspector]
	public long price_product2;
	[HideInInspector]
	public long price_product3;

	public UILabel label_price1;
	public UILabel label_price2;
	public UILabel label_price3;

	public GameObject obj_asset;
	public GameObject obj_product1;
	public GameObject obj_product2;
	public GameObject obj_product3;

	public GameObject obj_content1;
	public GameObject obj_content2;
	public GameObject obj_content3;

	/// <summary>
	/// Rest positions captured in Awake before the offsets are applied. The asset panel keeps its x
	/// and the product panels keep their y, matching the axes PrePareProduct tweens.
	/// </summary>
	float p_asset;
	float p_product1;
	float p_product2;
	float p_product3;

	public GameObject obj_onclick1;
	public GameObject obj_onclick2;
	public GameObject obj_onclick3;
	public GameObject obj_default1;
	public GameObject obj_default2;
	public GameObject obj_default3;

	/// <summary>
	/// Set true when the last entry tween finishes and false at the start of CloseProduct.
	/// </summary>
	bool canBuy;

	void Awake(){
		p_asset = obj_asset.transform.localPosition.x;
		p_product1 = obj_product1.transform.localPosition.y;
		p_product2 = obj_product2.transform.localPosition.y;
		p_product3 = obj_product3.transform.localPosition.y;

		// The panels start 500 units left and 300 units down from rest, so PrePareProduct can
		// tween them back to the captured positions.
		obj_asset.transform.localPosition += Vector3.left * 500;
		obj_product1.transform.localPosition += Vector3.down * 300;
		obj_product2.transform.localPosition += Vector3.down * 300;
		obj_product3.transform.localPosition += Vector3.down * 300;

		obj_onclick1.SetActive(false);
		obj_onclick2.SetActive(false);
		obj_onclick3.SetActive(false);

		obj_asset.SetActive(false);
		obj_product1.SetActive(false);
		obj_product2.SetActive(false);
		obj_product3.SetActive(false);
	}
	
	void Start () {
		CheckProductPrice();
	}

	void FixedUpdate(){
		// Runs every physics step, so the balances shown follow gold spent or refunded by
		// ClickProduct.
		label_gold.text = Utility.BeautyMoney (GameManager.Get ().tplayer.MyGold);
		label_leaf.text = Utility.BeautyMoney (GameManager.Get ().tplayer.MyLeaf);
	}

	public void CheckProductPrice(){
		// Branches run from the lowest tier up, so the first matching bound wins. For example,
		// char_value 5 fails the <=3 test and passes <=6, giving prices 600, 1000 and 1500. Any
		// value above 27 takes the last branch, whose prices exceed the int range; this is why the
		// price fields are long.
		int temp_char = Scene_Explore.Get().mySom.char_value;
		
		if (temp_char <= 3) {
			price_product1 = 300;
			price_product2 = 500;
			price_product3 = 700;
		}
		else if(temp_char <= 6){
			price_product1 = 600;
			price_product2 = 1000;
			price_product3 = 1500;
		}
		else if(temp_char <= 9){
			price_product1 = 1200;
			price_product2 = 2000;
			price_product3 = 3000;
		}
		else if(temp_char <= 12){
			price_product1 = 6000;
			price_product2 = 10000;
			price_product3 = 15000;
		}
		else if(temp_char <= 15){
			price_product1 = 42000;
			price_product2 = 70000;
			price_product3 = 105000;
		}
		else if(temp_char <= 18){
			price_product1 = 378000;
			price_product2 = 630000;
			price_product3 = 945000;
		}
		else if(temp_char <= 21){
			price_product1 = 4200000;
			price_product2 = 7000000;
			price_product3 = 10400000;
		}
		else if(temp_char <= 24){
			price_product1 = 54600000;
			price_product2 = 91000000;
			price_product3 = 135200000;
		}
		else if(temp_char <= 27){
			price_product1 = 900000000;
			price_product2 = 1400000000;
			price_product3 = 2100000000;
		}
		else {
			price_product1 = 15300000000;
			price_product2 = 23800000000;
			price_product3 = 35700000000;
		}

		label_price1.text = Utility.BeautyMoney (price_product1);
		label_price2.text = Utility.BeautyMoney (price_product2);
		label_price3.text = Utility.BeautyMoney (price_product3);
	}

	public void PrePareProduct(){
		obj_asset.SetActive (true);
		obj_product1.SetActive(true);
		obj_product2.SetActive(true);
		obj_product3.SetActive(true);

		// The asset moves over 1s. Each product moves over 0.3s after delays of 0.25, 0.5 and
		// 0.75s, so product 3 arrives last at 1.05s and its OnComplete fires after every panel is
		// in place.
		obj_asset.transform.DOLocalMoveX (p_asset, 1f);
		Tweener t_product1 = obj_product1.transform.DOLocalMoveY (p_product1, 0.3f);
		t_product1.SetDelay (0.25f);
		Tweener t_product2 = obj_product2.transform.DOLocalMoveY (p_product2, 0.3f);
		t_product2.SetDelay (0.5f);
		Tweener t_product3 = obj_product3.transform.DOLocalMoveY (p_product3, 0.3f);
		t_product3.SetDelay (0.75f);

		t_product3.OnComplete (() =>{
			canBuy = true;
		});
	}

	public void CloseProduct(){
		UITweener[] ActiveTween1 = obj_product1.GetComponents<UITweener>();
		foreach(UITweener Tweens in ActiveTween1)
		{
			GameObject.Destroy(Tweens);
		}
		
		UITweener[] ActiveTween2 = obj_product2.GetComponents<UITweener>();
		foreach(UITweener Tweens in ActiveTween2)
		{
			GameObject.Destroy(Tweens);
		}
		
		UITweener[] ActiveTween3 = obj_product3.GetComponents<UITweener>();
		foreach(UITweener Tweens in ActiveTween3)
		{
			GameObject.Destroy(Tweens);
		}

		// Disables the 2D colliders on active children so the panels cannot be clicked while they
		// slide away.
		BoxCollider2D[] temp_col = this.GetComponentsInChildren<BoxCollider2D> ();
		foreach (BoxCollider2D col in temp_col) {
			col.enabled = false;
		}

		canBuy = false;
		obj_asset.transform.DOLocalMoveX (-500, 1f);
		Tweener t_product1 = obj_product1.transform.DOLocalMoveY (-300, 0.3f);
		t_product1.SetDelay (0.25f);
		Tweener t_product2 = obj_product2.transform.DOLocalMoveY (-300, 0.3f);
		t_product2.SetDelay (0.5f);
		Tweener t_product3 = obj_product3.transform.DOLocalMoveY (-300, 0.3f);
		t_product3.SetDelay (0.75f);

		// Product 3 finishes at 1.05s, after the 1s asset move, so every panel is hidden only once
		// all of them have stopped.
		t_product3.OnComplete (() =>{ 
			obj_asset.SetActive (false);
			obj_product1.SetActive(false);
			obj_product2.SetActive(false);
			obj_product3.SetActive(false);
		});
	}

	/// <summary>
	/// _str must match one of three button names, and any other value does nothing. Selecting an
	/// item costs its price, or plays the error sound and changes nothing if gold is short.
	/// Deselecting refunds price_product at its current value. For example, with 800 gold,
	/// selecting item 1 at 300 leaves 500 and shifts content1's y from 0 to -10; clicking it again
	/// restores 800 and sets y back to 0.
	/// </summary>
	public void ClickProduct(string _str){
		if (_str == "Btn_item1") {
			float temp_y = obj_content1.transform.localPosition.y;
			if(temp_y == 0){
				if(price_product1 > GameManager.Get().tplayer.MyGold){
					AudioController.Play("se_btn_error");
					return;
				}

				AudioController.Play("se_base_btn");
				GameManager.Get().tplayer.SubGold(price_product1);
				SetDoubleHP(true);
				obj_content1.transform.localPosition += Vector3.down * 10;
			}else{
				AudioController.Play("se_base_btn");
				GameManager.Get().tplayer.AddGold(price_product1);
				SetDoubleHP(false);
				obj_content1.transform.localPosition = new Vector3(obj_content1.transform.localPosition.x, 0, 0);
			}

			// temp_y holds the position from before the click, so 0 here means the item was just
			// selected. The selected graphic shows and the default one hides.
			obj_onclick1.SetActive(temp_y == 0);
			obj_default1.SetActive(temp_y != 0);

		}else if(_str == "Btn_item2"){
			float temp_y = obj_content2.transform.localPosition.y;
			if(temp_y == 0){
				if(price_product2 > GameManager.Get().tplayer.MyGold){
					AudioController.Play("se_btn_error");
					return;
				}

				AudioController.Play("se_base_btn");
				GameManager.Get().tplayer.SubGold(price_product2);
				SetMagnet(true);
				obj_content2.transform.localPosition += Vector3.down * 10;
			}else{
				AudioController.Play("se_base_btn");
				GameManager.Get().tplayer.AddGold(price_product2);
				SetMagnet(false);
				obj_content2.transform.localPosition = new Vector3(obj_content2.transform.localPosition.x, 0, 0);
			}

			obj_onclick2.SetActive(temp_y == 0);
			obj_default2.SetActive(temp_y != 0);

		}else if(_str == "Btn_item3"){
			float temp_y = obj_content3.transform.localPosition.y;
			if(temp_y == 0){
				if(price_product3 > GameManager.Get().tplayer.MyGold){
					AudioController.Play("se_btn_error");
					return;
				}

				AudioController.Play("se_base_btn");
				GameManager.Get().tplayer.SubGold(price_product3);
				SetResume(true);
				obj_content3.transform.localPosition += Vector3.down * 10;
			}else{
				AudioController.Play("se_base_btn");
				GameManager.Get().tplayer.AddGold(price_product3);
				SetResume(false);
				obj_content3.transform.localPosition = new Vector3(obj_content3.transform.localPosition.x, 0, 0);
			}

			obj_onclick3.SetActive(temp_y == 0);
			obj_default3.SetActive(temp_y != 0);
		}
	}

	/// <summary>
	/// Sets Scene_Explore.isResume to match the selection of item 3.
	/// </summary>
	void SetResume(bool _buy){
		if (_buy) {
			Scene_Explore.Get().isResume = true;
		} else {
			Scene_Explore.Get().isResume = false;
		}
	}

	void SetMagnet(bool _buy){
		if(_buy){
			Scene_Explore.Get().isMagnet = true;
		}else{
			Scene_Explore.Get().isMagnet = false;
		}
	}

	/// <summary>
	/// Unlike the other two items, double HP is also pushed to mySom, not only flagged on
	/// Scene_Explore.
	/// </summary>
	void SetDoubleHP(bool _buy){
		if(_buy){
			Scene_Explore.Get().isDoubleHP = true;
			Scene_Explore.Get().mySom.SetDoubleHP(true);
		}else{
			Scene_Explore.Get().isDoubleHP = false;
			Scene_Explore.Get().mySom.SetDoubleHP(false);
		}
	}
}
