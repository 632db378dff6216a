using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Object = UnityEngine.Object;

// Each test starts a fresh engine with its own persistentDataPath and the project's settings, as the host sets them.
public abstract class GameTest : IDisposable
{
    protected readonly string Folder = Path.Combine(Path.GetTempPath(), "GameTests-" + Guid.NewGuid().ToString("N"));

    protected GameTest()
    {
        GameHost.Setup(Folder);
        // A new run of the game starts with its static state at the defaults.
        GameSetup.MultiplayerMode = false;
        GameSetup.GameMode = GameSetup.GAME_MODE.NONE;
    }

    // Starts the game as the player does (a new run on the same data) and runs it until the main menu is shown.
    protected void Launch()
    {
        GameHost.Setup(Folder);
        GameHost.Launch();
        Assert.True(EngineHost.RunUntil(() => GameHost.MainMenuShown() && Object.FindObjectOfType<LoadingScreen>().hasExited, 600));
    }

    protected static void Press(string button) { GameObject.Find(button).GetComponent<Button>().onClick.Invoke(); }

    // The button of a world or circuit entry, which is named after it.
    protected static void Pick(string entry) { GameObject.Find(entry).GetComponentInChildren<Button>().onClick.Invoke(); }

    protected static T Shown<T>() where T : UIScreen
    {
        Assert.True(EngineHost.RunUntil(() => Object.FindObjectOfType<T>() is T s && s.IsShown(), 300), typeof(T).Name + " is not shown");
        return Object.FindObjectOfType<T>();
    }

    public void Dispose()
    {
        try { Directory.Delete(Folder, true); } catch (IOException) { }
    }

    protected static GameObject Obj(string name, Vector3 position, Transform parent = null, params Type[] components)
    {
        var go = new GameObject(name, components);
        if (parent != null) go.transform.SetParent(parent, false);
        go.transform.position = position;
        return go;
    }

    // A box collider on its own object, on the given layer, with a Rigidbody moving at the given velocity.
    protected static BoxCollider Car(Vector3 position, Vector3 velocity, int layer)
    {
        var go = Obj("Car", position, null, typeof(BoxCollider), typeof(Rigidbody));
        go.layer = layer;
        var body = go.GetComponent<Rigidbody>();
        body.useGravity = false;
        body.velocity = velocity;
        return go.GetComponent<BoxCollider>();
    }

    protected static string CaptureLog(Action act)
    {
        var old = Console.Out;
        var writer = new StringWriter();
        Console.SetOut(writer);
        try { act(); } finally { Console.SetOut(old); }
        return writer.ToString();
    }
}
