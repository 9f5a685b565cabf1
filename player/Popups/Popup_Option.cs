/*
 * Builds the options popup. The copied notice gets an icon and a "Copied" label, and the alert and
 * credits get their text. A UserInput is attached whose Type and Choose set the nickname label's
 * text and the popup list's value.
 */
using UnityEngine;

public static partial class Layouts
{
    static GameObject PopupOption()
    {
        return Host.Template(() =>
        {
            Popup_Option popup = Layout.Scene<Popup_Option>("Popup_Option");
            Layout.Make<UISprite>(popup.obj_copied.transform, "icon");
            Layout.Make<UILabel>(popup.obj_copied.transform, "text").text = "Copied";
            popup.obj_alert.AddComponent<UILabel>().text = "This nickname cannot be used.";
            Layout.Make<UILabel>(popup.obj_credit.transform, "text").text = "Credits";
            UserInput input = popup.gameObject.AddComponent<UserInput>();
            input.input = popup.label_nickname;
            input.list = popup.popupList;
            return popup.gameObject;
        });
    }
}

// What the user types into a popup's input field or picks from its list (NGUI's UIInput is not here).
public class UserInput : MonoBehaviour
{
    public UILabel input;
    public UIPopupList list;

    /// <summary>
    /// Reached through Program.Call, for example "call UserInput Type Sam". Because commands split
    /// on spaces, the text can only be a single word.
    /// </summary>
    public void Type(string text)
    {
        input.text = text;
    }

    public void Choose(string value)
    {
        list.value = value;
    }
}
