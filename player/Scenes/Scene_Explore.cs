using UnityEngine;

public static partial class Layouts
{
    static void SceneExplore()
    {
        Layout.Scene<Scene_Explore>("Scene_Explore");
    }
}
