using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

// Each test starts a fresh engine with its own persistentDataPath and the project's own layers.
public abstract class GameTest : IDisposable
{
    protected readonly string Folder = Path.Combine(Path.GetTempPath(), "GameTests-" + Guid.NewGuid().ToString("N"));

    protected GameTest()
    {
        EngineHost.Reset(Folder);
        // A new run of the game starts with its static state at the defaults.
        GameSetup.MultiplayerMode = false;
        GameSetup.GameMode = GameSetup.GAME_MODE.NONE;
        // The layers of the project's tag manager.
        string[] names = { "CAR", "OBSTACLE", "WAY", "MAP", "RAGDOLL" };
        for (int i = 0; i < names.Length; i++) EngineHost.SetLayer(8 + i, names[i]);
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
