/*
 * Tints sprite_out in a repeating six-step color cycle. FixedUpdate counts down an 8 s timer, and
 * each time it expires Action_DayNight starts a 5 s DOColor tween toward the next color and
 * advances the step. STEP6 returns to white and wraps to STEP1, so one full cycle takes 48 s.
 */
using UnityEngine;
using DG.Tweening;

public class DayNight_Control : MonoBehaviour
{
	public SpriteRenderer sprite_out;

	enum DAY_NIGHT
	{
		NONE = 0,
		STEP1,
		STEP2,
		STEP3,
		STEP4,
		STEP5,
		STEP6,
	}

	/// <summary>
	/// Names the tint to tween to on the next tick. Each branch below moves it on by one step.
	/// </summary>
	DAY_NIGHT current = DAY_NIGHT.STEP1;
	/// <summary>
	/// Seconds left until the next step. It starts at 8, so the first tint change begins 8 s after
	/// load.
	/// </summary>
	float deltaTime = 8.0f;

	// Use this for initialization
	void Start()
	{
		current = DAY_NIGHT.STEP1;
	}

	void FixedUpdate()
	{
		// Inside FixedUpdate, Unity's Time.deltaTime returns the fixed timestep, so the countdown
		// follows physics ticks.
		deltaTime -= Time.deltaTime;
		if(deltaTime <= 0)
		{
			deltaTime = 8.0f;
			Action_DayNight();
		}
	}

	void Action_DayNight()
	{
		// FF B6 B6
		if(current == DAY_NIGHT.STEP1)
		{
			// Each 5 s tween finishes before the next one starts 8 s later, leaving 3 s at the
			// reached color.
			sprite_out.DOColor(new Color(255 / 255f, 182 / 255f, 182 / 255f), 5);
			current = DAY_NIGHT.STEP2;
		}
		// DD B6 B6
		else if(current == DAY_NIGHT.STEP2)
		{
			sprite_out.DOColor(new Color(221 / 255f, 182 / 255f, 182 / 255f), 5);
			current = DAY_NIGHT.STEP3;
		}
		// DD 9F B6
		else if(current == DAY_NIGHT.STEP3)
		{
			sprite_out.DOColor(new Color(221 / 255f, 159 / 255f, 182 / 255f), 5);
			current = DAY_NIGHT.STEP4;
		}
		// AB 81 8E
		else if(current == DAY_NIGHT.STEP4)
		{
			sprite_out.DOColor(new Color(171 / 255f, 129 / 255f, 142 / 255f), 5);
			current = DAY_NIGHT.STEP5;
		}
		// FF B2 CF
		else if(current == DAY_NIGHT.STEP5)
		{
			sprite_out.DOColor(new Color(255 / 255f, 178 / 255f, 207 / 255f), 5);
			current = DAY_NIGHT.STEP6;
		}
		// FF FF FF
		else if(current == DAY_NIGHT.STEP6)
		{
			sprite_out.DOColor(new Color(255 / 255f, 255 / 255f, 255 / 255f), 5);
			current = DAY_NIGHT.STEP1;
		}
	}
}
