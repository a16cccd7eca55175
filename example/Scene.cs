// The example host's scene building: objects as a Unity scene would hold them.
using System;
using UnityEngine;
using UnityEngine.UI;

public static class Scene
{
    /// <summary>A UI object with a RectTransform of the size under the parent, with the components.</summary>
    public static GameObject Node(string name, Transform parent, params Type[] components)
    {
        var go = new GameObject(name, typeof(RectTransform));
        go.transform.SetParent(parent, false);
        foreach (Type type in components) go.AddComponent(type);
        return go;
    }

    /// <summary>A root that stays inactive while its fields are set; Activate wakes it as a scene load would.</summary>
    public static GameObject Root(string name, params Type[] components)
    {
        var go = new GameObject(name, typeof(RectTransform));
        go.SetActive(false);
        foreach (Type type in components) go.AddComponent(type);
        return go;
    }

    public static void Activate(GameObject root)
    {
        root.SetActive(true);
    }

    /// <summary>A button whose clicks the game's UIButton routes to "<name>OnClick" above it.</summary>
    public static GameObject Button(string name, Transform parent)
    {
        return Node(name, parent, typeof(Image), typeof(Button), typeof(UIButton));
    }

    public static Text Text(string name, Transform parent, string text = "")
    {
        Text t = Node(name, parent, typeof(Text)).GetComponent<Text>();
        t.text = text;
        return t;
    }
}
