/*
 * Drives the explore scene's player character through waiting, flying, falling after death and a
 * revive climb. Update runs the state machine and moves the sprite. LateUpdate drains HP over
 * time, refreshes the shared HP bar and turns touches into upward or downward gravity for the next
 * Update. OnTriggerEnter2D applies hit damage, reduced by shop upgrades loaded in Start.
 * MakeBasketSom must succeed first, since Update does nothing until it sets char_value. Any hit
 * starts GotDamage, whose 1.2 s shake blocks further damage until it ends. At zero HP
 * Scene_Explore is disabled, and the character enters RESUME or DEAD depending on its isResume
 * flag.
 */
using UnityEngine;
using DG.Tweening;

public class OneSomExploer : MonoBehaviour
{
	public enum ACTION_TYPE
	{
		NONE	= 0,
		WAIT,
		FLYING,
		DEAD,
		RESUME,
	}
	
	/// <summary>
	/// MakeBasketSom and SetDoubleHP overwrite this value, so the inspector setting does not last.
	/// </summary>
	[Header("DO NOT TOUCH")]
	public float MaxHP		= 200.0f;
	private float CurrentHP	= 200.0f;
	
	/// <summary>
	/// Stays -1 until MakeBasketSom finds the character, and Update returns early while it is -1.
	/// </summary>
	[HideInInspector]	public int char_value		= -1;
	public UISprite sprite_char;
	
	private Vector3 velocity			= Vector3.zero;
	public Vector3 gravity				= Vector3.zero;
	
	/// <summary>
	/// Seconds spent in WAIT before flying starts. reduceHpTime is the period of the 1 HP drain in
	/// LateUpdate.
	/// </summary>
	private float waitTime				= 5.0f;
	private float reduceHpTime			= 2.0f;
	
	/// <summary>
	/// Fractions taken off hit damage, read from the shop table in Start.
	/// </summary>
	private float reduceBlockDamage		= 0.0f;
	private float reducePlaneDamage		= 0.0f;
	private float reduceBirdDamage		= 0.0f;
	
	public ACTION_TYPE current_state	= ACTION_TYPE.WAIT;
	/// <summary>
	/// Set once the revive fall reaches y -100; it switches RESUME from falling to climbing.
	/// </summary>
	private bool isResume				= false;
	
	public Color DamageColor;
	private Som_info baseInfo = new Som_info();
	/// <summary>
	/// True from GotDamage until its shake tween completes; ground and trigger damage are skipped
	/// meanwhile.
	/// </summary>
	private bool hasDamage = false;
	
	// Use this for initialization
	void Start ()
	{
		// Each upgrade key needs a shop row for the player's current level. Find returns null
		// otherwise, and reading VALUE would then throw.
		Shop_info reduceBlockInfo = GameManager.Get().shopInfo.Find(obj => obj.KEY == "REDUCEBLOCKDAMAGE" && obj.LEVEL ==  GameManager.Get().tplayer.reduceblockdamage);
		reduceBlockDamage = reduceBlockInfo.VALUE;
		
		Shop_info reduceBirdInfo = GameManager.Get().shopInfo.Find(obj => obj.KEY == "REDUCEBIRDDAMAGE" && obj.LEVEL ==  GameManager.Get().tplayer.reducebirddamage);
		reduceBirdDamage = reduceBirdInfo.VALUE;
		
		Shop_info reducePlaneInfo = GameManager.Get().shopInfo.Find(obj => obj.KEY == "REDUCEPLANEDAMAGE" && obj.LEVEL ==  GameManager.Get().tplayer.reduceplanedamage);
		reducePlaneDamage = reducePlaneInfo.VALUE;	
	}
	
