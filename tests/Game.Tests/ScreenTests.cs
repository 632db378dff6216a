/*
 * Runs game components through EngineHost frames and hand-sent UI events, then checks what they
 * produce. The checks cover the menu playlist's song order, a held button's intensity, tints on a
 * multi-image button, trigger callbacks, painting a car skin, and merging of Facebook user
 * objects. Several tests build their objects inside EngineHost.Build and step a fixed number of
 * frames before asserting.
 */
using System.Collections.Generic;
using Facebook.Unity;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

public class ScreenTests : GameTest
{
    /// <summary>
    /// Gives parent a new child holding a T and returns that T, so a component finds the images or
    /// renderers it looks for.
    /// </summary>
    static T Child<T>(string name, Transform parent) where T : Component
    {
        return Obj(name, Vector3.zero, parent, typeof(T)).GetComponent<T>();
    }

    [Fact]
    public void MusicPlayListPlaysTheSongsInOrderAndLetsOtherMusicBe()
    {
        Launch();
        var fade = Object.FindObjectOfType<MusicPlayList>().crossFade;
        // Not looping, so that each song ends (a clip here holds no sound) and the next one starts.
        fade.loop = false;
        // The menu started the list.
        Assert.Equal("Menu1", fade.GetCurrentAudio().name);
        var heard = new List<string>();
        Object.FindObjectOfType<BaseScene>().PlayNext();
        // Samples the clip once per frame and records a name only when it changes, so a song
        // spanning several frames counts once; eight frames bound the loop.
        for (int i = 0; i < 8 && heard.Count < 4; i++)
        {
            var name = fade.GetCurrentAudio().name;
            if (heard.Count == 0 || heard[heard.Count - 1] != name) heard.Add(name);
            EngineHost.RunFrames(1);
        }
        // After the skip to Menu2 the list wraps back to Menu1 and repeats.
        Assert.Equal(new[] { "Menu2", "Menu1", "Menu2", "Menu1" }, heard);

        // A clip played straight on the cross-fader stays; the playlist does not put its own song
        // back.
        fade.PlayMusic(fade, Resources.Load<AudioClip>("Music/Race"));
        EngineHost.RunFrames(5);
        Assert.Equal("Race", fade.GetCurrentAudio().name);
    }

    [Fact]
    public void ButtonExtensionTimesTheHoldAndEndsItOnReleaseOrSwitchOff()
    {
        var turbo = new GameObject("Turbo", typeof(Button)).AddComponent<ButtonExtension>();
        ExecuteEvents.Execute(turbo.gameObject, new PointerEventData(null), ExecuteEvents.pointerDownHandler);
        EngineHost.RunFrames(30);
        Assert.True(turbo.isPressed);
        // Intensity grows with hold time; 0.5 after 30 frames rests on EngineHost's frame time and
        // is checked to two decimals.
        Assert.Equal(0.5f, turbo.Intensity, 2);

        ExecuteEvents.Execute(turbo.gameObject, new PointerEventData(null), ExecuteEvents.pointerUpHandler);
        EngineHost.RunFrames(5);
        Assert.False(turbo.isPressed);
        Assert.Equal(0f, turbo.Intensity);

        ExecuteEvents.Execute(turbo.gameObject, new PointerEventData(null), ExecuteEvents.pointerDownHandler);
        EngineHost.RunFrames(5);
        // Switching the object off while it is held must end the hold, even though no pointer-up
        // is sent.
        turbo.gameObject.SetActive(false);
        Assert.False(turbo.isPressed);
        Assert.Equal(0f, turbo.Intensity);
    }

    [Fact]
    public void MultiImageButtonTintsItsShownIconsAndGivesHiddenOnesTheirColourBack()
    {
        Image first = null, second = null;
        var button = EngineHost.Build(() =>
        {
            var go = new GameObject("Gadget");
            first = Child<Image>("Bomb", go.transform);
            first.color = Color.red;
            second = Child<Image>("Missile", go.transform);
            second.color = Color.green;
            second.gameObject.SetActive(false);
            return go.AddComponent<MultiImageButton>();
        });
        EngineHost.RunFrames(1);
        Assert.Equal(Color.red, first.color);

        button.interactable = false;
        EngineHost.RunFrames(1);
        // Both tints equal the icon colour scaled by (0.78, 0.78, 0.78, 0.5): red gives (0.78, 0,
        // 0, 0.5), and green below gives (0, 0.78, 0, 0.5).
        Assert.Equal(new Color(0.78f, 0f, 0f, 0.5f), first.color);

        first.gameObject.SetActive(false);
        second.gameObject.SetActive(true);
        // Recalculate restores the colour of the icon now hidden and tints the one now shown.
        button.Recalculate();
        Assert.Equal(Color.red, first.color);
        Assert.Equal(new Color(0f, 0.78f, 0f, 0.5f), second.color);
    }

