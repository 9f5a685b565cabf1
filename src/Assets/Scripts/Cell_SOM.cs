/*
 * Controls one harvestable item on the tree, called a som. MakeSom chooses a level, sets the
 * sprite, scales it in from zero and starts its sprite animation. A trigger or collision calls
 * ClickSom, which hides the sprite, adds a basket entry if there is room, and flies a copy along a
 * path to the basket, or past it when the basket is full. Level 99, the event item, skips the
 * basket and shows a leaf reward through MakeRewards instead. MakeSom sets som_level and ClickSom
 * reads it, while alreadyClicked makes sure each som is harvested only once.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class Cell_SOM : MonoBehaviour
{
    /// <summary>
    /// Hidden in Awake. ClickSom reads its active state to decide whether there is anything to
    /// harvest.
    /// </summary>
    public UISprite sprite_som;

    /// <summary>
    /// The value is 1, 2 or 3 for normal soms and 99 for the event item. ClickSom also uses it as
    /// the sprite name of the flying copy.
    /// </summary>
    private int som_level;

    /// <summary>
    /// Set by the first ClickSom call so later collisions are ignored. It is cleared when the
    /// flight animation finishes, or 0.5 s later on the level 99 path.
    /// </summary>
    private bool alreadyClicked = false;

    // Use this for initialization
    void Awake()
    {
        Utility.SetActive(sprite_som, false);
    }

    // Use this for initialization
    void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {

    }


    public void MakeSom(bool _isAdd = true)
    {
        // Scales to 1 over one second. Setting the start value to zero makes the som grow from
        // nothing.
        var tween = sprite_som.transform.DOScale(1.0f, 1.0f);
        tween.ChangeStartValue(Vector3.zero, -1);

        bool isChristmasDoll = false;
        // The event roll only happens when _isAdd is true. The int Range(1, 101) returns 1 to 100,
        // so the setting acts as a percent: with a value of 5, rolls 1 to 5 hit.
        if(GameManager.Get().isEnableChristmasEvent && _isAdd)
        {
            int christmasRoll = UnityEngine.Random.Range(1, 101);
            if(christmasRoll <= GameManager.Get().CHRISTMASTOMB_PROBABILITY)
            {
				// The sprite swap runs 0.32 s after the scale tween starts, but som_level is set
				// at once, so a click before the swap already counts as the event item.
				CoroutineManager.PerformWithDelay(() =>
				{
                    sprite_som.spriteName = "_event_christmas_pot_doll";
                    sprite_som.MakePixelPerfect();
                }, 0.32f);
                
                som_level = 99;
                isChristmasDoll = true;
            }
        }

       if(!isChristmasDoll)
        {
            // isApplyNutrient is checked first, so when both flags are set the som becomes level
            // 2.
            if(Scene_Tree.Get().isApplyNutrient)
            {
				CoroutineManager.PerformWithDelay(() =>
				{
					sprite_som.spriteName = "2";
					sprite_som.MakePixelPerfect();
				}, 0.32f);

                som_level = 2;
            }
            else if(Scene_Tree.Get().isApplyNutrientX4)
            {
				CoroutineManager.PerformWithDelay(() =>
				{
					sprite_som.spriteName = "3";
					sprite_som.MakePixelPerfect();
				}, 0.32f);
                som_level = 3;
            }
            else
            {
                // No new sprite name is set here. The sprite keeps whatever name it has, which
                // ClickSom resets to the base name.
                som_level = 1;
                sprite_som.MakePixelPerfect();
            }
        }

        // Turning the object off and then on runs it through a disable/enable cycle even when it
        // was already active.
        NGUITools.SetActive(sprite_som.gameObject, false);
        NGUITools.SetActive(sprite_som.gameObject, true);

        // Takes the first UISpriteAnimation on this object or its children. If there is none, anim
        // is null and Play throws.
        UISpriteAnimation anim = GetComponentInChildren<UISpriteAnimation>();
        anim.Play();
    }

    /// <summary>
    /// The trigger and collision callbacks both call ClickSom. The alreadyClicked guard turns any
    /// second call into a no-op.
    /// </summary>
    void OnTriggerEnter(Collider coll)
    {
        ClickSom();
    }

	void OnCollisionEnter(Collision collision)
	{
		ClickSom();
	}

	public void ClickSom()
	{
		bool isBasketFull = false;
		
		// This is cleared on every call, including calls that return early below.
		Scene_Tree.Get().isFullTree = false;

		if(!sprite_som.gameObject.activeSelf)
			return;

		if(alreadyClicked)
			return;

		alreadyClicked = true;

		AudioController.Play("se_som_farming");

		// The decrement stops at zero, so the count never goes negative.
		if(GameManager.Get().tplayer.treeSomCount > 0)
			GameManager.Get().tplayer.treeSomCount--;
		else
			GameManager.Get().tplayer.treeSomCount = 0;

		Utility.SetActive(sprite_som, false);

		// Resets the name so a later level 1 MakeSom shows the base sprite.
		sprite_som.spriteName = "som1_";

		// 최대 치
		if(GameManager.Get().tplayer.BasketSom.Count >= GameManager.Get().tplayer.GetMaxBasketCapacity)
		{
			// A full basket still plays the flight animation, but no basket entry is added and the
			// copy flies past the basket.
			isBasketFull = true;
		}

		// The event item grants one leaf, shows a floating +1 over this cell, saves, and returns
		// before any basket logic runs.
		if(som_level == 99)
		{
			MakeRewards(som.ITEM_TYPE.LEAF, 1, gameObject);

			GameManager.Get().tplayer.AddLeaf(1);

			CoroutineManager.PerformWithDelay(() => {
				alreadyClicked = false;
			}, 0.5f);

			GameManager.Get().tplayer.SaveGameInfo();

			return;
		}

		if(isBasketFull == false)
		{
			OneBasketSom oneSom = new OneBasketSom();
			oneSom.MakeBasketSom(som_level, OneBasketSom.STATE.WORKING, true);
			GameManager.Get().tplayer.BasketSom.Add(oneSom);
			GameManager.Get().tplayer.totalmadesom++;
		}

		// The int Range gives an x offset of -50 to 49, so copies land spread across the basket.
		Vector3 TargetPosition = Scene_Tree.Get().obj_basket.transform.localPosition + new Vector3(UnityEngine.Random.Range(-50, 50), 0, 0);

		GameObject OneSom = GameObject.Instantiate(Scene_Tree.Get().obj_oneSom, Vector3.one, Quaternion.identity);
		OneSom.GetComponentInChildren<UISprite>().spriteName = (som_level).ToString();
		// The copy is placed at the cell first and then moved under the anchor. Changing the
		// parent keeps the world position, so the path starts at the cell's spot in anchor space.
		OneSom.transform.parent = transform;
		OneSom.transform.localPosition = Vector3.zero;
		OneSom.transform.parent = Scene_Tree.Get().obj_anchor.transform;
		OneSom.transform.localScale = Vector3.one;

		var tween = OneSom.transform.DOScale(Vector3.one, 0.5f);
		tween.ChangeStartValue(new Vector3(1.1f, 1.1f, 1.1f));

		Vector3 start = OneSom.transform.localPosition;
		// Shifts the midpoint left by 10 to 30 and down by 1 to bend the line. For example, a
		// start at (0,0,0) and a target at (100,0,0) with a shift of 20 give a center of
		// (30,-1,0).
		Vector3 center = ((start + TargetPosition) * 0.5f) - new Vector3(UnityEngine.Random.Range(10.0f, 30.0f), 0, 0);
		center -= new Vector3(0, 1, 0);

		Vector3[] wayPoints = new[] { start, center, TargetPosition };

		// Follows three points over 2 s. InQuint starts slowly and speeds up sharply near the
		// basket.
		var tweener = OneSom.transform.DOLocalPath(wayPoints, 2.0f, PathType.Linear, PathMode.Full3D).SetEase(Ease.InQuint);
		if(isBasketFull == false)
		{
			tweener.OnComplete(() => {
				alreadyClicked = false;
				AudioController.Play("se_som_basket_goal");
				Scene_Tree.Get().current_som++;
				// For example, with a capacity of 10, a count of 5 gives 0.5 and pulses the first
				// and second basket sprites. A count of 10 gives exactly 1.0 and pulses only the
				// third. Above capacity, nothing pulses.
				float percent = Scene_Tree.Get().current_som / (float)GameManager.Get().tplayer.GetMaxBasketCapacity;

				List<GameObject> targetsAnimation = new List<GameObject>();
				if(percent > 0 && percent < 1)
				{
					targetsAnimation.Add(Scene_Tree.Get().sprite_som_1st.gameObject);
				}

				if(percent >= 0.5 && percent < 1)
				{
					targetsAnimation.Add(Scene_Tree.Get().sprite_som_2nd.gameObject);
				}

				if(percent == 1)
				{
					targetsAnimation.Add(Scene_Tree.Get().sprite_som_3rd.gameObject);
				}

				foreach(var go in targetsAnimation)
				{
					var t = go.transform.DOScale(Vector3.one, 0.5f);
					// Each pulse runs from 0.9 back up to full scale over 0.5 s.
					t.ChangeValues(Vector3.one * 0.9f, Vector3.one);
				}

				// The from and to values are overwritten so the copy fades from opaque to clear
				// over one second, then destroys itself when the fade finishes.
				TweenAlpha talpha = TweenAlpha.Begin(OneSom, 1, 1, 0);
				talpha.from = 1;
				talpha.to = 0;
				talpha.AddOnFinished(() => { GameObject.Destroy(OneSom); });
			});
		}
		else
		{
			tweener.OnComplete(() => {
				alreadyClicked = false;
				AudioController.Play("se_som_basket_nogoal");
				// 바구니가 없으니까 공중에 8자 모양으로 돌다가 날아가게 해~
				Vector3 pos1 = new Vector3(TargetPosition.x + UnityEngine.Random.Range(130.0f, 180.0f), TargetPosition.y - 120.0f, TargetPosition.z);
				Vector3 pos2 = TargetPosition + ((pos1 - TargetPosition) * 0.5f) + (Vector3.up * 40);
				Vector3 pos3 = pos1 + (Vector3.right * 5) + (Vector3.up * 10);
				Vector3 pos4 = pos1 + (Vector3.right * 20);
				Vector3[] newWayPoints = new[] {TargetPosition, pos2, pos1, pos3, pos4};
				// Changes this copy's panel draw order for the fly-away path.
				OneSom.GetComponent<UIPanel>().depth = 7;
				var tween2 = OneSom.transform.DOLocalPath(newWayPoints, 1f, PathType.CatmullRom, PathMode.TopDown2D);
				tween2.SetEase(Ease.OutSine);
				tween2.OnComplete(() => {
					TweenAlpha talpha = TweenAlpha.Begin(OneSom, 1, 1, 0);
					talpha.from = 1;
					talpha.to = 0;
					talpha.AddOnFinished(() => { GameObject.Destroy(OneSom); });
				});
			});
		}
	}

	/// <summary>
	/// Runs the reward display as a coroutine on this component, so it stops if this object is
	/// destroyed.
	/// </summary>
	public void MakeRewards(som.ITEM_TYPE _rewardType, long _number = 1, GameObject _target = null)
	{
		StartCoroutine(MakeReward(_rewardType, _number, _target));
	}

	private IEnumerator MakeReward(som.ITEM_TYPE _rewardType, long _amount, GameObject _target)
	{

		GameObject obj_reward = null;

		// LEAF uses the leaf prefab. NUTRIENT and every other type use the gold prefab.
		if(_rewardType == som.ITEM_TYPE.LEAF)
		{
			obj_reward = Scene_Tree.Get().obj_leaf;
		}
		else if(_rewardType == som.ITEM_TYPE.NUTRIENT)
		{
			obj_reward = Scene_Tree.Get().obj_gold;
		}
		else
		{
			obj_reward = Scene_Tree.Get().obj_gold;
		}

		GameObject tmp = GameObject.Instantiate(obj_reward, Vector3.zero, Quaternion.identity);
		if(_target != null)
		{
			// The reward is parented under the target when one is given, otherwise under this
			// cell. It is then zeroed so it appears at that object's origin.
			tmp.transform.parent = _target.transform;
		}
		else
		{
			tmp.transform.parent = transform;
		}

		tmp.transform.localPosition = Vector3.zero;
		tmp.transform.localScale = Vector3.one;

		tmp.SetActive(true);

		tmp.GetComponentInChildren<UISprite>().transform.localScale = Vector3.one;
		// Shows the amount with a plus sign, for example +1.
		tmp.GetComponentInChildren<UILabel>().text = string.Format("+{0}", _amount);

		// The reward rises to local y 80 over 2 s and is destroyed at the end. An alpha fade to
		// clear runs over the same 2 s.
		var tm = tmp.transform.DOLocalMoveY(80, 2.0f);
		tm.OnComplete(() => {
			GameObject.DestroyObject(tmp);
		});

		TweenAlpha ta = TweenAlpha.Begin(tmp, 2, 0,0);
		ta.from = 1;
		ta.to = 0;

		// All the work happens before this single yield.
		yield return null;
	}
}
