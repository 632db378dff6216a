/*
 * Reads the editor Game view size by reflection. The UnityEditor type resolves only inside the
 * Editor, not in a built player.
 */
using UnityEngine;
using System;
using System.Reflection;

public static class ScreenExtensions
{
    public static Vector2 GetMainGameViewSize()
    {
        Type gameViewType = Type.GetType("UnityEditor.GameView,UnityEditor");
        MethodInfo getSizeMethod = gameViewType.GetMethod("GetSizeOfMainGameView", BindingFlags.NonPublic | BindingFlags.Static);
        return (Vector2)getSizeMethod.Invoke(null, null);
    }
}
