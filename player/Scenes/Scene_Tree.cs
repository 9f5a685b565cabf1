using UnityEngine;

public static partial class Layouts
{
    static void SceneTree()
    {
        Layout.Scene<Scene_Tree>("Scene_Tree");
    }
}
