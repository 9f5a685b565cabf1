/*
 * Builds the coupon popup and gives its alert object a label. It also attaches a UserInput whose
 * input is the coupon label, so Type can set the entered code.
 */
using UnityEngine;

public static partial class Layouts
{
    static GameObject PopupCoupon()
    {
        return Host.Template(() =>
        {
            Popup_Coupon popup = Layout.Scene<Popup_Coupon>("Popup_Coupon");
            popup.obj_alert.AddComponent<UILabel>();
            popup.gameObject.AddComponent<UserInput>().input = popup.label_coupon;
            return popup.gameObject;
        });
    }
}
