// Registers a builder for every scene the game loads and a prefab for every popup it shows.
using UnityEngine;

public static partial class Layouts
{
    /// <summary>
    /// Called once by Program.Start before Scene_Intro loads. Prefabs are keyed by a Popups/ path
    /// and scenes by the name later passed to SceneManager.LoadScene.
    /// </summary>
    public static void RegisterAll()
    {
        Host.RegisterPrefab("Popups/Popup_Confirm", () => Layout.Popup<Popup_Confirm>("Popup_Confirm"));
        Host.RegisterPrefab("Popups/Popup_YESNO", () => Layout.Popup<Popup_YESNO>("Popup_YESNO"));
        Host.RegisterPrefab("Popups/Popup_Loading2D", () => Layout.Popup<Popup_Loading2D>("Popup_Loading2D"));
        // These popups and the scenes below use builders such as PopupCoupon and SceneTree, which
        // add to what the reflected layout alone produces.
        Host.RegisterPrefab("Popups/Popup_Coupon", PopupCoupon);
        Host.RegisterPrefab("Popups/Popup_Option", PopupOption);
        Host.RegisterPrefab("Popups/Popup_Shop", PopupShop);
        Host.RegisterPrefab("Popups/Popup_Book", PopupBook);
        Host.RegisterPrefab("Popups/Popup_Rank", PopupRank);
        Host.RegisterPrefab("Popups/Popup_Mailbox", PopupMailbox);
        Host.RegisterScene("Scene_Intro", () => Layout.Scene<Scene_Intro>("Scene_Intro"));
        Host.RegisterScene("Scene_Tree", SceneTree);
        Host.RegisterScene("Scene_Basket", SceneBasket);
        Host.RegisterScene("Scene_Explore", SceneExplore);
    }
}
