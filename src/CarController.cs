using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The car's own driving on its Rigidbody: gas, brake, handbrake and turbo change the speed along
/// the car's forward, steer turns it like a bicycle model, and the wheels hold it on the ground
/// found by a ray down from each of them. Speeds (speed, maxspeed, maxspeedOnTurbo) are km/h;
/// Acceleration and brakeForce are m/s².
/// </summary>
public class CarController : MonoBehaviour
{
    [Header("* CC INPUTS")]
    public float steerInput;//Steering angle of the front wheels in degrees, from -steerAngle to steerAngle
    public float gasInput;//Throttle, 0 to 1
    public float brakeInput;//Brake, 0 to 1
    public float handbrakeInput;//Handbrake; any large value holds the car still
    public float turboBoost;//0 without turbo; while boosting the engine gives (1 + turboBoost) times its power
    public bool autoReverse = true;//Braking while stopped drives backwards

    [Header("* CC PARAMS")]
    public float steerAngle = 30f;//Largest steering angle, in degrees
    public float Acceleration = 8f;//Engine acceleration at full gas, m/s²
    public float brakeForce = 20f;//Deceleration at full brake, m/s²
    public float maxspeed = 100f;//km/h
    public float maxspeedOnTurbo = 130f;//km/h
    public Transform COM;//Centre of mass marker
    public List<WheelController> wheelControllerList = new List<WheelController>();
    public AudioSource _audioSource;//Engine sound

    [Header("* CC STATES")]
    public float speed;//km/h
    public int WheelsOut;//Wheels that do not touch the ground
    public bool CanPlaySounds = true;
    public bool IsByNetControlled;
    public Vector3 ReloadPos;
    public Quaternion ReloadQuat = Quaternion.identity;

    // Each wheel's centre sits this far above the ground; a wheel touches it while it is no more
    // than SuspensionTravel farther away.
    private const float WheelRadius = 0.35f;
    private const float SuspensionTravel = 0.25f;
    // Rays start this far above a wheel, so a wheel that has sunk a little into a road box still
    // finds it (a ray that starts inside a box does not hit it).
    private const float RayLift = 1f;
    // Largest sideways deceleration the tyres give, and the sideways speed from which a wheel
    // counts as sliding.
    private const float LateralGrip = 40f;
    private const float SlideSpeed = 1f;
    // A spin about the car's up axis (e.g. from a banana) is capped like Unity's default
    // Rigidbody.maxAngularVelocity and worn down by the tyres while on the ground.
    private const float MaxSpin = 7f;
    private const float SpinGrip = 6f;
    private const float DefaultWheelBase = 2.5f;
    private const float KmhPerMs = 3.6f;

    private Rigidbody rigid;
    private bool engineOn = true;
    private float wheelBase = DefaultWheelBase;
    private bool? kinematicWhenEnabled;//The body's isKinematic from before the car was switched off; null while on

    protected virtual void Awake()
    {
        rigid = GetComponent<Rigidbody>();
        if (wheelControllerList.Count == 0)
        {
            wheelControllerList.AddRange(GetComponentsInChildren<WheelController>());
        }
    }

    protected virtual void Start()
    {
        ReloadPos = transform.position;
        ReloadQuat = transform.rotation;
        wheelBase = MeasureWheelBase();
    }

    /// <summary>
    /// Reads the driver's inputs each frame. The base is the manual car: Horizontal steers,
    /// Vertical gives gas forward and brake backward.
    /// </summary>
    protected virtual void Inputs()
    {
        float vertical = Input.GetAxis("Vertical");
        steerInput = Input.GetAxis("Horizontal") * steerAngle;
        gasInput = Mathf.Clamp01(vertical);
        brakeInput = Mathf.Clamp01(-vertical);
    }

    protected virtual void Update()
    {
        Inputs();
        UpdateEngineSound();
    }

    protected virtual void FixedUpdate()
    {
        if (rigid.isKinematic)
            return;

        gasInput = Mathf.Clamp01(gasInput);

        Vector3 correction;
        Vector3 groundNormal;
        bool grounded = ProbeGround(out correction, out groundNormal);
        if (grounded)
        {
            Drive(correction, groundNormal);
        }
        else
        {
            for (int i = 0; i < wheelControllerList.Count; i++)
                wheelControllerList[i].Sliding = false;
        }

        speed = rigid.velocity.magnitude * KmhPerMs;
    }

    // Only FixedUpdate holds the car on its wheels, so a switched-off car is held where it stands
    // and its body is given back as it was when it is switched on again.
    private void OnDisable()
    {
        kinematicWhenEnabled = rigid.isKinematic;
        rigid.isKinematic = true;
    }

    private void OnEnable()
    {
        if (kinematicWhenEnabled.HasValue)
            rigid.isKinematic = kinematicWhenEnabled.Value;
        kinematicWhenEnabled = null;
    }

    public void SwitchOffEngine()
    {
        engineOn = false;
        gasInput = 0f;
    }

    public void SwitchOnEngine()
    {
        engineOn = true;
    }

