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

    // A button whose click calls the named method of the target, as the inspector's OnClick list does; with a
    // label key, it shows that label (see Label).
    public static Button Button(string name, Transform parent, UnityEngine.Object target = null, string method = null, string label = null)
    {
        var go = Obj(name, parent);
        go.AddComponent<RectTransform>();
        go.AddComponent<Image>();
        var button = go.AddComponent<Button>();
        if (target != null) EngineHost.AddPersistentListener(button.onClick, target, method);
        if (label != null) Label(button, label);
        return button;
    }

    // A label that the game writes in its language: the text itself, or a "Label" child of a control, holding
    // LocalizationStringId with the language files' key.
    public static T Label<T>(T owner, string key) where T : Component
    {
        var text = owner as Text ?? Text("Label", owner.transform);
        text.gameObject.AddComponent<LocalizationStringId>().Id = key;
        return owner;
    }

    public static Animator Animator(GameObject go, RuntimeAnimatorController controller)
    {
        var animator = go.AddComponent<Animator>();
        animator.runtimeAnimatorController = controller;
        return animator;
    }
}
