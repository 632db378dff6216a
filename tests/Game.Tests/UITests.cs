/*
 * Checks UI behaviours against synthetic events and frame steps. The cases are event relays, a
 * dropdown that scrolls to the selected item, a controller that follows a canvas's enabled state,
 * an advert window filled from data, and the offset for scrolling a child into view. Layouts are
 * made with Rect so every position and size is a known number.
 */
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

public class UITests : GameTest
{
    [Fact]
    public void OnHighLightedRelaysSelectPointerEnterAndClick()
    {
        var option = new GameObject("Option", typeof(Button));
        var relay = option.AddComponent<OnHighLighted>();
        var seen = new List<string>();
        relay.OnHighLightedEvt += (m, go) => seen.Add("select " + go.name);
        relay.OnEnterEvt += (m, go) => seen.Add("enter " + go.name);
        relay.OnPressedEvt += (m, go) => seen.Add("press " + go.name);

        // The three events are sent in order, and each is relayed to its own event along with the
        // button's object.
        ExecuteEvents.Execute(option, new BaseEventData(null), ExecuteEvents.selectHandler);
        ExecuteEvents.Execute(option, new PointerEventData(null), ExecuteEvents.pointerEnterHandler);
        ExecuteEvents.Execute(option, new PointerEventData(null), ExecuteEvents.pointerClickHandler);

        Assert.Equal(new[] { "select Option", "enter Option", "press Option" }, seen);
    }

    /// <summary>
    /// Makes a 200-wide rect of the given height at local y; SetParent with false keeps those
    /// values relative to the parent, not the world.
    /// </summary>
    static RectTransform Rect(string name, Transform parent, float height, float y)
    {
        var go = new GameObject(name, typeof(RectTransform));
        var rt = (RectTransform)go.transform;
        if (parent != null) rt.SetParent(parent, false);
        rt.sizeDelta = new Vector2(200f, height);
        rt.localPosition = new Vector3(0f, y, 0f);
        return rt;
    }

    [Fact]
    public void AutoDropDownScrollBringsTheSelectedItemIntoView()
    {
        var items = new List<RectTransform>();
        var scroll = EngineHost.Build(() =>
        {
            new GameObject("EventSystem", typeof(EventSystem));
            var list = Rect("List", null, 100f, 0f);
            var sr = list.gameObject.AddComponent<ScrollRect>();
            sr.viewport = Rect("Viewport", list, 100f, 0f);
            sr.content = Rect("Content", sr.viewport, 400f, 0f);
            // Ten 40 high items, their local y running down from the content's top.
            for (int i = 0; i < 10; i++) items.Add(Rect("Item" + i, sr.content, 40f, -20f - 40f * i));
            list.gameObject.AddComponent<AutoDropDownScroll>().content = sr.content;
            return sr;
        });
        EngineHost.RunFrames(1);

        // The window the scroll position shows, in the items' coordinates.
        System.Func<RectTransform, bool> visible = item =>
        {
            // The content is 400 high inside a 100 high viewport, leaving 300 of travel. The
            // window's bottom in content space is 300 × y − 400, so y = 1 shows −100 to 0 (items 0
            // and 1) and y = 0 shows −400 to −300 (items 8 and 9). Each item reaches 20 either
            // side of its centre, and 0.01 absorbs rounding.
            float bottom = 300f * scroll.normalizedPosition.y - 400f;
            return item.localPosition.y - 20f >= bottom - 0.01f && item.localPosition.y + 20f <= bottom + 100f + 0.01f;
        };
        foreach (int i in new[] { 1, 9, 4, 0 })
        {
            EventSystem.current.SetSelectedGameObject(items[i].gameObject);
            float before = scroll.normalizedPosition.y;
            EngineHost.RunFrames(1);
            Assert.True(visible(items[i]), "item " + i + " at " + scroll.normalizedPosition.y);
            // Item 1 is already in view at the start, so selecting it must leave the scroll
            // unchanged.
            if (i == 1) Assert.Equal(before, scroll.normalizedPosition.y);
        }
        // Returning to item 0 puts the list exactly at its top.
        Assert.Equal(1f, scroll.normalizedPosition.y);
    }

