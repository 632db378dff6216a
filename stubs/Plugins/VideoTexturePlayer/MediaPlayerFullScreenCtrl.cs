// Stand-in for MediaPlayerFullScreenCtrl of the video-texture player plug-in: holds the player component
// and the file to show full screen, and starts it. See MediaPlayerCtrl: nothing is really played.
using UnityEngine;

public class MediaPlayerFullScreenCtrl : MonoBehaviour
{
    public MediaPlayerCtrl control;
    public string Video1URL;

    public void Play()
    {
        control.Open(Video1URL);
    }
}
