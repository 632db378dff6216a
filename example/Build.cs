// The host part: small helpers that build GameObjects the way a scene or prefab file would hold them.
using System;
using UnityEngine;
using UnityEngine.UI;

public static class Build
{
    public static GameObject Obj(string name, Transform parent, params Type[] components)
    {
        var go = new GameObject(name, components);
        if (parent != null) go.transform.SetParent(parent, false);
        return go;
    }

    public static T Add<T>(string name, Transform parent) where T : Component
    {
        return Obj(name, parent).AddComponent<T>();
    }

    public static Text Text(string name, Transform parent)
    {
        var go = Obj(name, parent);
        go.AddComponent<RectTransform>();
        return go.AddComponent<Text>();
    }

    public static Image Image(string name, Transform parent)
    {
        var go = Obj(name, parent);
        go.AddComponent<RectTransform>();
        return go.AddComponent<Image>();
    }

    // A button whose click calls the named method of the target, as the inspector's OnClick list does.
    public static Button Button(string name, Transform parent, UnityEngine.Object target = null, string method = null)
    {
        var go = Obj(name, parent);
        go.AddComponent<RectTransform>();
        go.AddComponent<Image>();
        var button = go.AddComponent<Button>();
        if (target != null) EngineHost.AddPersistentListener(button.onClick, target, method);
        return button;
    }

    public static Animator Animator(GameObject go, RuntimeAnimatorController controller)
    {
        var animator = go.AddComponent<Animator>();
        animator.runtimeAnimatorController = controller;
        return animator;
    }
}
