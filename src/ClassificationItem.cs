using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One row of the league standings that TournamentScreen fills: position, driver, car, driver
/// picture and points; Mark and Mano single out the user's row.
/// </summary>
public class ClassificationItem : MonoBehaviour
{
    public Image Mark;
    public Image Mano;
    public Text Position;
    public Text PlayerName;
    public Text CarName;
    public Image Image;
    public Text Points;
}
