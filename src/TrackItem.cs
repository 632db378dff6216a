/*
 * Serializable pairing of a piece type with its track and icon.
 */
using UnityEngine;

[System.Serializable]
public class TrackItem {
    public SceneCreator.PIECES PieceType;
    public SceneTrack Track;
    public Sprite Icon;
}
