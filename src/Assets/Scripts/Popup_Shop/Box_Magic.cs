/*
 * Five-sprite Box_Base that shows obj_button two seconds after each enable.
 */
using System.Collections;
using UnityEngine;

public class Box_Magic : Box_Base
{
    public UISprite sprite_som1;
    public UISprite sprite_som2;
    public UISprite sprite_som3;
    public UISprite sprite_som4;
    public UISprite sprite_som5;
    public GameObject obj_button;

    void OnEnable()
    {
        // Deactivating the box before two seconds pass stops this coroutine, so the button stays
        // as it was.
        StartCoroutine(ShowButton());
    }

    IEnumerator ShowButton()
    {
        yield return new WaitForSeconds(2f);
        obj_button.SetActive(true);
    }
}