	// Update is called once per frame
	void Update ()
	{
		if(char_value == -1)
		{
			return;
		}
		
		if(Scene_Explore.Get().isPauseGame)
		{
			return;
		}
		
		// WAIT counts waitTime down. On the frame after it runs out, the state becomes FLYING and
		// the sprite moves in that same Update.
		if(waitTime <= 0.0f && current_state == ACTION_TYPE.WAIT)
		{
			current_state = ACTION_TYPE.FLYING;
		}
		else if(current_state == ACTION_TYPE.WAIT)
		{
			waitTime -= Time.deltaTime;
		}
		
		if(current_state == ACTION_TYPE.FLYING)
		{
			// While the scene's counter label is visible, the character hangs in place.
			if(Scene_Explore.Get().label_counter.gameObject.activeSelf)
			{
				return;
			}
			
			// Below the limit (top edge at local y 960), upward gravity replaces velocity outright
			// for a fixed climb speed, while downward gravity accumulates into a fall. Above it,
			// upward gravity is subtracted each frame, so the climb stops and reverses.
			if(transform.localPosition.y + (sprite_char.height * 0.5f) <= 960)
			{
				if(gravity.y > 0)
				{
					velocity = gravity;
				}
				else
				{
					velocity += gravity;
				}
				
				transform.position += velocity * Time.deltaTime;
			}
			else
			{
				if(gravity.y > 0)
				{
					velocity -= gravity;
				}
				else if(gravity.y < 0)
				{
					velocity += gravity;
				}
				
				transform.position += velocity * Time.deltaTime;
			}
		
			// Reaching local y 0 clamps the sprite to rest on that line. Outside the hit cooldown
			// it also bounces up at UP_GRAVITY speed and takes 100 damage, the same as a
			// bottom-tagged trigger.
			if(transform.localPosition.y - (sprite_char.height * 0.5f) <= 0.0f)
			{
				velocity = Vector3.zero;
				transform.localPosition = new Vector3(transform.localPosition.x, (sprite_char.height * 0.5f), 0);
				
				if(!hasDamage)
				{
					velocity = new Vector3(0.0f, Scene_Explore.Get().UP_GRAVITY, 0.0f);
					CurrentHP -= 100;
					
					AudioController.Play("se_damage");
					AudioController.Play("se_som_basket_nogoal");
					
					GotDamage();
					
					if(CurrentHP <= 0.0f)
					{
						AudioController.Play("se_hp_burn");
						
						// Both outcomes disable Scene_Explore and turn gravity downward; only the
						// next state differs.
						if(Scene_Explore.Get().isResume)
						{
							current_state	= ACTION_TYPE.RESUME;
							Scene_Explore.Get().enabled = false;
							gravity = new Vector3(0.0f, -Scene_Explore.Get().GRAVITY, 0.0f);
						}
						else
						{
							current_state	= ACTION_TYPE.DEAD;
							Scene_Explore.Get().enabled = false;
							gravity = new Vector3(0.0f, -Scene_Explore.Get().GRAVITY, 0.0f);
						}
					}
				}
			}
		}
		
		if(current_state == ACTION_TYPE.DEAD)
		{
			// DEAD falls until local y -100, then disables this component, so the score board
			// opens on that frame only.
			if(transform.localPosition.y > -100)
			{
				velocity += gravity;
				transform.position += velocity * Time.deltaTime;
			}
			else
			{
				enabled = false;
				Scene_Explore.Get().ShowScoreBoard();
				
				AudioController.Play("se_adventure_result");
			}
		}
		
		// RESUME falls to y -100 and plays the continue sound once. It then climbs at UP_GRAVITY
		// speed until y 500, and returns to FLYING with a hit flash, Scene_Explore re-enabled, its
		// revive flag cleared and HP refilled.
		if(current_state == ACTION_TYPE.RESUME)
		{
			if(transform.localPosition.y > -100 && !isResume)
			{
				velocity += gravity;
				transform.position += velocity * Time.deltaTime;
			}
			else
			{
				if(!isResume)
				{
					AudioController.Play("se_continue");
				}
				isResume = true;
				
				if(transform.localPosition.y < 500 && isResume)
				{
					transform.position += Vector3.up * Scene_Explore.Get().UP_GRAVITY * Time.deltaTime;
				}
				else
				{
					GotDamage();
					current_state	= ACTION_TYPE.FLYING;
					velocity		= gravity;
					Scene_Explore.Get().isResume	= false;
					Scene_Explore.Get().enabled = true;
					
					if(Scene_Explore.Get().isDoubleHP)
					{
						SetDoubleHP(true);
					}
					else
					{
						SetDoubleHP(false);
					}
				}
			}
		}
	}
	
