/*
 * Presents a reward window. LoadReward instantiates the reward's prefab under Parent and fills
 * RewardText with the coin amount or the localized car name. Show(true) activates the window,
 * disables and mutes every AutomaticDriver, starts the entry animation and plays Music after 0.5
 * s. ShowReward starts the box animator and, 0.1 s later, the Cortinilla sound and the reward
 * message. Show(false) re-enables the drivers, resets the box and message, and starts the exit.
 * Once the base window reports it hidden after having been shown, the reward object is destroyed
 * and the window is deactivated.
 */
using UnityEngine.UI;
using UnityEngine;

public class Rewards : SystemWindow {
    public AudioSource Cortinilla;
    public AudioSource Music;
    public RewardData Reward;

    public static Rewards Singleton;
    public Text RewardText;

    public Animator BoxAnimator;
    public Animator RewardSMS;
    /// <summary>
    /// Set by OnShown and checked in OnHidden, so cleanup runs only for a window that was actually
    /// shown.
    /// </summary>
    private bool shown = false;
    public GameObject RewardObj;
    public Transform Parent;
    public void LoadReward (RewardData rw) {
        Reward = rw;
        RewardObj = GameObject.Instantiate(Resources.Load<GameObject>(Reward.PrefabPath));
        Vector3 position = RewardObj.transform.position;
        Quaternion rotation = RewardObj.transform.rotation;
        Vector3 scale = RewardObj.transform.localScale;
        // Assigning parent keeps world values, so the prefab's own position, rotation and scale
        // are re-applied as local values under Parent.
        RewardObj.transform.parent = Parent;
        RewardObj.transform.localPosition = position;
        RewardObj.transform.localRotation = rotation;
        RewardObj.transform.localScale = scale;
        // Only coin rewards take their animator from the prefab; for a car, the previous
        // BoxAnimator stays.
        if (Reward.Type == RewardData.TYPE.COINS) {
            BoxAnimator = RewardObj.GetComponentInChildren<Animator>();
        }
        switch (rw.Type) {
            case RewardData.TYPE.COINS:
                // ExtraValue must parse as an int; for example, "250" shows 250 followed by the
                // localized Gadires text.
                RewardText.text = int.Parse(rw.ExtraValue) + " " + LocalizationMgr.Singleton.GetLocalizatedKey("Gadires");
                break;
            case RewardData.TYPE.CAR:
                RewardText.text = LocalizationMgr.Singleton.GetLocalizatedKey(rw.ExtraValue);
                break;
        }
    }

    protected override void Awake () {
        Singleton = this;
        // The window starts hidden; Show(true) activates it again.
        gameObject.SetActive(false);
        base.Awake();
    }

    public void ResetObject() {
        if(BoxAnimator != null)
        {
            BoxAnimator.SetBool("Start", false);
        }
    }

    public void ShowReward () {
        if (BoxAnimator != null) {
            BoxAnimator.SetBool("Start", true);
        }
        Invoke("ShowSMS", 0.1f);
    }

    public void ShowSMS () {
        PlayCortinilla();
        ShowRewardSms(true);
    }

    public void ShowRewardSms(bool yes)
    {
        RewardSMS.SetBool("Enter", yes);
    }

    protected override void Start () {
        base.Start();
    }

    protected override void OnEnter() {
        base.OnEnter();
    }

    protected override void OnShown() {
        shown = true;
        base.OnShown();
    }

    protected override void OnHidden() {
        base.OnHidden();

        if (shown) {
            shown = false;
            GameObject.Destroy(RewardObj);
            gameObject.SetActive(false);
        }
    }

    public void Show(bool yes) {
        if (yes) {
            gameObject.SetActive(true);
            // Automatic drivers are stopped and muted while the reward is visible, until Show(false).
            AutomaticDriver[] drivers = GameObject.FindObjectsOfType<AutomaticDriver>();
            foreach(AutomaticDriver driver in drivers)
            {
                driver.CanPlaySounds = false;
                driver.enabled = false;
            }
            AudioCrossFade music = GameObject.FindObjectOfType<AudioCrossFade>();
            if (music != null) {
                music.PlayMusic(this, null);
            }
            animator.SetBool("Enter", true);

            Invoke("PlayMusic", 0.5f);

        } else {
            foreach(AutomaticDriver driver in GameObject.FindObjectsOfType<AutomaticDriver>())
            {
                driver.CanPlaySounds = true;
                driver.enabled = true;
            }
            ResetObject();
            ShowRewardSms(false);
            animator.SetBool("Enter", false);
            // When the scene has no AmbientMgr, the BaseScene, if one exists, is told to PlayNext.
            AmbientMgr mgr = GameObject.FindObjectOfType<AmbientMgr>();
            if(mgr == null)
            {
                BaseScene scene = GameObject.FindObjectOfType<BaseScene>();
                if(scene != null)
                {
                    scene.PlayNext();
                }
            }
        }
    }

    public void PlayMusic()
    {
        
            Music.Play();
    }

    public void PlayCortinilla()
    {
            Cortinilla.Play();
    }

}
