/*
 * A loading popup that can close itself after a set time. SetTime arms a countdown, and
 * FixedUpdate runs it down and calls OnCancel once it reaches zero.
 */
using UnityEngine;

public class Popup_Loading2D : Popup_Base {

	double deltaTime;
	bool TimeSet;

	// Use this for initialization
	void Awake () {
		GameManager.Get().AddListener(this);
	}

	void Start () {
	
	}
	
	void FixedUpdate() {
		if (TimeSet) {
			deltaTime -= Time.deltaTime;
			if(deltaTime <= 0) {
				TimeSet = false;
				OnCancel();
			}
		}	
	}

	public void SetTime(double _time) {
		// A zero or negative time leaves any existing countdown as it was.
		if (_time <= 0) {
			return;
		}		
		
		deltaTime = _time;
		TimeSet = true;
	}
	
	public void StopTime() {
		TimeSet = false;
		// The callback is cleared before OnCancel, so a close by StopTime runs with no callback
		// set.
		callback = null;
		OnCancel ();
	}
	
	void OnDestroy()
	{
		GameManager.Get().RemoveListener(this);
		GameManager.Get().HandlePopupHided(this);
	}
}
