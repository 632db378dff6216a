/*
 * Runs one car's gadgets through two animators. UseGadchet shows the chosen template in Gadgets,
 * raises the car's Gadget flag and locks further use, and the state callbacks registered in Start
 * drive the rest. Once the hood state is half raised, the hand's Type is set, and each launch
 * state spawns a copy of the template once its normalized time passes a threshold. MakeEffect
 * keeps that to one copy per use, and the lock lifts only when the car animator enters Capo
 * Bajado. The shovel launches whatever it touches, and the missile takes over the driver's missile
 * camera until it ends.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public partial class GadgetMgr : MonoBehaviour
{
    /// <summary>
    /// Numbered 0 to 4 in order, the same range the editor keys in UserGadgets store in
    /// avaibleGadget.
    /// </summary>
    public enum GADCHETS
    {
        Pala = 0,
        Puño,
        Bomba,
        Misil,
        Platano
    }

    private Perception perception;
    public delegate void Callback(GadgetMgr gadgetMgr, int avaibleGadget);
    public event Callback OnUseGadget;
    public ColliderCallbacks PalaCallbacks;
    public Animator CarAnimator;
    public BehaviourCallbacks CarBehaviours;
    public Animator HandAnimator;
    public BehaviourCallbacks HandBehaviours;
    public List<GameObject> Gadgets = new List<GameObject>();
    /// <summary>
    /// Holds -1 until the first use. After that UseGadchet(int) sets it, and it indexes Gadgets and
    /// becomes the hand animator's Type.
    /// </summary>
    public int SelectedGadchet = -1;
    /// <summary>
    /// A value of -1 means no gadget is held, which CanUseGadget and UseGadchet() both rely on.
    /// </summary>
    public int avaibleGadget = -1;
    /// <summary>
    /// These launch times are compared with the state's normalized time, so 0.48 means just under
    /// halfway through the state's first pass.
    /// </summary>
    public float launchBombaTime = 0.48f;
    public float launchPLatanoTime = 0.48f;
    public float launchMissileTime = 0.61f;
    private bool UsingGadget;
    private bool MakeEffect;
    public Collider MainCollider;
    public TrackFollower follower;
    public AutomaticDriver driver;
    public AudioSource source;
    public AudioClip armSound;

    private void PlayArmSound()
    {
        if (source != null && armSound != null)
            if (!source.isPlaying)
            {
                // The arm sound restarts with a random pitch from 0.8 to 1.2 each time the source
                // falls idle, so it repeats while a gadget is in use.
                source.pitch = Random.Range(0.8f, 1.2f);
                source.clip = armSound;
                source.Play();
            }
    }

    private void Start()
    {
        source = GetComponent<AudioSource>();
        driver = GetComponentInParent<AutomaticDriver>();
        follower = GetComponentInParent<TrackFollower>();
        // Start needs a parent AutomaticDriver and TrackFollower. perception is taken from the
        // driver.
        perception = driver.perception;
        CarBehaviours = CarAnimator.GetBehaviour<BehaviourCallbacks>();
        HandBehaviours = HandAnimator.GetBehaviour<BehaviourCallbacks>();
        // Each callback is keyed by the hash of a state name, so these strings must match the
        // state names in the car and hand animator controllers.
        CarBehaviours.SetEventCallback(BehaviourCallbacks.EVENT.ON_ENTER, Animator.StringToHash("Capo Subido"),
            OnCapoSubido);
        CarBehaviours.SetEventCallback(BehaviourCallbacks.EVENT.ON_ENTER, Animator.StringToHash("Capo Bajado"),
            OnCapoBajado);
        CarBehaviours.SetEventCallback(BehaviourCallbacks.EVENT.ON_UPDATE, Animator.StringToHash("Levantar_Capo"),
            Levantar_Capo);

        HandBehaviours.SetEventCallback(BehaviourCallbacks.EVENT.ON_ENTER, Animator.StringToHash("Reposo"),
            OnReposo);
        HandBehaviours.SetEventCallback(BehaviourCallbacks.EVENT.ON_UPDATE, Animator.StringToHash("Misil"),
            OnMisilUpdate);
        HandBehaviours.SetEventCallback(BehaviourCallbacks.EVENT.ON_UPDATE, Animator.StringToHash("Platano"),
            OnPlatanoUpdate);
        HandBehaviours.SetEventCallback(BehaviourCallbacks.EVENT.ON_UPDATE, Animator.StringToHash("Bomba_Izq"),
            OnBombaUpdate);
        // The left and right bomb throws share one handler.
        HandBehaviours.SetEventCallback(BehaviourCallbacks.EVENT.ON_UPDATE, Animator.StringToHash("Bomba_Der"),
            OnBombaUpdate);


        HandBehaviours.SetEventCallback(BehaviourCallbacks.EVENT.ON_ENTER, Animator.StringToHash("Pala_Desplegada"),
            OnPalaDesplegada);
        PalaCallbacks.OnCollisionStayEvt += PalaCallbacks_OnCollisionStayEvt;
    }

    private bool carLaunched;

    /// <summary>
    /// Fires once per shovel deployment. The carLaunched flag is reset only when Pala_Desplegada is
    /// entered, so a continuing contact does not keep launching the other car. Contacts on the WAY
    /// layer, and with scenery that has no rigidbody to launch, are ignored.
    /// </summary>
    private void PalaCallbacks_OnCollisionStayEvt(ColliderCallbacks mono, Collision other)
    {
        if (other.gameObject.layer!=LayerMask.NameToLayer("WAY") && other.rigidbody != null)
            if (!carLaunched)
            {
                carLaunched = true;
                HandAnimator.SetTrigger("DetectedCar");

                point = other.contacts[0].point;
                rigidbodyOther = other.rigidbody;
                // The impulse is along this car's up axis and applied at the contact point. The
                // torque acts about the world X axis.
                rigidbodyOther.AddForceAtPosition(19000f * driver.transform.up, point, ForceMode.Impulse);
                rigidbodyOther.AddTorque(5000f, 0, 0, ForceMode.Impulse);
            }
    }

    private Rigidbody rigidbodyOther;
    private Vector3 point;

    private void ApplyForce()
    {
    }

    public void OnPalaDesplegada(BehaviourCallbacks bh, Animator animator, AnimatorStateInfo stateInfo,
        int layerIndex)
    {
        // Re-arms the shovel each time it deploys. Five seconds later CancelPala resets the hand's
        // Type to -1, as OnReposo does.
        carLaunched = false;
        Invoke("CancelPala", 5);
    }

    private void CancelPala()
    {
        HandAnimator.SetInteger("Type", -1);
    }


    public void OnPlatanoUpdate(BehaviourCallbacks bh, Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        if (stateInfo.normalizedTime > launchPLatanoTime)
            if (!MakeEffect)
            {
                // Parenting the copy to the template, zeroing its local pose and detaching it
                // again leaves it at the template's world position, rotation and scale. The
                // template is then hidden.
                var clone = Instantiate(Gadgets[SelectedGadchet]);
                Gadgets[SelectedGadchet].SetActive(false);
                Banana banana = clone.GetComponent<Banana>();
                clone.transform.parent = Gadgets[SelectedGadchet].transform;
                clone.transform.localPosition = Vector3.zero;
                clone.transform.localRotation = Quaternion.identity;
                clone.transform.localScale = Vector3.one;
                clone.transform.parent = null;
                if (banana.rigidBody != null)
                {
                    banana.rigidBody.useGravity = true;
                    banana.rigidBody.isKinematic = false;
                    // Drops the peel behind the car and slightly upward, at half a unit per second
                    // backward plus half a unit upward in this object's frame.
                    banana.rigidBody.velocity = (-transform.forward * 0.5f) + (transform.up * 0.5f);
                }
                MakeEffect = true;
            }
    }

    public void OnBombaUpdate(BehaviourCallbacks bh, Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        if (stateInfo.normalizedTime > launchBombaTime)
            if (!MakeEffect)
            {
                var bomb = Instantiate(Gadgets[SelectedGadchet]);
                Gadgets[SelectedGadchet].SetActive(false);
                LimpetBomb limpet = bomb.GetComponent<LimpetBomb>();
                limpet.transform.parent = Gadgets[SelectedGadchet].transform;
                limpet.transform.localPosition = Vector3.zero;
                limpet.transform.localRotation = Quaternion.identity;
                limpet.transform.localScale = Vector3.one;
                limpet.transform.parent = null;
                // Init starts the three second timer that clears creator. After that, the
                // thrower's own car can also be hit.
                limpet.Init();
                limpet.creator = driver;
                limpet.activated = true;
                MakeEffect = true;
                if (limpet.rigidBody != null)
                {
                    // The bomb gets no velocity and falls from the hand under gravity.
                    limpet.rigidBody.useGravity = true;
                    limpet.rigidBody.isKinematic = false;
                }
            }
    }

    public void OnMisilUpdate(BehaviourCallbacks bh, Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        if (stateInfo.normalizedTime > launchMissileTime)
            if (!MakeEffect)
            {
                var clone = Instantiate(Gadgets[SelectedGadchet]);
                Missile missile = clone.GetComponent<Missile>();

                // Subscribed before launch so the camera is handed back when the missile ends. The
                // handler unsubscribes itself.
                missile.OnDestroyMissil += Missile_OnDestroyMissil;
                missile.MapCamera = driver.MapCamera;
                missile.MissileCamera = driver.MissileCamera;

                driver.MissileCamera.OnlyLookAtTarget = false;
                driver.MissileCamera.offset = Vector3.zero;

                missile.transform.parent = Gadgets[SelectedGadchet].transform;
                missile.transform.localPosition = Vector3.zero;
                missile.transform.localRotation = Quaternion.identity;
                missile.transform.localScale = Vector3.one;
                missile.transform.parent = null;
                missile.Init();
                driver.ActivateMissileCamera(missile.transform);
                Gadgets[SelectedGadchet].SetActive(false);
                MakeEffect = true;
                missile.rigidBody.useGravity = true;
                missile.rigidBody.isKinematic = false;
                // Launched at 15 units per second along its own forward with gravity on.
                // ActivatedMissile activates it and turns gravity off 0.1 s later.
                missile.speed = 15;
                missile.rigidBody.velocity = missile.transform.forward * missile.speed;
                missile.rigidBody.WakeUp();
                StartCoroutine(ActivatedMissile(missile, 0.1f));
            }
    }

    /// <summary>
    /// The this != null check guards against the event arriving after this manager has been
    /// destroyed. On a hit the camera follows the target's ragdoll. Either way it closes after 3
    /// seconds, or sooner if the target sits back up.
    /// </summary>
    private void Missile_OnDestroyMissil(Missile missile, bool OnTarget)
    {
        if (this != null)
        {
            missile.OnDestroyMissil -= Missile_OnDestroyMissil;
            driver.MissileCamera.OnlyLookAtTarget = true;
            if (OnTarget)
            {
                driver.MissileCamera.offset = Vector3.zero;
                missile.target.OnSit += Driver_OnSit;
                driver.MissileCamera.lastTarget = missile.target.ragdoll.transform;
                driver.MissileCamera.target = missile.target.ragdoll.transform;
            }

            driver.MissileCamera.fovWithEditor = 50;
            driver.MissileCamera.fovWithTarget = 50;
            driver.DeactivateMissilCameraInTime(3);
        }
    }

    /// <summary>
    /// The parameter hides the driver field, hence the this.driver calls.
    /// </summary>
    private void Driver_OnSit(AutomaticDriver driver)
    {
        if (driver != null)
            driver.OnSit -= Driver_OnSit;
        if (this != null)
        {
            this.driver.MissileCamera.fovWithEditor = 50;
            this.driver.MissileCamera.fovWithTarget = 50;
            this.driver.MissileCamera.lastTarget = null;
            this.driver.MissileCamera.target = null;
            // With no arguments, CancelInvoke stops every pending Invoke on this component,
            // including a scheduled CancelPala.
            CancelInvoke();
            this.driver.DeactivateMissilCamera();
        }
    }

    private IEnumerator ActivatedMissile(Missile missile, float time)
    {
        yield return new WaitForSeconds(time);
        missile.activated = true;
        missile.rigidBody.useGravity = false;
    }


    /// <summary>
    /// Entered when the hand returns to rest. Both animators are reset and the template for
    /// SelectedGadchet is hidden, so this relies on an earlier UseGadchet call.
    /// </summary>
    public void OnReposo(BehaviourCallbacks bh, Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        HandAnimator.SetInteger("Type", -1);
        CarAnimator.SetBool("Gadget", false);

        Gadgets[SelectedGadchet].SetActive(false);
    }

    public void OnCapoBajado(BehaviourCallbacks bh, Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        // The UsingGadget lock is released only here, so a new gadget can start only once the hood
        // is down again.
        UsingGadget = false;
    }

    private void Levantar_Capo(BehaviourCallbacks bh, Animator animator, AnimatorStateInfo stateInfo,
        int layerIndex)
    {
        // This runs on every update frame past the halfway point, so Type is set repeatedly to the
        // same value.
        if (stateInfo.normalizedTime > 0.5f)
        {
            HandAnimator.SetInteger("Type", SelectedGadchet);
        }
    }

    public void OnCapoSubido(BehaviourCallbacks bh, Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
    }

    public bool CanUseGadget()
    {
        return avaibleGadget != -1;
    }

    public void UseGadchet()
    {
        // The held gadget is consumed only if it was accepted. Listeners get its index before it
        // is cleared to -1.
        if (UseGadchet(avaibleGadget))
        {
            if (OnUseGadget != null)
                OnUseGadget(this, avaibleGadget);

            avaibleGadget = -1;
        }
    }

    public bool UseGadchet(int number)
    {
        // Returns false and changes nothing while a gadget is in use. number indexes Gadgets
        // directly, so it must be a valid index there.
        if (!UsingGadget)
        {
            MakeEffect = false;
            UsingGadget = true;
            SelectedGadchet = number;
            CarAnimator.SetBool("Gadget", true);
            // Left is true whenever the car is not on the left side of the track.
            HandAnimator.SetBool("Left", follower.currentSide != TrackFollower.TRACK_SIDE.TRACK_LEFT);
            Gadgets[number].SetActive(true);
            return true;
        }
        return false;
    }

    private void OnDestroy()
    {
        if (PalaCallbacks != null)
            PalaCallbacks.OnCollisionStayEvt -= PalaCallbacks_OnCollisionStayEvt;
    }

    private void Update()
    {
        if (UsingGadget)
            PlayArmSound();
        // Keyboard shortcuts are read only for human or local players, and UserGadgets itself
        // returns outside the editor.
        if (driver.Class == Player.PLAYER_CLASS.HUMAN || driver.Class == Player.PLAYER_CLASS.LOCAL)
            UserGadgets();
    }

    private void UserGadgets()
    {
        if (!Application.isEditor)
            return;
        // Each key sets avaibleGadget and uses it at once: Z gives 0, X 1, C 2, V 3 and B 4. Only
        // the first pressed key in that order counts in a frame.
        if (Input.GetKeyDown(KeyCode.Z))
        {
            avaibleGadget = 0;
            UseGadchet();
        }
        else if (Input.GetKeyDown(KeyCode.X))
        {
            avaibleGadget = 1;
            UseGadchet();
        }
        else if (Input.GetKeyDown(KeyCode.C))
        {
            avaibleGadget = 2;
            UseGadchet();
        }
        else if (Input.GetKeyDown(KeyCode.V))
        {
            avaibleGadget = 3;
            UseGadchet();
        }
        else if (Input.GetKeyDown(KeyCode.B))
        {
            avaibleGadget = 4;
            UseGadchet();
        }
    }
}