    [Fact]
    public void CanvasControllerSwitchesTheListedBehavioursOnlyWhenTheCanvasFlips()
    {
        var canvas = new GameObject("HUD", typeof(Canvas)).GetComponent<Canvas>();
        var a = new GameObject("A").AddComponent<NewStereoscopicVision>();
        var b = new GameObject("B").AddComponent<NewStereoscopicVision>();
        a.enabled = b.enabled = false;
        var ctrl = canvas.gameObject.AddComponent<CanvasController>();
        ctrl.canvas = canvas;
        ctrl.mono = new List<MonoBehaviour> { a, b };

        // The behaviours start off under an enabled canvas, so the first frame switches them on.
        EngineHost.RunFrames(1);
        Assert.True(a.enabled && b.enabled);
        canvas.enabled = false;
        EngineHost.RunFrames(1);
        Assert.False(a.enabled || b.enabled);
        // Turned on by hand while the canvas stays off, a is left alone for three frames, because
        // the controller acts only when the canvas flips.
        a.enabled = true;
        EngineHost.RunFrames(3);
        Assert.True(a.enabled);
        Assert.False(b.enabled);
    }

    [Fact]
    public void PubliWindowShowsTheAdvertAndItsButtonOpensTheDownloadLink()
    {
        var controller = EngineHost.Controller("Publi");
        EngineHost.AddParameter(controller, "Show", AnimatorControllerParameterType.Bool);
        EngineHost.AddState(controller, "Hidden", 1f);
        // The icon is a real PNG read through a file URL, so it can load within the two frames.
        var icon = Path.Combine(Application.persistentDataPath, "icon.png");
        File.WriteAllBytes(icon, new Texture2D(2, 2).EncodeToPNG());
        var oldImage = new Texture2D(1, 1);
        var window = EngineHost.Build(() =>
        {
            var go = new GameObject("Publi", typeof(Animator));
            go.GetComponent<Animator>().runtimeAnimatorController = controller;
            var w = go.AddComponent<PubliWindow>();
            w.Icon = new GameObject("Icon", typeof(RawImage)).GetComponent<RawImage>();
            w.LargeImage = new GameObject("Large", typeof(RawImage)).GetComponent<RawImage>();
            w.LargeImage.texture = oldImage;
            w.GameTitle = new GameObject("Title", typeof(Text)).GetComponent<Text>();
            w.webURL = new GameObject("Download", typeof(WebURL)).GetComponent<WebURL>();
            return w;
        });
        var data = new PubliData { GameTitle = "Snow Race", IconURL = "file://" + icon, LargeImageURL = "https://example.com/big.png", DownloadURL = "https://example.com/game" };

        window.ApplyData(data, window);
        window.Show(true);
        EngineHost.RunFrames(2);

        Assert.Equal("Snow Race", window.GameTitle.text);
        Assert.NotNull(window.Icon.texture);
        // The large image comes from a remote address and has not replaced the old texture at this
        // point.
        Assert.Same(oldImage, window.LargeImage.texture);
        Assert.True(window.animator.GetBool("Show"));
        // OpenLink opens the download address, which shows up as the log line that CaptureLog
        // collects.
        Assert.Contains("Application.OpenURL: https://example.com/game", CaptureLog(window.webURL.OpenLink));
    }

    [Fact]
    public void ScrollRectExtensionsGivesTheContentOffsetThatBringsAChildIntoView()
    {
        var sr = new GameObject("List", typeof(ScrollRect)).GetComponent<ScrollRect>();
        sr.viewport = Rect("Viewport", sr.transform, 100f, 10f);
        var child = Rect("Item", sr.viewport, 40f, -200f);

        // In the list's space the child sits at 10 − 200 = −190, so the content must move up 190
        // to bring it to the origin; x stays 0.
        Assert.Equal(new Vector2(0f, 190f), sr.GetSnapToPositionToBringChildIntoView(child));
    }
}
