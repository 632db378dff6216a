using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One row of the multiplayer lobby list. The lobby screens fill its texts and image and keep the
/// player's driver/car choice in info.
/// </summary>
public class ScrollPlayerItem : MonoBehaviour
{
    public Text Ip;
    /// <summary>
    /// The 1-based lobby slot, as text.
    /// </summary>
    public Text PlayerID;
    public Text PlayerName;
    public Text CarName;
    public Image image;

    public PlayerInfo info;
}
