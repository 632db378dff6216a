// Stand-in for MediaPlayerCtrl of the video-texture player plug-in: the player component that the ad
// player (PubliPlayer) drives. Nothing is decoded or played here: a video that is asked for fails on the
// next frame through OnVideoError, so callers take their error path; duration and seek position stay 0.
using System;
using UnityEngine;

public class MediaPlayerCtrl : MonoBehaviour
{
    public enum MEDIAPLAYER_ERROR
    {
        NONE,
        NO_VIDEO_PLAYBACK
    }

    public Action OnEnd;
    public Action<MEDIAPLAYER_ERROR, MEDIAPLAYER_ERROR> OnVideoError;

    public float m_fVolume = 1f;

    string pendingFile;

    public void SetVolume(float volume)
    {
        m_fVolume = volume;
    }

    // Stopping is not the end of the video: OnEnd is not raised, and a pending failure is dropped.
    public void Stop()
    {
        pendingFile = null;
    }

    // Fraction of the video played: nothing is ever played.
    public float GetSeekBarValue()
    {
        return 0f;
    }

    // Length in milliseconds; 0 means unknown, as no video is ever opened.
    public int GetDuration()
    {
        return 0;
    }

    // Called by MediaPlayerFullScreenCtrl.Play. The failure is reported on the next Update, after the
    // caller has finished setting itself up for playback.
    internal void Open(string file)
    {
        pendingFile = file;
    }

    void Update()
    {
        if (pendingFile == null)
            return;
        string file = pendingFile;
        pendingFile = null;
        Debug.LogWarning("MediaPlayerCtrl: cannot play '" + file + "': there is no video playback here");
        if (OnVideoError != null)
            OnVideoError(MEDIAPLAYER_ERROR.NO_VIDEO_PLAYBACK, MEDIAPLAYER_ERROR.NONE);
    }
}
