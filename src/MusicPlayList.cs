using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Menu music: plays the songs in order through the cross fader, wrapping after the last. When a
/// song ends (the cross fader is not looping) the next one starts.
/// </summary>
public class MusicPlayList : MonoBehaviour
{
    public AudioCrossFade crossFade;

    /// <summary>
    /// Resources paths of the songs, in playing order.
    /// </summary>
    public List<string> Songs = new List<string>();

    int current = -1;
    AudioClip currentClip;

    private void Awake()
    {
        if (crossFade == null)
        {
            crossFade = GetComponent<AudioCrossFade>();
        }
    }

    /// <summary>
    /// True while one of the list's songs is the cross fader's playing track; other music on the
    /// same cross fader (a race's ambient music) does not count.
    /// </summary>
    public bool IsPlaying()
    {
        return IsCurrentSong() && crossFade.CurrentAudioSource.isPlaying;
    }

    public void PlayNextSong()
    {
        current = (current + 1) % Songs.Count;
        currentClip = Resources.Load<AudioClip>(Songs[current]);
        crossFade.PlayMusic(this, currentClip);
    }

    bool IsCurrentSong()
    {
        return currentClip != null && crossFade.GetCurrentAudio() == currentClip;
    }

    private void Update()
    {
        // Only the end of the list's own song moves on; once other music replaced it, the list
        // waits for the next PlayNextSong.
        if (IsCurrentSong() && !crossFade.CurrentAudioSource.isPlaying)
        {
            PlayNextSong();
        }
    }
}
