/*
 * Serializable records of a game's title and its download, icon, image and video URLs, grouped in
 * a list beside a TimeForRemove value.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class PubliData
{
    public string DownloadURL;
    public string GameTitle;
    public string IconURL;
    public string LargeImageURL;
    public string VideoURL;
}

[Serializable]
public class PubliDataContainer
{
    public float TimeForRemove = 0.25f;
    public List<PubliData> AllContent = new List<PubliData>();
}
