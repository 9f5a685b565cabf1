// Builds the scenes' and popups' objects in code (Unity's scene and prefab files are not here):
// a child for each public field of a script, named after the field, holding the component the field asks for.
using System;
using System.Reflection;
using UnityEngine;

public static class Layout
{
    /// <summary>
    /// Names the root object and gives it a UIPanel before adding T through Add at depth 0, so
    /// every root built here has a panel, and Program.Show sorts popups by that panel's depth.
    /// </summary>
    public static T Scene<T>(string name) where T : Component
    {
        GameObject root = new GameObject(name);
        root.AddComponent<UIPanel>();
        return (T)Add(root, typeof(T));
    }

    public static GameObject Popup<T>(string id) where T : Component
    {
        return Host.Template(() => Scene<T>(id).gameObject);
    }

    public static T Make<T>(Component parent, string name) where T : Component
    {
        return (T)Make(typeof(T), parent == null ? null : parent.transform, name, 0);
    }

    public static GameObject Child(Component parent, string name)
    {
        GameObject go = new GameObject(name);
        go.transform.SetParent(parent.transform, false);
        return go;
    }

    /// <summary>
    /// Cells are named name plus index, so Many(panel, "item", 3) makes item0, item1 and item2. A
    /// count of 0 returns an empty array.
    /// </summary>
    public static T[] Many<T>(Component parent, string name, int count) where T : Component
    {
        T[] all = new T[count];
        for (int i = 0; i < count; i++)
        {
            all[i] = Make<T>(parent, name + i);
        }
        return all;
    }

    static Component Make(Type type, Transform parent, string name, int depth)
    {
        GameObject go = new GameObject(name);
        if (parent != null)
        {
            go.transform.SetParent(parent, false);
        }
        // A Transform field gets the new object's own transform, since every GameObject already
        // has one. Other types are added and then filled one level deeper.
        return type == typeof(Transform) ? go.transform : Add(go, type, depth);
    }

    static Component Owner(Transform t, Type type)
    {
        // Walks from t itself up through its parents and returns the nearest matching component,
        // or null once past the root.
        for (; t != null; t = t.parent)
        {
            if (t.gameObject.GetComponent(type) != null)
            {
                return t.gameObject.GetComponent(type);
            }
        }
        return null;
    }

    static Component Add(GameObject go, Type type, int depth = 0)
    {
        Component c = go.GetComponent(type) ?? go.AddComponent(type);
        // Depth limits nesting. Scene starts at 0 and each generated child adds 1, so a component
        // at depth 3 keeps its fields empty. Types from UnityEngine's assembly are never walked.
        if (depth > 2 || type.Assembly == typeof(GameObject).Assembly)
        {
            return c;
        }
        foreach (FieldInfo f in type.GetFields(BindingFlags.Public | BindingFlags.Instance))
        {
            // A field that already holds a live object keeps it, so values set by the component
            // itself or filled earlier are not replaced.
            if (f.GetValue(c) is UnityEngine.Object o && o != null)
            {
                continue;
            }
            if (f.FieldType == typeof(GameObject))
            {
                f.SetValue(c, Child(c, f.Name));
            }
            else if (typeof(Component).IsAssignableFrom(f.FieldType) && !f.FieldType.IsAbstract && !f.FieldType.IsAssignableFrom(type))
            {
                Component owner = Owner(go.transform, f.FieldType);
                // A script found on this object or an ancestor is reused, so a child whose field
                // points back at its scene gets the scene's script. UnityEngine types always get a
                // fresh child named after the field.
                f.SetValue(c, owner != null && f.FieldType.Assembly != typeof(GameObject).Assembly ? owner : Make(f.FieldType, c.transform, f.Name, depth + 1));
            }
        }
        return c;
    }
}
