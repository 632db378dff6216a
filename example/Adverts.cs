// The host part: the game's own adverts: the in-house advert prefab that UnityAdsTest shows (PubliPlayer: the video
// with its countdown, sound and close buttons, and the end card, PubliWindow, with the advertised game's download
// link), and the cross-marketing offer of the main menu scene.
using UnityEngine;
using UnityEngine.UI;

public static class Adverts
{
    public static GameObject InHouse()
    {
        return EngineHost.RegisterPrefab("Prefabs/Ads/FenvilinAds", () =>
        {
            var go = Build.Obj("FenvilinAds", null, typeof(RectTransform), typeof(Canvas));
            var player = go.AddComponent<PubliPlayer>();
            player.camera = Build.Add<Camera>("VideoCamera", go.transform);
            var video = Build.Obj("Video", go.transform, typeof(MediaPlayerCtrl));
            player.Controller = video.AddComponent<MediaPlayerFullScreenCtrl>();
            player.Controller.control = video.GetComponent<MediaPlayerCtrl>();
            player.VideoObjects.Add(video);

            player.SoundButton = Build.Button("Sound", go.transform, player, "OnPressSoundButton");
            player.VolumenImage = player.SoundButton.GetComponent<Image>();
            player.RemainingSeconds = Build.Text("Seconds", Build.Obj("Countdown", go.transform, typeof(RectTransform)).transform);
            player.CloseButton = Build.Button("CloseAdvert", go.transform, player, "OnCloseVideo");

            var card = Build.Obj("EndCard", go.transform, typeof(RectTransform));
            Build.Animator(card, Controllers.Cycle("EndCard", "Show", "Hidden", "Showing", "Shown", "Hidding"));
            var window = card.AddComponent<PubliWindow>();
            window.Icon = Build.Add<RawImage>("Icon", card.transform);
            window.LargeImage = Build.Add<RawImage>("LargeImage", card.transform);
            window.GameTitle = Build.Text("GameTitle", card.transform);
            var download = Build.Button("Download", card.transform);
            window.webURL = download.gameObject.AddComponent<WebURL>();
            EngineHost.AddPersistentListener(download.onClick, window.webURL, "OpenLink");
            window.DownloadButtonText = Build.Text("Text", download.transform);
            player.publiWindow = window;
            return go;
        });
    }

    // The offer of another game of the maker, in the main menu.
    public static void CrossMarketing(Transform parent)
    {
        var offer = Build.Button("CrossMarketing", parent);
        EngineHost.AddPersistentListener(offer.onClick, offer.gameObject.AddComponent<CrossMarketing>(), "OnCrossMarketing");
    }
}
