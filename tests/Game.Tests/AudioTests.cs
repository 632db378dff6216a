/*
 * Covers two kinds of audio component. AudioCrossFade fades one AudioSource out and the other in,
 * and the test times the fade in frames. The sound components on a button, dropdown, slider and
 * toggle play a clip on select, on click or on a change of value. Each test builds GameObjects,
 * runs frames through EngineHost and reads AudioSource state. Silence runs a frame between checks,
 * so a sound that is still playing from an earlier step is not taken for a new one.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

public class AudioTests : GameTest
{
    [Fact]
    public void AudioCrossFadeFadesTheOldTrackOutAndTheNewOneIn()
    {
        var music = EngineHost.Build(() =>
        {
            // Two AudioSources on one object; the fade switches them between the current channel
            // and the free channel.
            var go = new GameObject("Music", typeof(AudioSource), typeof(AudioSource));
            var fade = go.AddComponent<AudioCrossFade>();
            var sources = go.GetComponents<AudioSource>();
            fade.Player1 = sources[0];
            fade.Player2 = sources[1];
            return fade;
        });
        Assert.Equal(0f, music.Player1.volume);
        Assert.Equal(0f, music.Player2.volume);
        var first = Resources.Load<AudioClip>("Music/Snow");
        var second = Resources.Load<AudioClip>("Music/Desert");

        music.PlayMusic(music, first);
        // The three-second case below counts 90 frames as 1.5 seconds, so these checks fit a
        // default fade of about one second. After 90 frames (1.5 s) the first track is near full
        // volume.
        EngineHost.RunFrames(90);
        var a = music.CurrentAudioSource;
        Assert.Same(first, music.GetCurrentAudio());
        Assert.True(a.isPlaying && a.loop);
        Assert.True(a.volume > 0.95f);

        music.PlayMusic(music, second);
        Assert.NotSame(a, music.CurrentAudioSource);
        // PlayMusic switches the roles at once: the source that was playing becomes the free
        // channel, and the other one takes the new clip.
        Assert.Same(a, music.FreeChannelAudioSource);
        EngineHost.RunFrames(30);
        Assert.InRange(music.CurrentAudioSource.volume, 0.3f, 0.7f);
        // 30 frames (0.5 s) into a fade of about one second, both volumes are near 0.5.
        Assert.InRange(a.volume, 0.3f, 0.7f);
        EngineHost.RunFrames(60);
        Assert.Same(second, music.CurrentAudioSource.clip);
        // The fade must end exactly at 1 and 0, not just near them, which is why a tuple equality
        // is used.
        Assert.Equal((1f, 0f), (music.CurrentAudioSource.volume, a.volume));

        // A three-second fade is half done after a second and a half.
        music.FadeTime = 3f;
        music.PlayMusic(music, first);
        EngineHost.RunFrames(90);
        Assert.InRange(music.CurrentAudioSource.volume, 0.4f, 0.6f);
        // The 90 frames before and these 100 add up to 190 frames, about 3.17 seconds, which is
        // past the 3-second fade.
        EngineHost.RunFrames(100);
        Assert.Equal((1f, 0f), (music.CurrentAudioSource.volume, music.FreeChannelAudioSource.volume));
    }

    /// <summary>
    /// Sends the select event straight to the component's GameObject through ExecuteEvents, with a
    /// BaseEventData that has no event system.
    /// </summary>
    static void Select(Component c) { ExecuteEvents.Execute(c.gameObject, new BaseEventData(null), ExecuteEvents.selectHandler); }

    // A one-shot of a clip with no sound data lasts until the frame's audio update.
    static void Silence() { EngineHost.RunFrames(1); }

    [Fact]
    public void SoundButtonPlaysOnSelectAndClickUnlessTheNextSelectIsIgnored()
    {
        var button = new GameObject("Play", typeof(Button));
        var sound = button.AddComponent<SoundButton>();
        // Only Button and SoundButton were added, so the AudioSource, its "Pop" clip and its "FX"
        // mixer group checked below come from SoundButton's setup during this first frame.
        EngineHost.RunFrames(1);
        var source = button.GetComponent<AudioSource>();
        Assert.Equal("Pop", source.clip.name);
        Assert.Equal("Drok1", sound.onSelect.name);
        Assert.Equal("FX", source.outputAudioMixerGroup.name);
        Assert.False(source.isPlaying);

        Select(button.GetComponent<Button>());
        // No frame ran after Select, so the sound has to start inside the select handler.
        Assert.True(source.isPlaying);
        Silence();

        sound.ignoreNext = true;
        Select(button.GetComponent<Button>());
        Assert.False(source.isPlaying);
        // ignoreNext skips one select only: nothing plays and the flag clears itself, so the click
        // that follows plays again.
        Assert.False(sound.ignoreNext);

        ExecuteEvents.Execute(button, new PointerEventData(null), ExecuteEvents.pointerClickHandler);
        Assert.True(source.isPlaying);
    }

    [Fact]
    public void SoundDropDownSliderAndToggleSoundOnEveryValueChange()
    {
        var dropdown = new GameObject("Quality", typeof(Dropdown)).GetComponent<Dropdown>();
        dropdown.AddOptions(new System.Collections.Generic.List<string> { "Low", "High" });
        dropdown.gameObject.AddComponent<SoundDropDown>();
        var slider = new GameObject("Volume", typeof(Slider)).GetComponent<Slider>();
        slider.gameObject.AddComponent<SoundSlider>();
        var toggle = new GameObject("Vibration", typeof(Toggle)).GetComponent<Toggle>();
        toggle.gameObject.AddComponent<SoundToogle>();
        EngineHost.RunFrames(1);

        // Each value differs from the widget's start (dropdown 0, slider 0). Slider.Set returns
        // without invoking onValueChanged when the value is unchanged, so an equal value would
        // play nothing.
        dropdown.value = 1;
        slider.value = 0.5f;
        ExecuteEvents.Execute(toggle.gameObject, new PointerEventData(null), ExecuteEvents.pointerClickHandler);
        foreach (Component c in new Component[] { dropdown, slider, toggle })
            Assert.True(c.GetComponent<AudioSource>().isPlaying, c.name);
        Silence();

        foreach (Component c in new Component[] { dropdown, slider, toggle })
        {
            // The same sound components also play on select, and all of them go through the "FX"
            // mixer group.
            Select(c);
            Assert.True(c.GetComponent<AudioSource>().isPlaying, c.name);
            Assert.Equal("FX", c.GetComponent<AudioSource>().outputAudioMixerGroup.name);
        }
    }
}
