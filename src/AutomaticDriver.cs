/*
 * Drives one car either through the base controller's own input handling or automatically along a
 * track that a TrackFollower supplies. Each physics step first checks whether an airborne car is
 * still over the track, then steers toward the follower's target through a PID factor and a curve,
 * and manages brake and gas for AI cars. The Inputs override runs, in order, turbo sound, editor
 * input, stall and off-track detection, and animator parameters. When the car is judged out or its
 * ragdoll fires, a coroutine takes over: it waits, resets the chassis, teleports to the stored
 * reload pose, nudges until the wheels sit over the track and waits for landing. The retargeting
 * flag and the two ManagedCoroutine handles are the shared state that keeps turbo, auto-steering
 * and repositioning from running at the same time.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Automatic driver class. Control one cute automobile.
/// Inherit from the Car Controller
/// </summary>
public class AutomaticDriver : CarController
{
	/// <summary>
	/// Only one of MapCamera and MissileCamera is active at a time: ActivateMissileCamera turns the
	/// map camera off, and DeactivateMissilCamera turns it back on.
	/// </summary>
	public EditorCamera MapCamera;
	public EditorCamera MissileCamera;
	/// <summary>
	/// Every Update sets the "Off" bool on this animator directly. OnAttachedDriver removes it from
	/// the animators list, so parameters broadcast to that list never reach it.
	/// </summary>
	public Animator HandAnimator;

    /// <summary>
    /// Sprite (picture of driver) of this car
    /// </summary>
    public Sprite MySprite;

    /// <summary>
    /// While WaitToReposition runs, this camera is deactivated if its target is this car, then
    /// placed behind the car again once the car has been repositioned.
    /// </summary>
    [Header("* AD CAMERAS")]
    public EditorCamera editorCamera;

    [Header("* AD SYSTEMS")]
    public Projector Proyector;
    public GadgetMgr gadgetMgr;
    /// <summary>
    /// Set by BreakMirror_OnShake. It is launched at once, or later by
    /// OnBreakCristalAnimationFinish when the animator callbacks exist.
    /// </summary>
    public Deformable cristal;
    public Marker marker;
    public BreakMirrorMgr breakMirror;
    public ChasisDamageMgr damageMgr;
    public Perception perception;
    public RagdollMgr _ragdoll;
    public TrackFollower follower;
    /// <summary>
    /// ManageEngine releases the brakes only when this is set and its Braking flag is false. When
    /// it is null, brake inputs are never cleared there.
    /// </summary>
    public IADriver IA;
    public ParticlesMgr ParticlesMgr;
    /// <summary>
    /// Converts the signed TurnAngle, in degrees, into a steering factor in UpdateAutoDrive.
    /// </summary>
    public NEWPID pid;

    [Header("* AD SOUND")]
    public AudioListener listener;
    public AudioSource TurboAudioSource;
    public AudioClip   PickPowerUp;
    public AudioClip   PickPowerUpFail;
    public AudioSource AudioExtra;

    [Header("* AD OBJECTS")]
    public Transform ParentTurboParticles;
    public Rigidbody body;//This player's rigidbody, used to get access of the body acceleration
    public Collider MainCollider;
    public MeshRenderer VisibleNode;
    public Transform Chair;
    /// <summary>
    /// Evaluated at |factor| / 360. The result scales steerAngle to give steerInput.
    /// </summary>
    public AnimationCurve TurnErrorCurve;
    /// <summary>
    /// Signed angle in degrees, on the flat plane, between the car's forward and the target. It is
    /// positive when the target lies to the right, because Cross(forward, right).y is +1.
    /// </summary>
    public float TurnAngle;

    [Header("* AD PARAMS")]
    public float gasInputMultiplier = 1f;//The gas power for use gas input
    public bool IamVisibleOnCamera = true;
    private float turboTimer = 1f;
    public float TurboMultiplier = 1.2f;//Turbo power of this player, you can use Acceleration flag to modified the Engine power instead, in this case use this to prevent drift on turbo
    public float TurboTime = 1f;//Time that will be boosted, in seconds
    /// <summary>
    /// Chooses which branch the Inputs override runs: the base input handling or ControlPath.
    /// </summary>
    public CONTROL_TYPE controlType = CONTROL_TYPE.PATH_CAR;
    public delegate void Callback(AutomaticDriver driver);
    /// <summary>
    /// Raised by PressTurbo on every call, even when a turbo is already running.
    /// </summary>
    public event Callback OnPressTurbo;
	public delegate void RepositionCallback(AutomaticDriver driver, Vector3 pos, Quaternion quat, int ReloadIndex);
	/// <summary>
	/// Raised after the car is teleported to its reload pose and before the nudge loop that looks
	/// for track under the wheels.
	/// </summary>
	public event RepositionCallback OnReposition;
	/// <summary>
	/// Raised by SitPlayer once the ragdoll has been parented back onto the chair.
	/// </summary>
	public event Callback OnSit;

	[Header("* AD STATES")]
    public Player.PLAYER_CLASS Class;//The human player may use this for get the class of this car
    /// <summary>
    /// Previous frame's all-wheels-out state. TransferJumpAnimation uses it to detect the moment of
    /// takeoff.
    /// </summary>
    private bool LastInAir;
    /// <summary>
    /// Grows while all four wheels are out. It resets on the takeoff edge and when every wheel
    /// touches the ground, and stays unchanged while only some wheels are out.
    /// </summary>
    public float timeInAir;

    /// <summary>
    /// Reused buffer holding the downward raycast hits that IsOnTrack checks, so no new list is
    /// made each step.
    /// </summary>
    private List<RaycastHit> completeList = new List<RaycastHit>();

    /// <summary>
    /// Every Transfer*Animations helper writes its parameter to each enabled, non-null animator in
    /// this list.
    /// </summary>
    public List<Animator> animators = new List<Animator>();

    /// <summary>
    /// Set when the exhaust pipe of this car is no longer attached
    /// </summary>
    public bool TurboDamaged;

    /// <summary>
    /// Behaviours enabled or disabled together by Activate.
    /// </summary>
    public List<MonoBehaviour> Systems = new List<MonoBehaviour>();

    public bool IsHuman;
    public bool PlayerIsHere = true;
    /// <summary>
    /// Ray distance to the matching track piece. IsOnTrack writes it only when it finds a match, so
    /// otherwise the last value stays.
    /// </summary>
    public float height;
    /// <summary>
    /// Backing field. Assigning through the activated property runs Activate before storing the
    /// value.
    /// </summary>
    public bool _activated;
    public RagdollMgr ragdoll
    {
        get
        {
            return _ragdoll;
        }
        set
        {
            _ragdoll = value;
            // The assigned ragdoll must not be null and must have an Animator in its children,
            // because this line reads the BehaviourCallbacks from that Animator.
            bhCallbacks = ragdoll.GetComponentInChildren<Animator>().GetBehaviour<BehaviourCallbacks>();
        }
    }
    private BehaviourCallbacks bhCallbacks;
    public bool activated
    {
        get
        {
            return _activated;
        }
        set
        {
            // Activate runs on every assignment, including the false one in Awake, and it also
            // clears the body's constraints.
            Activate(value);
            _activated = value;
        }
    }

    [Header("* AD COLLISIONS")]
    public LayerMask TerrainLayerMask;
    private float lastTurnAnimator;
    private float lastTurn;
    private bool UsingTurbo;
    /// <summary>
    /// The turbo state that NetworkPlayer sends from the owner and sets on the other peers.
    /// </summary>
    public bool useTurbo
    {
        get { return UsingTurbo; }
        set { UsingTurbo = value; }
    }
    /// <summary>
    /// Refreshed each FixedUpdate by IsOnTrack and read by IsOut.
    /// </summary>
    public bool isOnTrack = false;
    public bool turboParticlesOn;
    public bool retargeting = false;//If the driver is retargeting, is true, is false otherwise
    /// <summary>
    /// Seconds in a row with isOnTrack false. IsOut reports out once this passes 0.2 s.
    /// </summary>
    private float offTrackTime;
    /// <summary>
    /// Seconds the follower's TotalAdvance has stayed within 0.001. Past 3 s, IsOut reports out.
    /// </summary>
    public float TimeToAdvance;
    public float LastAdvance;
    public List<ParticleSystem> TurboParticleSystems = new List<ParticleSystem>();
    public List<GameObject> ImpactedSnowMans = new List<GameObject>();
    /// <summary>
    /// Kept so that DoRetarget, the finish-line branch and CancelTurbo can stop these coroutines
    /// early.
    /// </summary>
    private ManagedCoroutine useTurboCoroutine;
    private ManagedCoroutine WaitToRepositionCoroutine;
    public NetworkPlayer netPlayer;
    /// <summary>
    /// Waypoint index given back to the follower after a reposition.
    /// </summary>
    public int ReloadIndex;

    /// <summary>
    /// Fire2 axis value from the previous frame. A track change fires only on the frame the axis
    /// leaves zero.
    /// </summary>
    private float lastFire2;
    /// <summary>
    /// Makes the turbo top-speed cut in UpdateParticleSystem happen at most once.
    /// </summary>
    private bool downgraded;
    public float velocidadRotacionDeRueda = 10f;

    #region MonoBehaviour Functions
    /// <summary>
    /// UpdateRetarget overwrites these values on every frame the car is activated and not out, so
    /// values set here last only until the next such frame.
    /// </summary>
    public void SetReload(Vector3 pos, Quaternion q, int index)
    {
        ReloadIndex = index;
        ReloadPos = pos;
        ReloadQuat = q;
    }

    public void PlayPickedPowerFail(float pitch = 1f)
    {
        // If a clip is already playing, this sound is dropped rather than cutting the other one
        // off.
        if (AudioExtra != null && !AudioExtra.isPlaying)
        {
            AudioExtra.pitch = pitch;
            AudioExtra.clip = PickPowerUpFail;
            AudioExtra.Play();
        }
    }

    public void PlayPickedPowerUp(float pitch = 1f)
    {
        if (AudioExtra != null && !AudioExtra.isPlaying)
        {
            AudioExtra.pitch = pitch;
            AudioExtra.clip = PickPowerUp;
            AudioExtra.Play();
        }
    }

    /// <summary>
    /// Enables or disables every listed system to match yes. The body's constraints are cleared in
    /// both cases.
    /// </summary>
    public void Activate(bool yes)
    {
        foreach (MonoBehaviour a in Systems)
        {
            a.enabled = yes;
        }
        this.body.constraints = RigidbodyConstraints.None;
    }

    /// <summary>
    /// follower and breakMirror are subscribed here, so both must already be assigned before Awake
    /// runs. Start later assigns follower again from the children.
    /// </summary>
    protected override void Awake()
    {
        // Goes through the property, so every entry in Systems starts disabled.
        activated = false;
        netPlayer = GetComponent<NetworkPlayer>();
        Proyector = GetComponentInChildren<Projector>();
        gadgetMgr = GetComponentInChildren<GadgetMgr>();
        perception = FindObjectOfType<Perception>();
        marker = GetComponentInChildren<Marker>();
        breakMirror = GetComponentInChildren<BreakMirrorMgr>();
        // Needs a direct child named "PhysicNode" that has a Collider. Without it this line
        // throws.
        MainCollider = transform.Find("PhysicNode").GetComponent<Collider>();
        damageMgr = GetComponentInChildren<ChasisDamageMgr>();
        IA = GetComponentInChildren<IADriver>();
        listener = GetComponentInChildren<AudioListener>();
        ParticlesMgr = GetComponentInChildren<ParticlesMgr>();
        follower.OnNewLap += Follower_OnNewLap;
        follower.OnArriveToMeta += Follower_OnArriveToMeta;
        breakMirror.OnShake += BreakMirror_OnShake;
        base.Awake();
    }

    /// <summary>
    /// Only the local player's instance sends the arrival command, so it is sent once rather than
    /// by every peer.
    /// </summary>
    private void Follower_OnArriveToMeta(TrackFollower follower)
    {
        if (netPlayer != null)
            if (netPlayer.isLocalPlayer)
            {
                netPlayer.CmdArriveToMeta(true);
            }
    }

    /// <summary>
    /// Removes the "Romper_Cristal" update callback so that a pending glass launch does not fire
    /// after a reposition.
    /// </summary>
    private void UnRegisterAnimationCallbacks()
    {
        if (bhCallbacks != null)
        {
            bhCallbacks.SetEventCallback(BehaviourCallbacks.EVENT.ON_UPDATE, Animator.StringToHash("Romper_Cristal"), null);
        }
    }
    /// <summary>
    /// True if any wheel reports sliding. With no wheels it returns false.
    /// </summary>
    public bool isSliding()
    {
        foreach (WheelController wc in wheelControllerList)
        {
            if (wc.Sliding) return true;
        }
        return false;
    }

    /// <summary>
    /// Runs on each update of the state. Once the state passes 65% of its normalized time, it
    /// launches the glass with 300 of forward acceleration and removes itself, so the launch
    /// happens once.
    /// </summary>
    public void OnBreakCristalAnimationFinish(BehaviourCallbacks bh, Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        if (stateInfo.normalizedTime > 0.65f)
        {
            if (cristal != null)
            {
                cristal.Launch();
                cristal.body.AddForce(transform.forward * 300f, ForceMode.Acceleration);
            }
            bhCallbacks.SetEventCallback(BehaviourCallbacks.EVENT.ON_UPDATE, Animator.StringToHash("Romper_Cristal"), null);
        }
    }
    /// <summary>
    /// Without animator callbacks the glass is launched at once with 200 of acceleration. With
    /// callbacks, the launch waits until the break animation reaches 65%. The BreakCristal trigger
    /// and the network notice happen in both cases.
    /// </summary>
    public void BreakMirror_OnShake(BreakMirrorMgr mgr, Deformable cristal)
    {
        this.cristal = cristal;
        if (cristal != null && bhCallbacks == null)
        {
            cristal.Launch();
            cristal.body.AddForce(transform.forward * 200f, ForceMode.Acceleration);
        }
        else if (bhCallbacks != null)
        {
            bhCallbacks.SetEventCallback(BehaviourCallbacks.EVENT.ON_UPDATE, Animator.StringToHash("Romper_Cristal"), OnBreakCristalAnimationFinish);
        }

        TransferTriggersAnimations(animators, "BreakCristal");
        if (netPlayer != null)
            if (netPlayer.isLocalPlayer)
            {
                netPlayer.CmdOnShake();
            }
    }
    private void Follower_OnNewLap(TrackFollower follower)
    {
    }



    /// <summary>
    /// _audioSource, TurboAudioSource and AudioExtra must all be assigned.
    /// </summary>
    public void ActivateAudioSource(bool yes)
    {
        _audioSource.enabled = yes;
        TurboAudioSource.enabled = yes;
        AudioExtra.enabled = yes;
    }

    /// <summary>
    /// Without a VisibleNode the car always counts as visible.
    /// </summary>
    public bool IamVisible()
    {
        if (VisibleNode != null)
            return (VisibleNode.isVisible);
        return true;
    }

    /// <summary>
    /// Fires only for a local, non-net-controlled car with a current waypoint and a ragdoll that is
    /// not yet active. Example: a car lying on its roof is 180° from the track's up, which is at
    /// least 90°, so the ragdoll is activated. At 30° of tilt nothing happens.
    /// </summary>
    public void InitRagdoll()
    {
        if (ragdoll && !ragdoll.RagdollActivated && follower.CurrentWaypoint != null && !IsByNetControlled)
        {
            float angle = Vector3.Angle(follower.TargetUp, transform.up);
            if (angle < 90f) return;
            ragdoll.ActivateRagdoll(true);
            if (netPlayer != null)
                netPlayer.CmdActivateRagdoll(true);
        }
    }

    /// <summary>
    /// Turning the ragdoll off is followed by SitPlayer, which puts the driver back on the chair.
    /// </summary>
    public void ResetRagdoll()
    {
        if (ragdoll)
        {
            ragdoll.ActivateRagdoll(false);
            SitPlayer();
        }
    }


    /// <summary>
    /// Stops each wheel collider from colliding with the car's own body collider. Start calls this
    /// with true.
    /// </summary>
    public void IgnoreCollisionOfWheelsWithMainCollider(bool yes)
    {
        foreach (WheelController wc in wheelControllerList)
        {
            Physics.IgnoreCollision(wc.wc, MainCollider, yes);
        }
    }

    /// <summary>
    /// Requires ragdoll and Chair to be set. The driver is snapped to the chair's origin and
    /// rotation.
    /// </summary>
    public void SitPlayer()
    {
        ragdoll.transform.parent = Chair.transform;
        ragdoll.transform.localPosition = Vector3.zero;
        ragdoll.transform.localRotation = Quaternion.identity;
        if (OnSit != null)
            OnSit(this);

    }
    /// <summary>
    /// body and follower are fetched here, after Awake has already used follower.
    /// ParentTurboParticles must be assigned.
    /// </summary>
    protected override void Start()
    {
        IgnoreCollisionOfWheelsWithMainCollider(true);

        if (damageMgr != null)
        {
            damageMgr.tuboEscape.OnDestroyed += TuboEscape_OnDestroyed;
        }

        body = GetComponent<Rigidbody>();
        follower = GetComponentInChildren<TrackFollower>();
        TurboParticleSystems.AddRange(ParentTurboParticles.GetComponentsInChildren<ParticleSystem>());
		base.Start(); 
	}

    /// <summary>
    /// Adds child animators without duplicates, then drops HandAnimator so broadcast parameters
    /// skip it.
    /// </summary>
    public void OnAttachedDriver()
    {
        Animator[] childAnimators = GetComponentsInChildren<Animator>();
        foreach (Animator v in childAnimators)
        {
            if (!animators.Contains(v))
                animators.Add(v);
        }
        // remove the attachment animator
        animators.Remove(HandAnimator);
    }
    #endregion

    /// <summary>
    /// The handler unsubscribes itself, so it runs at most once for each subscription.
    /// </summary>
    private void TuboEscape_OnDestroyed(Deformable deformable)
    {
        deformable.OnDestroyed -= TuboEscape_OnDestroyed;
    }

    /// <summary>
    /// Textures whose name contains "CREATED", together with their shared material, are destroyed
    /// here explicitly. Destroying the GameObject does not free assets created at runtime.
    /// </summary>
    private void OnDestroy()
    {
        if(follower!=null)
        {
            follower.OnArriveToMeta -= Follower_OnArriveToMeta;
        }

        Renderer[] renderers = GetComponentsInChildren<Renderer>();
        foreach (Renderer r in renderers)
        {
            if (r != null && r.sharedMaterial != null && r.sharedMaterial.mainTexture != null && r.sharedMaterial.mainTexture.name.Contains("CREATED"))
            {
                Destroy(r.sharedMaterial.mainTexture);
                Destroy(r.sharedMaterial);
            }
        }

        if (breakMirror != null)
        {
            breakMirror.OnShake -= BreakMirror_OnShake;
        }
        if (follower != null)
        {
            follower.OnNewLap -= Follower_OnNewLap;
        }

        if (damageMgr != null && damageMgr.tuboEscape != null)
        {
            damageMgr.tuboEscape.OnDestroyed -= TuboEscape_OnDestroyed;
        }
    }
    /// <summary>
    /// NORMAL_CAR hands control to the base input handling, and PATH_CAR runs ControlPath.
    /// </summary>
    protected override void Inputs()
    {
        switch (controlType)
        {
            case CONTROL_TYPE.NORMAL_CAR:
                NormalCar();
                break;
            case CONTROL_TYPE.PATH_CAR:
                ControlPath();
                break;
        }
    }

    private void NormalCar()
    {
        base.Inputs();
    }

    private void TransferTurboAnimation()
    {
        TransferBoolAnimations(animators, "UsingTurbo", UsingTurbo);
    }
    /// <summary>
    /// Jumping and Falling both set the same "Jumping" bool. They read height and timeInAir from
    /// before this frame's update. Example: vertical speed +2, height 1.5 and 0.3 s in the air
    /// gives true.
    /// </summary>
    private void TransferJumpAnimation()
    {
        bool inAir = WheelsOut == 4;
        bool Jumping = body.velocity.y > 0f && height > 1f && retargeting == false && timeInAir > 0.2f;
        bool Falling = body.velocity.y < 0f && height > 3f && retargeting == false && timeInAir > 0.2f;
        TransferBoolAnimations(animators, "Jumping", Jumping || Falling);

        // Restarts the timer on the frame the car leaves the ground.
        if (inAir && inAir != LastInAir)
        {
            timeInAir = 0f;
        }
        if (WheelsOut == 4)
            timeInAir += Time.deltaTime;
        else
        if (WheelsOut == 0)
            timeInAir = 0f;

        LastInAir = inAir;
    }

    /// <summary>
    /// Each helper skips null and disabled animators, so missing or switched-off rigs are
    /// tolerated.
    /// </summary>
    private void TransferTriggersAnimations(List<Animator> animators, string param)
    {
        for (int i = 0; i < animators.Count; i++)
        {
            if ((animators[i] != null) && (animators[i].enabled == true))
            {
                animators[i].SetTrigger(param);
            }
        }
    }

    private void TransferBoolAnimations(List<Animator> animators, string param, bool value)
    {
        for (int i = 0; i < animators.Count; i++)
        {
            if ((animators[i] != null) && (animators[i].enabled == true))
            {
                animators[i].SetBool(param, value);
            }
        }
    }

    private void TransferFloatAnimations(List<Animator> animators, string param, float value)
    {
        for (int i = 0; i < animators.Count; i++)
        {
            if ((animators[i] != null) && (animators[i].enabled == true))
            {
                animators[i].SetFloat(param, value);
            }
        }
    }

    /// <summary>
    /// Requires at least one animator, because animators[0] is the source for smoothing. Example:
    /// steerInput 0.4 on a curve with dir true gives t = 1.2. From a current Turn of 0 with a 0.02
    /// s frame, the Lerp result is 0.024.
    /// </summary>
    private void TransferTurnToAnimation()
    {

        if (follower != null && follower.currentSceneTrack != null)
        {
            float t = steerInput * 0.5f;

            bool dir;
            if (follower.currentSceneTrack.isCurve(out dir))
            {
                if (dir) t += 1;
                else t -= 1;
            }
            t = Mathf.Lerp(animators[0].GetFloat("Turn"), t, Time.deltaTime);
            TransferFloatAnimations(animators, "Turn", t);
        }
    }

    /// <summary>
    /// Volume rises at a rate of 2 per second and falls at 5. With a 0.02 s frame, it closes 4% of
    /// the gap going up and 10% going down.
    /// </summary>
    private void UpdateTurboSound()
    {
        if (UsingTurbo && CanPlaySounds)
        {
            TurboAudioSource.volume = Mathf.Lerp(TurboAudioSource.volume, 1f, 2f * Time.deltaTime);
        }
        else
        {
            TurboAudioSource.volume = Mathf.Lerp(TurboAudioSource.volume, 0f, 5f * Time.deltaTime);
        }
    }

    /// <summary>
    /// The order matters: retarget detection runs before the animation updates, so the jump logic
    /// sees the current retargeting state.
    /// </summary>
    private void ControlPath()
    {
        UpdateTurboSound();
        UpdateInput();
        UpdateRetarget();
        TransferTurboAnimation();
        TransferJumpAnimation();
    }

    /// <summary>
    /// Active only in the editor and for HUMAN or LOCAL classes. A track change fires on the frame
    /// Fire2 is pressed or an arrow key is released. Holding Fire3 tries to use a gadget every
    /// frame.
    /// </summary>
    protected void UpdateInput()
    {
        if ((Class == Player.PLAYER_CLASS.HUMAN || Class == Player.PLAYER_CLASS.LOCAL) && Application.isEditor)
        {
            if ((Input.GetAxis("Fire2") != 0 && lastFire2 == 0f) || Input.GetKeyUp(KeyCode.RightArrow)
                || Input.GetKeyUp(KeyCode.LeftArrow))
            {
                follower.ChangeTrack();
            }
            lastFire2 = Input.GetAxis("Fire2");
            if (Input.GetAxis("Fire3") != 0f)
            {
                UseGadget();
            }
            UpdateTurbo();
        }
    }

	/// <summary>
	/// Skipped while retargeting, so the repositioning coroutine has sole control of the car.
	/// </summary>
	protected void UpdateAutoDrive()
	{
		if (
			activated &&
			retargeting == false /*este flag indica que el auto se esta recolocando, si esta en true la fsm no prosigue*/
			)
		{
            // Heights are flattened so that only the horizontal heading error steers the car.
            // Example: a target 45° to the right gives TurnAngle +45.
            Vector3 dir = follower.TargetPosition - base.transform.position;
            Vector3 fwd = transform.forward;
            dir.y = 0f;
            fwd.y = 0f;
            Vector3 cross = Vector3.Cross(fwd, dir);
            float sign = Mathf.Sign(cross.y);
            float ang = Vector3.Angle(fwd, dir);


            TurnAngle = sign * ang;
            float factor = pid.GetFactorFromPIDController(TurnAngle);
            float signo = Mathf.Sign(factor);
            // The PID factor is divided by 360 and made positive before the curve lookup. Its sign
            // is put back through signo.
            float m = TurnErrorCurve.Evaluate(Mathf.Abs(factor / 360f));

            steerInput = signo * m * steerAngle;
            lastTurn = TurnAngle;
            TransferTurnToAnimation();

            // At the finish, turbo is stopped, gas is zeroed, a huge handbrake is applied and
            // autoReverse is turned off, so the car stays put.
            if (follower.end)//Se encontro la meta, finalizar el movimiento
            {
                if (useTurboCoroutine != null)
                {
                    useTurboCoroutine.Stop();
                    useTurboCoroutine = null;
                }
                UsingTurbo = false;
                turboBoost = 0f;
                gasInput = 0f;
                handbrakeInput = 1e8f;
                autoReverse = false;
            }
            else
            {
                ManageEngine();
            }
		}
	}

    /// <summary>
    /// Pressing Fire1 starts a turbo. During a turbo, Fire1 is non-zero when CancelTurbo is called,
    /// and CancelTurbo returns early in that case, so holding Fire1 keeps the turbo running.
    /// </summary>
    private void UpdateTurbo()
    {
        if(follower.end==false)
        {
            if (Class == Player.PLAYER_CLASS.HUMAN || Class == Player.PLAYER_CLASS.LOCAL)
            {
                if (Input.GetAxis("Fire1") != 0f && UsingTurbo == false)
                {
                    StartTurboCoroutine();
                }
                else
                if (Input.GetAxis("Fire1") != 0f && UsingTurbo == true)
                {
                    CancelTurbo();
                }
            }
            else
            {
                UsingTurbo = false;
            }
        }
    }

    /// <summary>
    /// For AI cars on or before a fork piece, the brake goes to full at 40 or more, unless the car
    /// is already on the fork with turbo. The condition groups as (!UsingTurbo &amp;&amp; current
    /// is a fork) || next is a fork. Elsewhere the brakes are released when the IA is not braking.
    /// </summary>
    private void ManageEngine()
    {
        SceneTrack currentSceneTrack = follower.currentSceneTrack;
        SceneTrack nextSceneTrack = follower.currentSceneTrack != null ? follower.currentSceneTrack.GetNextTrack() : null;

        if (currentSceneTrack != null && nextSceneTrack != null && !IsHuman)
        {
            if ((!UsingTurbo && currentSceneTrack.Type == SceneCreator.PIECES.RECTA_BIFURCACION) || nextSceneTrack.Type == SceneCreator.PIECES.RECTA_BIFURCACION)
            {
                if (this.speed >= 40f)
                {
                    brakeInput = 1f;
                }
                else
                if (IA != null && this.IA.Braking == false)
                {
                    brakeInput = 0f;
                    handbrakeInput = 0f;
                }
            }
            else
            {
                if (IA != null && this.IA.Braking == false)
                {
                    brakeInput = 0f;
                    handbrakeInput = 0f;
                }
            }
        }
        else
        {
            if (IA != null && this.IA.Braking == false)
            {
                brakeInput = 0f;
                handbrakeInput = 0f;
            }
        }

        // Gas grows by Acceleration × gasInputMultiplier per second with no cap here. The
        // overspeed brake below is applied after gas has already been added this frame.
        if (brakeInput < 0.01f)
        {
            gasInput += Acceleration * gasInputMultiplier * Time.deltaTime;
        }
        else
        {
            gasInput = 0f;
        }

        if (!UsingTurbo)
        {
            // Example: with maxspeed 60, a speed of 66 triggers a full brake, while 64 does not.
            if (this.speed > maxspeed + 5)
            {
                brakeInput = 1f;
            }
        }
    }

    /// <summary>
    /// Requires activation and a ragdoll. InitRagdoll runs first, so a flipped car is caught in the
    /// same frame.
    /// </summary>
    protected void UpdateRetarget()
	{
		if (activated == false || ragdoll == null) return;
        
        InitRagdoll();
        bool Out = IsOut();
        // The follower is paused while the car is out, so its waypoint does not move to wherever
        // the car has strayed.
        follower.enabled = !Out;
        // While the car is on course, the reload pose follows the follower every frame. The last
        // good pose is what WaitToReposition restores.
        if (Out == false)
        {
            ReloadPos = follower.ReloadPosition;
            ReloadQuat = follower.ReloadOrientation;
            ReloadIndex = follower.currentWaypoint;
        }
			

		if (retargeting == false)
		{
			if (
				Out == true ||
                ragdoll.RagdollActivated == true
				)
				{
                    if (IsByNetControlled == false)
                    {
                        DoRetarget();
                    }
                        
			}
		}
	}

	/// <summary>
	/// retargeting is set before the coroutines stop, so UpdateAutoDrive and IsOut's stall timer
	/// stop driving at once.
	/// </summary>
	public void DoRetarget()
	{
		retargeting = true;
        if (WaitToRepositionCoroutine != null)
        {
            WaitToRepositionCoroutine.Stop();
            WaitToRepositionCoroutine = null;
        }
        if (useTurboCoroutine != null)
        {
            useTurboCoroutine.Stop();
            useTurboCoroutine = null;
        }
        UsingTurbo = false;
        turboBoost = 0f;
        retargeting = true;
        StartWaitToRepositionCoroutine();
    }

    /// <summary>
    /// Returns true whenever any wheel is down. Only a fully airborne car is raycast, and it counts
    /// as on track when a hit belongs to the last, current or next track piece.
    /// </summary>
    private bool IsOnTrack()
    {
        bool result = true;
        if (follower == null)
            return true;

        if (WheelsOut == 4 && follower.currentSceneTrack != null)
        {
            // The first ray goes straight down in world space from the centre of mass. If it hits
            // nothing, a second ray is cast along the car's own down, which helps when the car is
            // tilted.
            RaycastHit[] lastHits = Physics.RaycastAll(COM.transform.position, -Vector3.up, 100f, TerrainLayerMask);
            completeList.Clear();
            completeList.AddRange(lastHits);
            SceneTrack nextTrack = follower.currentSceneTrack.GetNextTrack();
            if (lastHits.Length == 0)
            {
                RaycastHit[] hits = Physics.RaycastAll(this.transform.position, -this.transform.up, 100f, TerrainLayerMask);
                completeList.AddRange(hits);
            } 
            result = false;

            for (int i = 0; i < completeList.Count; i++)
            {
                RaycastHit completeHit = completeList[i];
                if (follower.lastSceneTrack != null && completeHit.transform == follower.lastSceneTrack.transform)
                {
                    height = completeHit.distance;
                    result = true;
                    break;
                }
                else
                if (completeHit.transform == follower.currentSceneTrack.transform)
                {
                    height = completeHit.distance;
                    result = true;
                    break;
                }
                else
                if (follower.currentSceneTrack != null && nextTrack != null && completeHit.transform == nextTrack.transform)
                {
                    height = completeHit.distance;
                    result = true;
                    break;
                }
                else
                {
                    result = false;
                }
            }
        }

        return result;
    }

    /// <summary>
    /// The first time the exhaust is found detached, maxspeedOnTurbo drops by a quarter, for
    /// example from 80 to 60. Turning off looping lets the particles fade out after their current
    /// cycle instead of stopping them abruptly.
    /// </summary>
    private void UpdateParticleSystem()
    {
        if (this.TurboDamaged == false && this.damageMgr.tuboEscape.IsLinked() == false && !downgraded)
        {
            downgraded = true;
            maxspeedOnTurbo = maxspeedOnTurbo * 0.75f;
        }

        TurboDamaged = !this.damageMgr.tuboEscape.IsLinked();
        // Turbo sound is allowed only while the car is activated.
        CanPlaySounds = this.activated;

        if (TurboDamaged || (activated == false) || (IsByNetControlled && !turboParticlesOn))
        {
            for (int i = 0; i < TurboParticleSystems.Count; i++)
            {
                var particles = TurboParticleSystems[i];
                particles.loop = false;
            }
        }
        else
        {
            if (this.UsingTurbo || (IsByNetControlled && turboParticlesOn))
            {
                if (TurboParticleSystems.Count > 0)
                {
                    for (int i = 0; i < TurboParticleSystems.Count; i++)
                    {
                        var particles = TurboParticleSystems[i];
                        if (!particles.isPlaying) particles.Play();
                    }
                }
            }

            for (int i = 0; i < TurboParticleSystems.Count; i++)
            {
                var particles = TurboParticleSystems[i];
                // Net-controlled cars follow turboParticlesOn sent from the network instead of
                // their local turbo state.
                particles.loop = this.UsingTurbo || (IsByNetControlled && turboParticlesOn);
            }
        }
    }

    /// <summary>
    /// For net-controlled cars, the damage manager is disabled once. The enabled check keeps
    /// DisableOnNetwork from running every frame.
    /// </summary>
    protected override void Update()
    {
        if(IsByNetControlled)
        {
            if(damageMgr.enabled)
            {
                damageMgr.enabled = false;
                damageMgr.DisableOnNetwork();
            }
        }
        IamVisibleOnCamera = IamVisible();
        // The hand rig is turned off when the player is away, when the car is AI, or when it is a
        // human car of the NET class.
        HandAnimator.SetBool("Off", !PlayerIsHere || (!IsHuman) || (IsHuman && Class == Player.PLAYER_CLASS.NET ));
		UpdateParticleSystem();
		// With the hood detached, any available gadget is cleared to -1, which also matches the
		// check in UseGadget.
		if (!damageMgr.capot.IsLinked() && gadgetMgr.avaibleGadget != -1)
		{
			gadgetMgr.avaibleGadget = -1;
		}
			
		
		base.Update();
    }

	/// <summary>
	/// Track detection runs before auto-drive, so IsOut reads a fresh isOnTrack value.
	/// </summary>
	protected override void FixedUpdate()
	{
		isOnTrack = IsOnTrack();
        if (IsByNetControlled)
        {
            // Damps a net-controlled car's velocity by 9% each step. With a 0.02 s fixed step,
            // about 0.9% of the speed is left after one second.
            body.velocity = body.velocity * 0.91f;
        }
		UpdateAutoDrive();
		base.FixedUpdate();
    }
    #region Change di Turbo G Missil
    /// <summary>
    /// Pressing again during a turbo only raises the event and does not extend the turbo.
    /// </summary>
    public void PressTurbo()
    {
        if (OnPressTurbo != null)
        {
            OnPressTurbo(this);
        }
        if (UsingTurbo == false)
        {
            StartTurboCoroutine();
        }
    }



    /// <summary>
    /// Only human or local players get the missile camera. It is placed 3 units behind the target
    /// along the car's forward, looking at the target with the car's up and a 20° field of view.
    /// </summary>
    public void ActivateMissileCamera(Transform target)
    {
        if(IsHuman && (Class == Player.PLAYER_CLASS.HUMAN || Class == Player.PLAYER_CLASS.LOCAL))
        { 
            MissileCamera.fovWithEditor = 20f;
            MissileCamera.fovWithTarget = 20f;
            MissileCamera.gameObject.transform.position = target.gameObject.transform.position - 3f * transform.forward;
            MissileCamera.gameObject.transform.rotation = Quaternion.LookRotation(target.gameObject.transform.position - MissileCamera.gameObject.transform.position, transform.up);
            MissileCamera.lastTarget = target;
            MissileCamera.target = target;
            MissileCamera.gameObject.SetActive(true);
            MapCamera.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Invoke looks the method up by its name string, so renaming DeactivateMissilCamera breaks
    /// this delay silently.
    /// </summary>
    public void DeactivateMissilCameraInTime(float seconds)
    {
        Invoke("DeactivateMissilCamera", seconds);
    }

    public void DeactivateMissilCamera()
    {
        if (MissileCamera != null)
            MissileCamera.gameObject.SetActive(false);
        if (MapCamera != null)
            MapCamera.gameObject.SetActive(true);
    }
    /// <summary>
    /// A gadget can be used only while the hood is still attached.
    /// </summary>
    public void UseGadget()
    {
        if (gadgetMgr != null && gadgetMgr.CanUseGadget())
        {
            if (damageMgr.capot.IsLinked())
            {
                gadgetMgr.UseGadchet();
            }
        }
    }
    #endregion
    #region Turbo
    private void StartWaitToRepositionCoroutine()
    {
        if (WaitToRepositionCoroutine != null)
        {
            WaitToRepositionCoroutine.Stop();
        }

        WaitToRepositionCoroutine = new ManagedCoroutine(WaitToReposition());
        StartCoroutine(WaitToRepositionCoroutine.Start());
    }
    /// <summary>
    /// Restarting drops the old coroutine, so a new turbo runs a full TurboTime.
    /// </summary>
    private void StartTurboCoroutine()
    {
        if (useTurboCoroutine != null)
        {
            useTurboCoroutine.Stop();
        }

        UsingTurbo = true;
        useTurboCoroutine = new ManagedCoroutine(UseTurbo());
        StartCoroutine(useTurboCoroutine.Start());
    }

    /// <summary>
    /// The handle is cleared at the end so that callers see no turbo is running.
    /// </summary>
    private IEnumerator UseTurbo()
    {
        UsingTurbo = true;
        this.turboBoost = this.TurboMultiplier;
        yield return new WaitForSeconds(this.TurboTime);
        this.turboBoost = 0f;
        UsingTurbo = false;
        useTurboCoroutine = null;
    }

    public void CancelTurbo()
    {
        if (Input.GetAxis("Fire1") != 0f)
        {
            return;
        }
        if (useTurboCoroutine != null)
        {
            useTurboCoroutine.Stop();
        }
        this.turboBoost = 0f;
        UsingTurbo = false;
        useTurboCoroutine = null;
    }
    #endregion
    #region Out - Retargetting
    /// <summary>
    /// Each wheel casts a 10-unit ray down onto the "WAY" layer. One wheel without a hit on the
    /// last, current or next piece makes the result true. The follower's currentSceneTrack must not
    /// be null.
    /// </summary>
    private bool SomeWheelIsOut()
    {
        foreach (WheelController wc in wheelControllerList)
        {
            bool onTheWay = false;
            RaycastHit[] hits = Physics.RaycastAll(wc.transform.position, -Vector3.up, 10f, 1 << LayerMask.NameToLayer("WAY"));
            for (int h = 0; h < hits.Length; h++)
            {
                RaycastHit hit = hits[h];
                if (follower.lastSceneTrack != null && hit.transform == follower.lastSceneTrack.transform)
                {
                    onTheWay = true;
                    break;
                }
                else
                if (hit.transform == follower.currentSceneTrack.transform)
                {
                    onTheWay = true;
                    break;
                }
                else
                if (follower.currentSceneTrack != null && follower.currentSceneTrack.GetNextTrack() != null && hit.transform == follower.currentSceneTrack.GetNextTrack().transform)
                {
                    onTheWay = true;
                    break;
                }
            }
            if (onTheWay == false)
            {
                return true;
            }
        }

        return false;
    }
    /// <summary>
    /// Waits 2 s counted in fixed steps, about 100 at 0.02 s, then resets the chassis and
    /// teleports. It then nudges for up to 2 s until the wheels are over the track, pushes the car
    /// down and waits up to 5 s to land. Only after that does it restart the engine and clear
    /// retargeting.
    /// </summary>
    private IEnumerator WaitToReposition()
    {
        if (editorCamera != null && editorCamera.target == this.transform)
        {
            editorCamera.Activated = false;
        }
        float waitToReloaded = 0f;
        while (waitToReloaded < 2f)
        {
            waitToReloaded += Time.fixedDeltaTime;

            yield return new WaitForFixedUpdate();
        }

        SwitchOffEngine();
        UnRegisterAnimationCallbacks();
        if (damageMgr != null)
        {
            damageMgr.ResetChasis();
            if (netPlayer != null)
                if (netPlayer.isLocalPlayer)
                {
                    netPlayer.CmdResetChasis();
                }
        }
        body.velocity = Vector3.zero;
        body.angularVelocity = Vector3.zero;
        // The car is placed 2 units above the reload point along the pose's up. Example: identity
        // rotation at (10,0,5) gives (10,2,5).
        transform.position = ReloadPos + 2f * (ReloadQuat * Vector3.up);
        transform.rotation = ReloadQuat;

        follower.currentWaypoint = ReloadIndex;
        if (OnReposition != null)
        {
            OnReposition(this, ReloadPos, ReloadQuat, ReloadIndex);
        }
        int iterations = 0;
        float wait = 0f;
        while (SomeWheelIsOut() && follower.currentSceneTrack.OnProblemReloadTO.Count != 0 && wait < 2f)
        {
            if (iterations == 0)
            {
                // The first attempt jumps to the fallback point for the follower's current side.
                // The list needs an entry for each side index. Later attempts slide the car along
                // the track direction at 10 units per second.
                Transform to = follower.currentSceneTrack.OnProblemReloadTO[(int)follower.currentSide];
                transform.position = to.position + 2f * (to.rotation * Vector3.up);
                transform.rotation = to.rotation;
            }
            else
            {
                transform.position += follower.CurrentDirection * 10f * Time.deltaTime;
            }
            iterations++;
            follower.Update();
            wait += Time.deltaTime;
            yield return null;
        }

        if (editorCamera != null && editorCamera.target == this.transform)
        {
            editorCamera.transform.position = editorCamera.target.transform.position + editorCamera.offset - 4f * transform.forward + 3f * transform.up;
            editorCamera.ResetCamera();
            editorCamera.Activated = true;
        }

        body.velocity = -this.transform.up * 6f;
        body.angularVelocity = Vector3.zero;
        // retargeting stays true through the landing wait, so IsOut and auto-steering stay paused
        // until the car has settled.
        retargeting = true;
        ResetRagdoll();

        float landingWait = 0f;
        while (WheelsOut == 4 && landingWait < 5f)
        {
            landingWait += Time.deltaTime;

            yield return null;
        }

        if (editorCamera != null && editorCamera.target == this.transform)
        {
            editorCamera.Activated = true;
        }
        SwitchOnEngine();
        follower.Update();
        body.velocity = Vector3.zero;
        body.angularVelocity = Vector3.zero;
        retargeting = false;
    }
    /// <summary>
    /// Reports out when TotalAdvance has stayed within 0.001 for more than 3 s outside the finish
    /// piece, or when the car has been off track for more than 0.2 s. During retargeting, the stall
    /// timer is held at zero.
    /// </summary>
    private bool IsOut()
    {
        if (activated == false || follower == null || follower.currentSceneTrack == null)
            return false;

        float advance = follower.TotalAdvance;
        if (retargeting)
        {
            TimeToAdvance = 0f;
            LastAdvance = advance;
        }
        else
        {
            if (Mathf.Abs(advance - LastAdvance) < 0.001f && follower.currentSceneTrack.Type != SceneCreator.PIECES.META)
            {
                TimeToAdvance += Time.deltaTime;
            }
            else
            {
                TimeToAdvance = 0f;
            }
            if (TimeToAdvance > 3f)
            {
                TimeToAdvance = 0f;
                return true;
            }
            LastAdvance = advance;
        }

        if (isOnTrack == false)
        {
            offTrackTime += Time.deltaTime;
            if (offTrackTime > 0.2f)
            {
                return true;
            }
        }
        else
        {
            offTrackTime = 0f;
        }

        return false;
    }
    #endregion
    /// <summary>
    /// Each snowman object is recorded once, no matter how many times it is hit.
    /// </summary>
    private void OnCollisionEnter(Collision collision)
    {
        if (collision.collider.tag == "SnowMan" && ImpactedSnowMans.Contains(collision.collider.gameObject) == false)
        {
            ImpactedSnowMans.Add(collision.collider.gameObject);
        }
    }

    /// <summary>
    /// NORMAL_CAR uses the base controller's input handling, and PATH_CAR runs the automatic
    /// ControlPath logic.
    /// </summary>
    public enum CONTROL_TYPE
    {
        NORMAL_CAR = 0, PATH_CAR
    }
}