    /// <summary>
    /// Casts a ray down each enabled wheel and counts WheelsOut. Returns whether any wheel touches,
    /// with the move that puts the touching wheels at their rest height and their mean ground
    /// normal.
    /// </summary>
    private bool ProbeGround(out Vector3 correction, out Vector3 groundNormal)
    {
        correction = Vector3.zero;
        groundNormal = Vector3.zero;
        int touching = 0;
        float lift = 0f;
        Vector3 up = transform.up;
        int groundMask = (1 << 0) | (1 << LayerMask.NameToLayer("WAY"));

        for (int i = 0; i < wheelControllerList.Count; i++)
        {
            WheelController wheel = wheelControllerList[i];
            // A detached wheel (DeactivateWheel) no longer carries the car.
            if (wheel == null || !wheel.enabled)
                continue;

            RaycastHit[] hits = Physics.RaycastAll(wheel.transform.position + up * RayLift, -up, RayLift + WheelRadius + SuspensionTravel, groundMask);
            for (int h = 0; h < hits.Length; h++)
            {
                RaycastHit hit = hits[h];
                // Only a surface the car can stand on counts: not a trigger, not the car itself,
                // and facing up rather than a side face met by a tilted ray.
                if (hit.collider.isTrigger || IsPartOfThisCar(hit.collider.transform) || Vector3.Dot(hit.normal, up) < 0.5f)
                    continue;
                touching++;
                lift += RayLift + WheelRadius - hit.distance;
                groundNormal += hit.normal;
                break;
            }
        }

        WheelsOut = wheelControllerList.Count - touching;
        if (touching == 0)
            return false;

        correction = up * (lift / touching);
        groundNormal = groundNormal.normalized;
        return true;
    }

    /// <summary>
    /// One physics step on the ground: the car sits on the ground, its speed along forward follows
    /// gas, turbo and brakes up to the top speed, the tyres take out the sideways speed, and the
    /// steering turns it.
    /// </summary>
    private void Drive(Vector3 correction, Vector3 groundNormal)
    {
        float dt = Time.fixedDeltaTime;

        transform.position += correction;
        Vector3 forward = transform.forward;
        Vector3 flatForward = (forward - groundNormal * Vector3.Dot(forward, groundNormal)).normalized;
        if (flatForward != Vector3.zero)
            transform.rotation = Quaternion.LookRotation(flatForward, groundNormal);

        forward = transform.forward;
        Vector3 right = transform.right;
        Vector3 up = transform.up;
        Vector3 velocity = rigid.velocity;
        float forwardSpeed = Vector3.Dot(velocity, forward);
        float sideSpeed = Vector3.Dot(velocity, right);
        // The ground stops a fall; a push away from it (a jump) is kept.
        float upSpeed = Mathf.Max(0f, Vector3.Dot(velocity, up));

        bool reversing = autoReverse && engineOn && brakeInput > 0f && gasInput <= 0f && forwardSpeed <= 0.3f;
        if (reversing)
        {
            if (-forwardSpeed * KmhPerMs < maxspeed)
                forwardSpeed -= brakeInput * Acceleration * dt;
        }
        else
        {
            float topSpeed = turboBoost > 0f ? maxspeedOnTurbo : maxspeed;
            if (engineOn && forwardSpeed * KmhPerMs < topSpeed)
                forwardSpeed += gasInput * Acceleration * (1f + turboBoost) * dt;
            float deceleration = (Mathf.Max(0f, brakeInput) + Mathf.Max(0f, handbrakeInput)) * brakeForce;
            forwardSpeed = MoveTowards(forwardSpeed, 0f, deceleration * dt);
        }

        bool sliding = Mathf.Abs(sideSpeed) > SlideSpeed || (handbrakeInput > 0f && Mathf.Abs(forwardSpeed) > 0.5f);
        sideSpeed = MoveTowards(sideSpeed, 0f, LateralGrip * dt);
        for (int i = 0; i < wheelControllerList.Count; i++)
            wheelControllerList[i].Sliding = sliding && wheelControllerList[i].enabled;

        rigid.velocity = forward * forwardSpeed + right * sideSpeed + up * upSpeed;

        // Bicycle model: yaw rate = speed / wheel base × tan(steer).
        float steer = Mathf.Clamp(steerInput, -steerAngle, steerAngle) * Mathf.Deg2Rad;
        float yaw = forwardSpeed / wheelBase * (float)System.Math.Tan(steer) * dt;
        Vector3 turned = forward * (float)System.Math.Cos(yaw) + right * (float)System.Math.Sin(yaw);
        transform.rotation = Quaternion.LookRotation(turned, up);

        // Roll and pitch spins are stopped by the ground; a spin about up wears off.
        float spin = Mathf.Clamp(Vector3.Dot(rigid.angularVelocity, up), -MaxSpin, MaxSpin);
        rigid.angularVelocity = up * MoveTowards(spin, 0f, SpinGrip * dt);
    }

    private void UpdateEngineSound()
    {
        if (_audioSource == null)
            return;
        if (CanPlaySounds && engineOn)
        {
            // Not while the game is paused (time stopped): the pause screen has paused the sound.
            if (!_audioSource.isPlaying && Time.timeScale > 0f)
            {
                _audioSource.loop = true;
                _audioSource.Play();
            }
            _audioSource.pitch = 1f + speed / Mathf.Max(1f, maxspeed);
        }
        else if (_audioSource.isPlaying)
        {
            _audioSource.Stop();
        }
    }

    /// <summary>
    /// Distance along the car between its front and rear wheels.
    /// </summary>
    private float MeasureWheelBase()
    {
        float min = float.MaxValue;
        float max = float.MinValue;
        for (int i = 0; i < wheelControllerList.Count; i++)
        {
            float z = transform.InverseTransformPoint(wheelControllerList[i].transform.position).z;
            min = Mathf.Min(min, z);
            max = Mathf.Max(max, z);
        }
        return max - min > 0.1f ? max - min : DefaultWheelBase;
    }

    private bool IsPartOfThisCar(Transform t)
    {
        for (; t != null; t = t.parent)
        {
            if (t == transform)
                return true;
        }
        return false;
    }

    private static float MoveTowards(float current, float target, float maxDelta)
    {
        if (Mathf.Abs(target - current) <= maxDelta)
            return target;
        return current + Mathf.Sign(target - current) * maxDelta;
    }
}
