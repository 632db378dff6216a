using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Speedometer of the followed car: the bar fills with the driver's speed, full at its top speed
/// with turbo.
/// </summary>
public class SpeedController : MonoBehaviour
{
    public AutomaticDriver driver;
    public Image Bar;

    private void LateUpdate()
    {
        if (driver)
        {
            Bar.fillAmount = driver.speed / driver.maxspeedOnTurbo;
        }
    }
}
