/*
 * Holds the HUD's windscreen image and recommended-speed text for other components.
 */
using UnityEngine;
using UnityEngine.UI;

public class UserUI : MonoBehaviour
{
    public Image Cristal;
    public Text RecommendedSpeed;
}