	public void SetDoubleHP(bool _isApply)
	{
		// Refills HP while setting the maximum, e.g. a base of 200 gives 200/200, or 400/400 when
		// doubled.
		if(!_isApply)
		{
			MaxHP = CurrentHP = baseInfo.HP;
		}
		else
		{
			MaxHP = CurrentHP = baseInfo.HP * 2;
		}
	}
	
	public void LateUpdate()
	{
		if(Scene_Explore.Get().isPauseGame)
		{
			return;
		}
		
		if(current_state == ACTION_TYPE.FLYING)
		{
			// While flying, HP drains by 1 every 2 s, so 200 HP would last 400 s with no other
			// damage.
			reduceHpTime -= Time.deltaTime;
			
			if(reduceHpTime <= 0.0f)
			{
				reduceHpTime = 2.0f;
				CurrentHP -= 1;
			}
			
			if(CurrentHP <= 0.0f)
			{
				AudioController.Play("se_hp_burn");
				
				current_state	= Scene_Explore.Get().isResume ? ACTION_TYPE.RESUME : ACTION_TYPE.DEAD;
				Scene_Explore.Get().enabled = false;
				gravity = new Vector3(0.0f, -Scene_Explore.Get().GRAVITY, 0.0f);
			}
		}
		
		// The HP bar shows the real value only in WAIT and FLYING, e.g. 150 of 200 fills 0.75 and
		// reads 150/200. After death it reads 0 against the maximum.
		if(current_state.Equals(ACTION_TYPE.WAIT) || current_state.Equals(ACTION_TYPE.FLYING))
		{
			Scene_Explore.Get().sprite_hp.fillAmount = CurrentHP / MaxHP;
			Scene_Explore.Get().label_hp.text = string.Format("{0}/{1}", (int)CurrentHP, (int)MaxHP);
		}
		else if(current_state.Equals(ACTION_TYPE.DEAD) || current_state.Equals(ACTION_TYPE.RESUME))
		{
			Scene_Explore.Get().sprite_hp.fillAmount = 0.0f;
			Scene_Explore.Get().label_hp.text = string.Format("0/{0}", (int)MaxHP);
		}
		
		if(current_state.Equals(ACTION_TYPE.DEAD) || 
		   current_state.Equals(ACTION_TYPE.WAIT) || 
		   current_state.Equals(ACTION_TYPE.RESUME))
		{
			return;
		}
		
		// With no touch, gravity keeps its last value.
		if(Input.touchCount < 1)
		{
			return;
		}
		
		// Only the frame a touch begins sets upward gravity. The next Update uses it to replace
		// velocity once, and any later touch phase sets gravity back down, so each tap is a single
		// upward kick.
		if(Input.touches[0].phase.Equals(TouchPhase.Began))
		{
			gravity = new Vector3(0.0f, Scene_Explore.Get().UP_GRAVITY, 0.0f);
		}
		else
		{
			gravity = new Vector3(0.0f, -Scene_Explore.Get().GRAVITY, 0.0f);
		}
	}
	
	public void MakeBasketSom(string _charId)
	{
		// An unknown ID leaves char_value at -1, so the character never moves.
		Som_info info = GameManager.Get().somInfo.Find(obj => obj.ID == _charId);
		
		if(info == null)
		{
			return;
		}
		
		char_value				= info.INDEX;
		// The sprite name is the character index, e.g. index 3 uses sprite "3".
		sprite_char.spriteName	= char_value.ToString();
		sprite_char.MakePixelPerfect();
		
		MaxHP = info.HP;
		CurrentHP = info.HP;
		
		// Kept for SetDoubleHP and GetSomHP, which both work from the base HP.
		baseInfo = info;
	}

