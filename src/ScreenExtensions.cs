using UnityEngine;
using System;
using System.Reflection;

public static class ScreenExtensions
{
    /// <summary>
    /// Works only in the editor, because it reaches the editor's game view type through reflection
    /// by name.
    /// </summary>
    public static Vector2 GetMainGameViewSize()
    {
        Type T = Type.GetType("UnityEditor.GameView,UnityEditor");
        MethodInfo GetSizeOfMainGameView = T.GetMethod("GetSizeOfMainGameView", BindingFlags.NonPublic | BindingFlags.Static);
        return (Vector2)GetSizeOfMainGameView.Invoke(null, null);
    }
}
