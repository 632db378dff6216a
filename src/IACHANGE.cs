/*
 * Holds tuning values for an AutomaticDriver, combines sets of them, and writes a set back onto a
 * driver. SetFromDriver captures a driver's current values into an IAPARAMETERS. The * operator
 * merges that set with another set, such as one of the three held by IALEVELS. IAMODE then stores
 * the result and applies it in ActivateMode.
 */
using UnityEngine;
using UnityEngine.Events;

[System.Serializable]
public class IAPARAMETERS
{
    public float BrakingForce = 1f;
    public float LimitSpeedMultiplier = 1f;
    public float COM = 1f;
    public float NormalSpeed = 1f;
    public float TurboSpeed = 1f;
    public float mass = 1f;
    public float gravityFaker = 0f;
    public float gas = 1f;
    public float angularDrag = 0.01f;

    /// <summary>
    /// Most fields multiply, but angularDrag and gravityFaker add. For example, NormalSpeed 50 *
    /// 1.2 gives 60, while angularDrag 0.05 + 0.01 gives 0.06.
    /// </summary>
    public static IAPARAMETERS operator *(IAPARAMETERS p1, IAPARAMETERS p2)
    {
        return new IAPARAMETERS()
        {
            NormalSpeed = p1.NormalSpeed * p2.NormalSpeed,
            TurboSpeed = p1.TurboSpeed * p2.TurboSpeed,
            mass = p1.mass * p2.mass,
            gas = p1.gas * p2.gas,
            COM = p1.COM * p2.COM,
            LimitSpeedMultiplier = p1.LimitSpeedMultiplier * p2.LimitSpeedMultiplier,
            BrakingForce = p1.BrakingForce * p2.BrakingForce,
            angularDrag = p1.angularDrag + p2.angularDrag,
            gravityFaker = p1.gravityFaker + p2.gravityFaker
        };
    }

    public void SetFromDriver(AutomaticDriver driver)
    {
        NormalSpeed = driver.maxspeed;
        TurboSpeed = driver.maxspeedOnTurbo;
        mass = driver.body.mass;
        gas = driver.gasInputMultiplier;
        // Only the local y of the centre-of-mass transform is kept.
        COM = driver.COM.localPosition.y;
        BrakingForce = driver.brakeForce;
        angularDrag = driver.body.angularDrag;

        // These two are not read from the driver, so they are reset to their neutral values for
        // the operator: 1 for multiplying and 0 for adding.
        LimitSpeedMultiplier = 1;
        gravityFaker = 0;
    }
}

[System.Serializable]
public class IAMODE
{
    public IAPARAMETERS Parameters;

    public void InitializeParameters(IAPARAMETERS parameters)
    {
        Parameters = parameters;
    }

    public void ActivateMode(AutomaticDriver driver)
    {
        // If GetLevel returns 1 there is no cut. If it returns 0.5 the cut is 20, so a TurboSpeed
        // of 100 becomes 80.
        var turboSpeedCut = (40f*(1-GameDatabase.Singleton.GetLevel()));
        driver.maxspeed = Parameters.NormalSpeed;
        driver.maxspeedOnTurbo = Parameters.TurboSpeed - turboSpeedCut;
        driver.body.mass = Parameters.mass;
        driver.gasInputMultiplier = Parameters.gas;
        // Only y is replaced; the x and z of the centre of mass are kept. angularDrag,
        // LimitSpeedMultiplier and gravityFaker are not applied here.
        var com = driver.COM.transform.localPosition;
        com.y = Parameters.COM;
        driver.COM.localPosition = com;
        driver.brakeForce = Parameters.BrakingForce;
    }
}

public class IALEVELS : MonoBehaviour
{
    public IAPARAMETERS HARD_LEVEL_MULTIPLIERS;
    public IAPARAMETERS NORMAL_LEVEL_MULTIPLIERS;
    public IAPARAMETERS EASY_LEVEL_MULTIPLIERS;
}