	void OnTriggerEnter2D(Collider2D _coll)
	{
		if(current_state.Equals(ACTION_TYPE.RESUME))
		{
			return;
		}
		
		// Damage applies only while FLYING and outside the hit cooldown.
		if(current_state.Equals(ACTION_TYPE.FLYING) && !hasDamage)
		{
			if(_coll.gameObject.tag.Equals("Brick"))
			{
				// Subtracts the damage minus its reduced share truncated to an int, e.g. damage 30
				// with reduction 0.25 costs 30 - 7 = 23 HP. Velocity is then set to the current
				// gravity.
				int damage = _coll.gameObject.GetComponent<Cell_Brick>().damage - 
				(int)(_coll.gameObject.GetComponent<Cell_Brick>().damage * reduceBlockDamage);
				CurrentHP -= damage;
				this.velocity = this.gravity;
				
				AudioController.Play("se_damage");
				AudioController.Play("se_som_basket_nogoal");
				
				GotDamage();
			}
			
			if(_coll.gameObject.tag.Equals("bottom"))
			{
				velocity = new Vector3(0.0f, Scene_Explore.Get().UP_GRAVITY, 0.0f);
				CurrentHP -= 100;
				
				AudioController.Play("se_damage");
				AudioController.Play("se_som_basket_nogoal");
				GotDamage();
			}
			
			if(_coll.gameObject.tag.Equals("madbird"))
			{
				int damage = _coll.gameObject.GetComponent<Enemy_Object>().damage;
				
				CurrentHP -= damage - (int)(damage * reduceBirdDamage);
				this.velocity = this.gravity;
				
				AudioController.Play("se_damage");
				AudioController.Play("se_som_basket_nogoal");
				
				GotDamage();
			}
			
			if(_coll.gameObject.tag.Equals("paperair"))
			{
				int damage = _coll.gameObject.GetComponent<Enemy_Object>().damage;
			
				CurrentHP -= damage - (int)(damage * reducePlaneDamage);
				this.velocity = this.gravity;
				
				AudioController.Play("se_damage");
				AudioController.Play("se_som_basket_nogoal");
				
				GotDamage();
			}
		}
		
		// Same death transition as in Update and LateUpdate, checked after any trigger contact.
		if(CurrentHP <= 0.0f)
		{
			AudioController.Play("se_hp_burn");
			
			if(Scene_Explore.Get().isResume)
			{
				current_state	= ACTION_TYPE.RESUME;
				Scene_Explore.Get().enabled = false;
				gravity = new Vector3(0.0f, -Scene_Explore.Get().GRAVITY, 0.0f);
			}
			else
			{
				current_state	= ACTION_TYPE.DEAD;
				Scene_Explore.Get().enabled = false;
				gravity = new Vector3(0.0f, -Scene_Explore.Get().GRAVITY, 0.0f);
			}
		}
	}
	
	public int GetSomHP()
	{
		// Returns the character's base HP, not the current value.
		return baseInfo.HP;
	}
	
	public void AddHP(float _hp)
	{
		// Healing caps at MaxHP, e.g. 150 of 200 plus 80 gives 200.
		if(MaxHP > CurrentHP + _hp)
		{
			CurrentHP += _hp;
		}
		else
		{
			CurrentHP = MaxHP;
		}
	}
	
	private void GotDamage()
	{
		hasDamage = true;
		// The colour ping-pongs every 0.3 s from DamageColor to white while the 1.2 s rotation
		// shake runs. When the shake completes, it restores the sprite's 180-degree Y facing,
		// stops the colour tween at white and ends the hit cooldown.
		TweenColor tc = TweenColor.Begin(gameObject, 1, Color.red);
		tc.from = DamageColor;
		tc.to = Color.white;
		tc.duration = 0.3f;
		tc.style = UITweener.Style.PingPong;
		
		Tweener tr =  transform.DOShakeRotation(1.2f, 30);
		tr.OnComplete(() => 
		{
			transform.localRotation = Quaternion.Euler(new Vector3(0.0f, 180.0f, 0.0f));
			hasDamage = false;
			tc.enabled = false;
			tc.value = Color.white;
			
			Utility.RemoveTweens(tc);
		});
	}
}
