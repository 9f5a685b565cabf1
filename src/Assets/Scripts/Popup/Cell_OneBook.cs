/*
 * Clicks ask the enclosing Popup_Book to show char_value's details; zero or the default -1 ignores
 * them.
 */
using UnityEngine;

public class Cell_OneBook : MonoBehaviour
{
    public UISprite sprite_som;
    public GameObject obj_locked;
    public int char_value = -1;

    void OnClick()
    {
        if (char_value > 0)
        {
            GetComponentInParent<Popup_Book>().ShowDetailSom(char_value);
        }
    }
}