    [Fact]
    public void TriggerCallbacksTellWhatEnteredTheTrigger()
    {
        var pickup = Obj("PowerUp", Vector3.zero, null, typeof(SphereCollider), typeof(TriggerCallbacks));
        pickup.GetComponent<SphereCollider>().isTrigger = true;
        var seen = new List<string>();
        pickup.GetComponent<TriggerCallbacks>().OnEnterEvt += (m, other) => seen.Add(m.name + " " + other.name);
        // The car sits on the trigger, so the colliders overlap from the first physics step, and
        // the enter event fires exactly once.
        Car(Vector3.zero, Vector3.zero, 0);
        EngineHost.RunFrames(2);
        Assert.Equal(new[] { "PowerUp Car" }, seen);
    }

    [Fact]
    public void PaintCarTintsEachPartOfTheSkinThatThePaintMapMarks()
    {
        var skin = new Texture2D(6, 1) { name = "Skin" };
        for (int x = 0; x < 6; x++) skin.SetPixel(x, 0, new Color(0.5f, 0.5f, 0.5f, 1f));
        var map = new Texture2D(3, 1);
        map.SetPixel(0, 0, Color.red);
        map.SetPixel(1, 0, new Color(0f, 1f, 1f));
        map.SetPixel(2, 0, Color.white);
        var body = EngineHost.Build(() =>
        {
            var go = new GameObject("Car");
            var r = Child<MeshRenderer>("Body", go.transform);
            r.material = new Material((Shader)null);
            var paint = go.AddComponent<PaintCar>();
            paint.text = skin;
            paint.mat = new Material((Shader)null);
            paint.mat.SetTexture("_SecTex", map);
            paint.data = new CarPaintData { Chasis = new Color(0f, 0f, 1f), Cristal = Color.red };
            return r;
        });

        var painted = (Texture2D)body.material.mainTexture;
        Assert.Equal("Skin_CREATED", painted.name);
        // With the map half the skin's width, columns 1, 2 and 5 fall on map pixels 0, 1 and 2.
        // Red applies Chasis: 0.5 grey × (0, 0, 1) gives (0, 0, 0.5). Cyan applies Cristal red,
        // giving (0.5, 0, 0). White leaves the grey.
        Assert.Equal(new Color(0f, 0f, 0.5f, 1f), painted.GetPixel(1, 0));
        Assert.Equal(new Color(0.5f, 0f, 0f, 1f), painted.GetPixel(2, 0));
        Assert.Equal(new Color(0.5f, 0.5f, 0.5f, 1f), painted.GetPixel(5, 0));
    }

    sealed class Answer : IResult
    {
        public string Error { get; set; }
        public string RawResult { get; set; }
    }

    /// <summary>
    /// Opens OnReadUserObjects so a test can hand it a result directly.
    /// </summary>
    sealed class Graph : FacebookAPI
    {
        public void Answer(IResult result) { OnReadUserObjects(result); }
    }

    [Fact]
    public void FacebookObjectsReadAgainAreMergedByIdAndAnErrorKeepsThem()
    {
        var api = new GameObject("Facebook").AddComponent<Graph>();
        var refreshed = new List<FacebookAPI.QUERY_TYPE>();
        string failed = null;
        api.OnRefreshData += (type, a, d) => refreshed.Add(type);
        api.OnError += (a, e) => failed = e;

        // Id 2 arrives twice with different types, so the second read must add only id 3.
        api.Answer(new Answer { RawResult = "{\"data\":[{\"id\":\"1\",\"type\":\"game:car\"},{\"id\":\"2\",\"type\":\"game:car\"}]}" });
        api.Answer(new Answer { RawResult = "{\"data\":[{\"id\":\"2\",\"type\":\"game:hat\"},{\"id\":\"3\",\"type\":\"game:hat\"}]}" });
        api.Answer(new Answer { Error = "No network" });

        Assert.Equal(new[] { "1", "2", "3" }, api.data.userObjects.ConvertAll(o => o.ID));
        // The first type seen for id 2 is kept rather than replaced by game:hat.
        Assert.Equal("game:car", api.data.userObjects[1].type);
        Assert.Equal(1, api.data.ExistUserObj("2"));
        Assert.Equal(-1, api.data.ExistUserObj("4"));
        // Only the two successful reads raise OnRefreshData; the failed read passes its text to
        // OnError and leaves the list as it was.
        Assert.Equal(2, refreshed.Count);
        Assert.Equal("No network", failed);
    }
}
