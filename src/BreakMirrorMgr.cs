/*
 * Fades an Image in as a Deformable's Damage rises and lets the player clear it by shaking the
 * device, or by pressing Fire1 in the editor. Damage above 0.2 activates the mirror. While active,
 * the image alpha follows Damage and shakes are counted. Once the count passes MaxShakes, OnShake
 * is raised, the image is cleared and all state resets, which also disables cristal.
 */
using UnityEngine;
using UnityEngine.UI;

public partial class BreakMirrorMgr : MonoBehaviour {

    public Image image;
    public float InterpolationValue = 10;

    public delegate void Callback(BreakMirrorMgr mgr,Deformable cristal);
    public event Callback OnShake;

    public Deformable cristal;
    public int CurrentShakesCounter;
    public int MaxShakes = 5;
    public bool Activated;


    private float accelerometerUpdateInterval = 1.0f / 60.0f;
    // The greater the value of LowPassKernelWidthInSeconds, the slower the
    // filtered value will converge towards current input sample (and vice versa).
    private float lowPassKernelWidthInSeconds = 1.0f;
    // This next parameter is initialized to 2.0 per Apple's recommendation.
    private float shakeDetectionThreshold = 2.0f;
    /// <summary>
    /// Start overwrites this with 1/60 ÷ 1 ≈ 0.0167 per frame.
    /// </summary>
    private float lowPassFilterFactor = 0.1f;
    private Vector3 lowPassValue;

    public float lastDamage;

    private void ClearMirror()
    {
        if (image == null)
        {
            image = GetComponent<Image>();
        }
        if (image != null)
            image.color = new Color(1, 1, 1, 0);
    }

    // Use this for initialization
    void Start()
    {
        lowPassFilterFactor = accelerometerUpdateInterval / lowPassKernelWidthInSeconds;
        // Squared so the check can use sqrMagnitude without a square root: 2 becomes 4.
        shakeDetectionThreshold *= shakeDetectionThreshold;
        lowPassValue = Input.acceleration;
        
        // Hides the image before any damage has been seen.
        ClearMirror();
    }

    // Update is called once per frame
    void Update()
    {
        UpdateMirror();
        UpdateShake();
    }

    float prevFire1 = 0;
    bool prevShaking;
    public void UpdateShake()
    {
        if (!Activated)
            return;

        if (Application.isEditor)
        {
            // Counts only the frame the button is first pressed, so holding it counts once.
            if (Input.GetAxis("Fire1") != 0 && prevFire1 == 0)
            {
                CurrentShakesCounter++;
                // The check is strictly greater, so with MaxShakes 5 the sixth shake triggers it.
                if (CurrentShakesCounter > MaxShakes)
                {
                    OnShaked();
                }
            }
            prevFire1 = Input.GetAxis("Fire1");
        }

        // Update acceleration
        Vector3 acceleration = Input.acceleration;
        // Low pass filter
        lowPassValue = Vector3.Lerp(lowPassValue, acceleration, lowPassFilterFactor);
        // Compute the difference
        Vector3 deltaAcceleration = acceleration - lowPassValue;

        // As with Fire1, a jolt counts once, on the frame it first goes over the threshold.
        bool shaking = deltaAcceleration.sqrMagnitude >= shakeDetectionThreshold;
        if (shaking && !prevShaking)
        {
            CurrentShakesCounter++;
            if (CurrentShakesCounter > MaxShakes)
            {
                OnShaked();
            }
        }
        prevShaking = shaking;
    }


    public void ResetShake()
    {
        lastDamage = 0;
        lowPassValue = Vector3.zero;
        CurrentShakesCounter = 0;
        Activated = false;
        cristal.Damage = 0;
        cristal.enabled = false;
    }

    private void OnShaked()
    {
        if (OnShake != null)
        {
            OnShake(this, cristal);
        }
        // Alpha drops straight to 0 instead of fading out.
        ClearMirror();
        ResetShake();
    }

    
    private void UpdateMirror()
    {
        if (image == null || cristal == null)
            return;

        float value = cristal.Damage;
        // OnChangeDamage runs only on frames where Damage differs from the previous frame.
        if (lastDamage != value)
        {
            OnChangeDamage(value);
        }

        if (Activated)
        {
            Color currentColor = image.color;
            Color targetColor = new Color(1, 1, 1, cristal.Damage);
            // A factor of 10·dt (about 0.167 at 60 fps) closes roughly a sixth of the remaining
            // gap each frame.
            image.color = Color.Lerp(currentColor, targetColor, InterpolationValue * Time.deltaTime);
        }

        lastDamage = value;
    }

    private void OnChangeDamage(float value)
    {
        // Activation is one-way; only ResetShake clears it.
        if (!Activated && value > 0.2f)
        {
            Activated = true;
        }
    }


}
