/*
 * Slides the pause popup over one second, to the local origin to show it and 1200 units up to hide
 * it. QuitGame hides it and then asks Scene_Explore to show the score board.
 */
using UnityEngine;
using DG.Tweening;

public class Popup_Pause : MonoBehaviour {
	void Start () {
	
	}
	
	public void ShowPopupPause()
	{
		var t = transform.DOLocalMove(Vector3.zero, 1.0f);
		t.ChangeEndValue(Vector3.zero);
	}
	
	public void ClosePopupPause()
	{
		var t = transform.DOLocalMove(new Vector3(0, 1200f, 0), 1.0f);
		t.ChangeEndValue(new Vector3(0, 1200f, 0));
	}
	
	public void QuitGame()
	{
		ClosePopupPause();
		
		Scene_Explore.Get().ShowScoreBoard();
	}
}
