/*
 * Connects the on-screen turbo, track-change and gadget buttons and the speed readout to the
 * assigned AutomaticDriver. AssignDriver points the position manager, camera, speed controller and
 * HUD at that car. It also makes that car the only one with an enabled audio listener. Each frame,
 * for human or local cars, Update shows the icon of the available gadget and turns a held turbo
 * button into repeated PressTurbo calls.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class UserControl : MonoBehaviour
{
    /// <summary>
    /// Every AutomaticDriver found at Awake; cars created later are not in this list, so
    /// PrepareAudio leaves them alone.
    /// </summary>
    List<AutomaticDriver> drivers = new List<AutomaticDriver>();
    public PositionMgr Positionmgr;
    public Button DirectionControl;
    public Button TurboControl;
    public Text GadgetText;
    public Button GadgetControl;
    public Button PlayerControl;
    public Text Speed;
    public Button StartGame;

    public AutomaticDriver driver;

    ButtonExtension extension;

    public MultiImageButton gadgetButton;
    public List<GameObject> Gadgets = new List<GameObject>();
    /// <summary>
    /// Index of the shown gadget icon; -1 means none, so the next available gadget forces a
    /// refresh.
    /// </summary>
    int currentGadget = -1;

    public UserUI userUI;


    public Transform Flecha;

    public SpeedController speedController;

    public void ShowInterface(bool yes)
    {
        Flecha.gameObject.SetActive(yes);
        Destroy(StartGame.gameObject);
    }

    public void Awake()
    {
        userUI = FindObjectOfType<UserUI>();
        drivers.AddRange(FindObjectsOfType<AutomaticDriver>());
        // Listeners added from code are cleared before these handlers are attached.
        DirectionControl.onClick.RemoveAllListeners();
        TurboControl.onClick.RemoveAllListeners();
        GadgetControl.onClick.RemoveAllListeners();
        TurboControl.onClick.AddListener(PressTurbo);
        DirectionControl.onClick.AddListener(ChangeTrack);
        GadgetControl.onClick.AddListener(UseGadget);
    }

    /// <summary>
    /// Only the selected car keeps its listener on. A human car's IA is off only while it is
    /// selected; other cars keep IA on.
    /// </summary>
    void PrepareAudio(AutomaticDriver driver)
    {
        foreach (AutomaticDriver current in drivers)
        {
            bool isSelected = driver == current;
            current.listener.enabled = isSelected;
            if (current.IA != null)
            {
                if (current.IsHuman == true)
                {
                    current.IA.enabled = isSelected == false;
                }
                else
                {
                    current.IA.enabled = true;
                }
            }
        }
    }

    public void AssignDriver(AutomaticDriver driver, bool ignoreResetCamera = false)
    {
        if (driver == null)
            return;
        PrepareAudio(driver);
        this.driver = driver;
        Positionmgr.driver = driver;
        driver.IA.recomendedSpeed = userUI.RecommendedSpeed;

        if (driver.editorCamera == null)
        {
            driver.editorCamera = FindObjectOfType<EditorCamera>();
        }
        if (driver.editorCamera != null)
        {
            // With ignoreResetCamera, lastTarget is also set to this car before target changes.
            if (ignoreResetCamera)
            {
                driver.editorCamera.lastTarget = driver.transform;
            }
            driver.editorCamera.target = driver.transform;
        }
        // The turbo button's ButtonExtension is fetched here, so held-turbo handling in Update
        // begins only after the first AssignDriver.
        extension = TurboControl.GetComponent<ButtonExtension>();
        speedController.driver = driver;
        // The HUD's windscreen crack and damage panel show this car.
        driver.breakMirror.image = userUI.Cristal;
        FindObjectOfType<DamageUIMgr>().damage = driver.damageMgr;
    }

    void UseGadget()
    {
        Debug.Log("Press Gadget Button");
        if (driver == null)
            return;
        driver.UseGadget();
    }

    void PressTurbo()
    {
        Debug.Log("Press Turbo Button");
        if (driver == null)
            return;
        driver.PressTurbo();
    }

    void ChangeTrack()
    {
        Debug.Log("Press Track Button");
        if (driver == null)
            return;
        driver.follower.ChangeTrack();
    }
    void Update()
    {
        if (driver != null)
        {
            // Only the local player's car gets gadget and held-turbo handling.
            if (driver.Class == Player.PLAYER_CLASS.HUMAN || driver.Class == Player.PLAYER_CLASS.LOCAL)
            {
                if (driver.gadgetMgr != null)
                {
                    // An avaibleGadget of -1 means no gadget; any other value indexes Gadgets, and
                    // only that entry is activated.
                    GadgetControl.interactable = driver.gadgetMgr.avaibleGadget != -1;
                    if (GadgetControl.interactable)
                    {
                        if (currentGadget != driver.gadgetMgr.avaibleGadget)
                        {
                            for (int i = 0; i < Gadgets.Count; i++)
                            {
                                Gadgets[i].gameObject.SetActive(i == driver.gadgetMgr.avaibleGadget);
                            }
                            // Icons are rebuilt only when the gadget changes, for example from -1
                            // to 2, not every frame.
                            gadgetButton.Recalculate();
                        }
                        currentGadget = driver.gadgetMgr.avaibleGadget;
                    }
                    else
                    {
                        currentGadget = -1;
                    }
                }

                if (extension != null)
                {
                    // Holding with Intensity above 0 calls PressTurbo every frame. Releasing calls
                    // CancelTurbo every frame until the button is pressed again. A press with zero
                    // Intensity does neither.
                    if (driver != null && extension.Intensity > 0 && extension.isPressed)
                    {
                        driver.PressTurbo();
                    }
                    else if (driver != null && !extension.isPressed)
                    {
                        driver.CancelTurbo();
                    }
                }

            }
        }
    }

    void LateUpdate()
    {
        // The cast truncates toward zero, so 87.9 shows as 87.
        if (driver)
            Speed.text = ((int)driver.speed).ToString();
    }
}
