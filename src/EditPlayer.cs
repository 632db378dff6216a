/*
 * A Unity UI screen for choosing the player's car and driver model, repainting the car, and paying
 * virtual money to repair damaged car parts. Awake restores the saved car, driver and paint, then
 * starts LoadCarAsync through LoadCarModel. That coroutine shrinks away the old model, loads the
 * new prefab from Resources, fills the five damage slider materials and repair buttons from its
 * LoadSaveCar, paints it, seats the driver under "Dummy Conductor" and grows it back in. Next/prev
 * step CurrentCarId or CurrentModelId with wraparound, and EditingCar chooses which one. OnFixItem
 * charges for a part and saves it once its morph ends, and OnPressBack writes the choices back to
 * GameSetup.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using System.IO;

public class EditPlayer : UIScreen {

	/// <summary>
	/// Repair prices in virtual money for each part; Awake shows them on the price labels and
	/// OnFixItem charges them through GetPrize.
	/// </summary>
	public static int chasisPrize = 25;
	public static int capoPrize = 50;
	public static int parachoquesPrize = 30;
	public static int cristalPrize = 20;
	public static int tuboEscapePrize = 45;

	public Image 	  ChasisSliderEx;
	public Image 	  CapoSliderEx;
	public Image 	  ParachoquesSliderEx;
	public Image 	  EscapeSliderEx;
	public Image 	  CristalSliderEx;

	/// <summary>
	/// Per-screen copies of the slider materials made in Awake, so setting "_Range" on one does not
	/// change the shared material asset; OnDestroy destroys them.
	/// </summary>
	Material 		  ChasisSliderExMat;
	Material 		  CapoSliderExMat;
	Material 		  ParachoquesSliderExMat;
	Material 		  EscapeSliderExMat;
	Material 		  CristalSliderExMat;

	public Button 	  ChassisRepairButton;
	public Button 	  CapoRepairButton;
	public Button 	  ParachoquesRepairButton;
	public Button 	  EscapeRepairButton;
	public Button 	  CristalRepairButton;

	public ParticleSystem Explosion;

	public Texture2D  ParticlesTexture;

	/// <summary>
	/// Particle systems found under the loaded car, refilled on each car load; ManageParticles
	/// switches them from the driver animator's turbo and jump flags.
	/// </summary>
	public List<ParticleSystem> particles = new List<ParticleSystem>();

	public Button	  EditPlayerButton;
	public Button     EditCarButton;
	/// <summary>
	/// True when next/prev step through cars, false when they step through driver models.
	/// </summary>
	public bool       EditingCar = true;
	public Material   CarPaintingMaterial;

	public Transform  CarTransform;

	public Texture2D  mainTexture;

	public CarPicker  picker;

	/// <summary>
	/// Handles to the running load coroutines; starting a new load stops the pending one so two
	/// loads do not work on the same model at once.
	/// </summary>
	ManagedCoroutine   ManagedLoadCar;
	ManagedCoroutine   ManagedLoadPlayer;

	public GameObject lastLoadedCar;
	public GameObject lastLoadedPlayer;

	/// <summary>
	/// CurrentCarId indexes Cars (the available list), not GameDatabase.Cars; Awake and OnPressBack
	/// convert between the two by matching Name.
	/// </summary>
	public int		 CurrentCarId;
	public int		 CurrentModelId;

	public Animator  LastAnimatorPlayer;
	public Animator  LastAnimatorCar;

	public LoadSaveCar loadSave;

	public Text ChasisP;
	public Text CapoP;
	public Text ParachoquesP;
	public Text CristalP;
	public Text EscapeP;

	/// <summary>
	/// Manage buttons, 
	/// if there are more that one car, 
	/// enable/disable edit player/editcar
	/// </summary>
	private void SelectButton()
	{
		// No more than one car, disable both edit buttons.
		if (Cars.Count <= 1) {
			EditingCar = false;
			EditCarButton.interactable = false;
			EditPlayerButton.interactable = false;
		} else {

			// The button for the current mode is greyed out and the other enabled; with one car or
			// none both are disabled and EditingCar is forced false, so next/prev can only change
			// the driver.
			EditCarButton.interactable = !EditingCar;
			EditPlayerButton.interactable = !EditCarButton.interactable;
		}

	}

	public List<CarData> Cars;

    public override void OnShownEnter()
    {
		// The money counter is shown only while this screen is visible.
		MoneyUpdate.Singleton.Show(true);
        base.OnShownEnter();
    }

    public override void OnHidingEnter()
    {
		MoneyUpdate.Singleton.Show(false);
        base.OnHidingEnter();
    }

    protected override void Awake()
	{
        // Each Image gets its own material copy before any "_Range" is written to it.
        ChasisSliderExMat = Instantiate(ChasisSliderEx.material);
        CapoSliderExMat = Instantiate(CapoSliderEx.material);
        ParachoquesSliderExMat = Instantiate(ParachoquesSliderEx.material);
        EscapeSliderExMat = Instantiate(EscapeSliderEx.material);
        CristalSliderExMat = Instantiate(CristalSliderEx.material);

        ChasisSliderEx.material = ChasisSliderExMat;
        CapoSliderEx.material = CapoSliderExMat;
        ParachoquesSliderEx.material = ParachoquesSliderExMat;
        EscapeSliderEx.material = EscapeSliderExMat;
        CristalSliderEx.material = CristalSliderExMat;

		ChasisP.text = chasisPrize.ToString();
		CapoP.text = capoPrize.ToString();
		ParachoquesP.text = parachoquesPrize.ToString();
		CristalP.text = cristalPrize.ToString();
		EscapeP.text = tuboEscapePrize.ToString();

		base.Awake();

		// The picker must exist in the scene, or subscribing to it throws a
		// NullReferenceException.
		picker = FindObjectOfType<CarPicker>();
		picker.OnColorChange += Picker_OnColorChange;

		// Find the current car
		CarData CurrentCar = GameDatabase.Singleton.Cars[GameSetup.Singleton.data.Settings.userData.PlayerData.CarID];

		Cars = GameDatabase.Singleton.AvailableCars;

		CurrentCarId = 0;

		// The saved CarID indexes GameDatabase.Cars, so it is matched to AvailableCars by Name;
		// with no match CurrentCarId stays 0, the first available car.
		for (int i = 0; i < Cars.Count; i++) {
			if (Cars[i].Name == CurrentCar.Name)
			{
				CurrentCarId = i;
				break;
			}
		}

		// Current model id
		CurrentModelId = GameSetup.Singleton.data.Settings.userData.PlayerData.PlayerID;

		// Current paint data
		picker.carColor = GameSetup.Singleton.data.Settings.userData.PlayerData.paintData;

		// Runs before the first load, so a single available car already puts the screen in driver
		// mode.
		SelectButton ();

		LoadCurrentCarModel ();

	}

	protected override void Start()
	{
		base.Start();
	}

	void InitializeButtons()
	{
		// UpdateDamage runs first, so the "_Range" values belong to the newly loaded car before
		// the buttons read them.
		UpdateDamage ();
		
		ButtonSliderCheck(ChasisSliderExMat, ChassisRepairButton);
        ButtonSliderCheck(CapoSliderExMat, CapoRepairButton);
        ButtonSliderCheck(ParachoquesSliderExMat, ParachoquesRepairButton);
        ButtonSliderCheck(EscapeSliderExMat, EscapeRepairButton);
        ButtonSliderCheck(CristalSliderExMat, CristalRepairButton);

	}

	public void ButtonSliderCheck(Material mat, Button b)
	{
        // A part with zero damage has nothing to repair, so its button is disabled but left
        // active; any other value enables and activates it.
        if (mat.GetFloat("_Range") == 0)
        {
            b.interactable = false;
		}
		else
		{
            b.interactable = true;
            b.gameObject.SetActive(true);
        }
	}

    public void OnClickButton(Button button)
    {
        // The button stays disabled until InitializeButtons runs on the next car load.
        button.interactable = false;
        StartCoroutine(Hide(button));
    }

    IEnumerator Hide(Button button)
    {
        button.interactable = false;

        yield return null;
    }

	void LoadCurrentCarModel()
	{
		LoadCarModel(CurrentCarId);
	}

	void LoadCurrentPlayerModel()
	{
		// The driver is placed under the car's "Dummy Conductor" child, so no driver is loaded
		// before a car exists.
		if (lastLoadedCar != null) {
            Transform PlayerTransform = lastLoadedCar.transform.Find("Dummy Conductor");

            LoadPlayerModel(CurrentModelId, PlayerTransform);
		}
	}

	public void OnPressEditPlayer()
	{
		EditingCar = false;

        SelectButton();
	}

	public void OnPressEditCar()
	{
		EditingCar = true;

        SelectButton();
	}

	/// <summary>
	/// Wraps around: with 3 cars, Next from 2 goes to 0 and Prev from 0 goes to 2.
	/// </summary>
	public void OnPressNextCar()
	{
		CurrentCarId++;

		if (CurrentCarId >= Cars.Count)
			CurrentCarId = 0;

		LoadCurrentCarModel();
	}

	public void OnPressPrevCar()
	{
		CurrentCarId--;

		if (CurrentCarId < 0)
			CurrentCarId = Cars.Count - 1;

		LoadCurrentCarModel();
	}

	/// <summary>
	/// Player
	/// </summary>
	public void OnPressNextPlayer()
	{
		CurrentModelId++;
		
		// Driver indices wrap over GameDatabase.Players, not over the available cars.
		if (CurrentModelId >= GameDatabase.Singleton.Players.Count)
			CurrentModelId = 0;

		LoadCurrentPlayerModel ();
	}

	public void OnPressPrevPlayer()
	{
		CurrentModelId--;
		
		if (CurrentModelId < 0)
			CurrentModelId = GameDatabase.Singleton.Players.Count-1;

		LoadCurrentPlayerModel ();
	}

	/// <summary>
	/// Generic
	/// </summary>
	public void OnPressNext()
	{
		// The generic handlers send the press to car or driver selection according to EditingCar.
		if (EditingCar) {
			OnPressNextCar();
		} else {
			OnPressNextPlayer();
		}

	}

	public void OnPressPrev()
	{
		if (EditingCar) {
			OnPressPrevCar();
		} else {
			OnPressPrevPlayer();
		}
	}

	void LoadPlayerModel(int index, Transform parent)
	{
		// The previous driver load is stopped, possibly partway through its shrink.
		if (ManagedLoadPlayer != null) {

			ManagedLoadPlayer.Stop ();
			ManagedLoadPlayer = null;
		}
		
		string PlayerPath = GameDatabase.Singleton.Players[index].MenuPrefabPath;		
		// The same coroutine loads drivers, with isCar false and the seat transform as parent.
		ManagedLoadPlayer = new ManagedCoroutine (LoadCarAsync (PlayerPath, false, parent));
		StartCoroutine (ManagedLoadPlayer.Start ());
	}
	
	void LoadCarModel(int index)
	{

		if (ManagedLoadCar != null) {

			ManagedLoadCar.Stop ();
			ManagedLoadCar = null;
		}

		string CarPath = Cars[index].MenuPrefabPath;
	
		ManagedLoadCar = new ManagedCoroutine (LoadCarAsync (CarPath, true, CarTransform));
		StartCoroutine (ManagedLoadCar.Start ());
	}
    private Image GetSlider(string name)
    {
        // Part names are the lower-cased item names OnFixItem compares against; any other name
        // gives null.
        if (name == "capo")
        {
            return CapoSliderEx;
        }
        else if (name == "chasis")
        {
            return ChasisSliderEx;
        }
        else if (name == "parachoques")
        {
            return ParachoquesSliderEx;
        }
        else if (name == "tubos de escape")
        {
            return EscapeSliderEx;
        }
        else if (name == "cristal")
        {
            return CristalSliderEx;
        }
        else
        {
            return null;
        }
    }

	private int GetPrize(string name)
	{
        // Any other name gives -1.
        if (name == "capo")
        {
            return capoPrize;
        }
        else if (name == "chasis")
        {
            return chasisPrize;
        }
        else if (name == "parachoques")
        {
            return parachoquesPrize;
        }
        else if (name == "tubos de escape")
        {
            return tuboEscapePrize;
        }
        else if (name == "cristal")
        {
            return cristalPrize;
        }
        else
        {
            return -1;
        }
    }
	private void OnClick(string name)
	{
		// An unknown name clicks no button.
		if (name == "capo")
		{
			OnClickButton (CapoRepairButton);

        }
		else if (name == "chasis")
        {
            OnClickButton(ChassisRepairButton);
        }
		else if (name == "parachoques")
        {
            OnClickButton(ParachoquesRepairButton);
        }
		else if (name == "tubos de escape")
        {
            OnClickButton(EscapeRepairButton);

        }
		else if (name == "cristal")
        {
            OnClickButton(CristalRepairButton);
		}
	}

	public void OnFixItem(string itemName)
	{
		// A part is refused only when its price exceeds the balance, so equal money is enough: 50
		// money repairs the capo at 50 and leaves 0.
		int price = GetPrize(itemName);

		if (price > UserInventory.Singleton.InventoryData.VirtualMoney)
			return;

		OnClick (itemName);

		// Money is taken and saved before the morph starts, while the repaired part itself is
		// saved only in OnFinishMorphing.
		UserInventory.Singleton.InventoryData.VirtualMoney -= price;
		UserInventory.Singleton.Save ();

		// Only the first item whose lower-cased name equals itemName is repaired; the break stops
		// the search.
		foreach (var item in loadSave.items)
        {
            if (item.name.ToLower() == itemName)
			{
				var element = loadSave.SerializedDamage.GetElementDamage(itemName);
				element.damage = 0;

				// An inactive part is reactivated, given the latest painted skin on every renderer
				// that is not a particle system, and shown with DoAppear; an active part morphs
				// back to its original shape.
				if (item.gameObject.active == false)
				{
					item.gameObject.SetActive(true);

					Renderer[] Renderers = item.GetComponentsInChildren<Renderer>();
					foreach (Renderer ren in Renderers) {
						if (ren.GetComponent<ParticleSystem>() == null)
						{
							ren.material.mainTexture = lastPaintedTexture;

						}
					}

					StartCoroutine(item.DoAppear(item, OnFinishMorphing, GetSlider(itemName)));
				}
				else
				{
					StartCoroutine(item.MorphingToOriginal(item, OnFinishMorphing, GetSlider(itemName)));
					
                }
				break;
			}
			
		}
	}
	
	/// <summary>
	/// Callback from DoAppear and MorphingToOriginal: saves that part, then refreshes the slider
	/// materials.
	/// </summary>
	void OnFinishMorphing(object obj)
	{
		LoadSaveMeshItem item = obj as LoadSaveMeshItem;
		loadSave.SavePart (item);
		UpdateDamage ();

	}

	void UpdateDamage()
	{
		// With no loadSave nothing is written, so the sliders keep the previous values.
		if (loadSave != null)
		{
			// Not null
			ChasisSliderExMat.SetFloat
			("_Range", 
			 (loadSave.SerializedDamage != null && loadSave.SerializedDamage.GetElementDamage("chasis") != null) ? loadSave.SerializedDamage.GetElementDamage("chasis").damage : 0);

			CapoSliderExMat.SetFloat
			("_Range", 
			 (loadSave.SerializedDamage != null && loadSave.SerializedDamage.GetElementDamage("capo") != null) ? loadSave.SerializedDamage.GetElementDamage("capo").damage : 0);
			
			ParachoquesSliderExMat.SetFloat
			("_Range", 
			 (loadSave.SerializedDamage != null && loadSave.SerializedDamage.GetElementDamage("parachoques") != null) ? loadSave.SerializedDamage.GetElementDamage("parachoques").damage : 0);

			EscapeSliderExMat.SetFloat
			("_Range", 
			 (loadSave.SerializedDamage != null && loadSave.SerializedDamage.GetElementDamage("tubos de escape") != null) ? loadSave.SerializedDamage.GetElementDamage("tubos de escape").damage : 0);

			CristalSliderExMat.SetFloat
			("_Range", 
			 (loadSave.SerializedDamage != null && loadSave.SerializedDamage.GetElementDamage("cristal") != null) ? loadSave.SerializedDamage.GetElementDamage("cristal").damage : 0);
		}
	}

	IEnumerator LoadCarAsync(string path, bool isCar, Transform toAttachNode)
	{
        // The old model shrinks over about a quarter second: value grows by 4 per second and
        // reaches 1 after 0.25 s, and each frame lerps the scale toward zero by that value.
        var last = isCar? lastLoadedCar : lastLoadedPlayer;
		float value = 0f;
        if (Explosion != null)
            Explosion.Play();

        if (last != null) {
			while(value < 1f) {
				value += 4f * Time.deltaTime;
				value = Mathf.Clamp01(value);
				last.transform.localScale = Vector3.Lerp(last.transform.localScale, Vector3.zero, value);
                yield return null;
			}

			if (isCar)
            {
                // The driver is detached before the car is destroyed so it survives the swap.
                OnHiddenCar(last);
                LastAnimatorCar = null;
			} else
				LastAnimatorPlayer = null;
			Destroy(last);
			last = null;
		}
		ResourceRequest request = Resources.LoadAsync<GameObject>(path);

		// The asynchronous load is polled once per frame.
		while(!request.isDone)
			yield return null;

		// If the asset is missing nothing is instantiated, and the old model is already gone.
		if (request != null && request.asset != null)
		{
			GameObject go = Instantiate (request.asset) as GameObject;

			if (isCar) {
				lastLoadedCar = go;
				// loadSave is read again from the new car; LoadCar runs before InitializeButtons,
				// which reads its damage.
				loadSave = go.GetComponentInChildren<LoadSaveCar> ();

				if (loadSave != null) {
					loadSave.LoadCar ();
				}
            	InitializeButtons();

				particles = new List<ParticleSystem>(go.GetComponentsInChildren<ParticleSystem>());
			}
			else
				lastLoadedPlayer = go;
			go.transform.parent = toAttachNode;

			if (isCar)
			{
				Renderer[] Renderers = toAttachNode.GetComponentsInChildren<Renderer>();
				// The previous car's copy goes with it.
				if (mainTexture != null)
					Destroy(mainTexture);
				// A copy of the first renderer's texture under the attach node becomes the
				// unpainted source that PaintCar paints from.
				mainTexture = Instantiate(Renderers[0].material.mainTexture) as Texture2D;
			
				
			// The car's map texture is loaded and set as "_SecTex" on the painting material before
			// the car is painted.
			ResourceRequest mapRequest = Resources.LoadAsync<Texture2D>(Cars[CurrentCarId].MapPath);
			
			while(!mapRequest.isDone)
				yield return null;
			
			Texture2D Map = mapRequest.asset as Texture2D;
			
			CarPaintingMaterial.SetTexture("_SecTex", Map);

			PaintCar(toAttachNode, picker.carColor);
			}

			go.transform.localPosition = Vector3.zero;

			if (isCar)
			{
				LastAnimatorCar = go.GetComponentInChildren<Animator>();
				// The car turns -225 degrees around Y; the driver keeps its seat's rotation.
				go.transform.localRotation = Quaternion.Euler (0, -180 - 45, 0);
            }
			else
			{
				LastAnimatorPlayer = go.GetComponentInChildren<Animator>();
				go.transform.localRotation = Quaternion.identity;
			}
			
			
			// The controller path joins the file names without extension: a driver prefab
			// "A/Driver.prefab" and car "B/Car.prefab" give "Prefabs/Animations/Driver_Car".
			string driverName = Path.GetFileNameWithoutExtension(GameDatabase.Singleton.Players[CurrentModelId].PrefabPath);
			string carName = Path.GetFileNameWithoutExtension(Cars[CurrentCarId].PrefabPath);
			string controllerPath = "Prefabs/Animations/" + driverName + "_" + carName;
			
			// The controller is loaded only when a driver animator exists, both after a driver
			// load and after a car load with a driver already present.
			if (LastAnimatorPlayer != null)
			{
				ResourceRequest animationsRequest = Resources.LoadAsync<RuntimeAnimatorController>(controllerPath);
				
				while(!animationsRequest.isDone)
					yield return null;
				
				if (animationsRequest.asset != null)
				{
					RuntimeAnimatorController controller = animationsRequest.asset as RuntimeAnimatorController;
					
					Animator playerAnimator = LastAnimatorPlayer.GetComponentInChildren<Animator>();
					
					playerAnimator.runtimeAnimatorController = controller;
                    Debug.Log("Set in:" + playerAnimator.gameObject.name + " filename");
                    // CancelInvoke stops the pending ChangeAnimationState call, so restarting it
                    // does not start a second one-second chain.
                    CancelInvoke();
					ChangeAnimationState();
					
				}
				else
				{
					Debug.Log("Error loading:" + controllerPath);
				}
				
			}

			// Show
			go.transform.localScale = Vector3.zero;
            // OnShowCar re-seats the existing driver, or starts a driver load on the first car.
            if (isCar)
                OnShowCar(go);
			value = 0f;
			// Growing starts after the current frame has rendered.
			yield return new WaitForEndOfFrame();
			while(value < 1f) {
				value += 4f * Time.deltaTime;
				value = Mathf.Clamp01(value);
				// The car grows to scale 300, a driver to scale 1, in the same quarter second.
				go.transform.localScale = Vector3.Lerp
				(go.transform.localScale,  isCar? 300 * Vector3.one : Vector3.one, value);
                yield return null;
			}
		}
		// Only ManagedLoadCar is cleared here; a finished driver load keeps its handle until the
		// next driver load stops it.
		if (isCar) {
			ManagedLoadCar = null;
		}
	}

	void OnHiddenCar(GameObject car)
	{
		// The driver moves to the scene root.
		if (lastLoadedPlayer != null) {
			
			lastLoadedPlayer.transform.parent = null;
		}
	}
	void OnShowCar(GameObject car)
    {
        // An existing driver gets the new seat as parent, with zero local position, identity
        // rotation and scale 1.
        Transform PlayerTransform = car.transform.Find("Dummy Conductor");

        if (lastLoadedPlayer != null) {
			lastLoadedPlayer.transform.parent = PlayerTransform;
			lastLoadedPlayer.transform.localPosition = Vector3.zero;
			lastLoadedPlayer.transform.localRotation = Quaternion.identity;

			lastLoadedPlayer.transform.localScale = Vector3.one;
		}
		else
			LoadPlayerModel(CurrentModelId, PlayerTransform);
	}

	protected override void OnDestroy()
	{
        // Each Image is unhooked from its copy before the copies and mainTexture are destroyed,
        // and the picker event is removed.
        if (ChasisSliderEx != null)
	        ChasisSliderEx.material = null;
        if (CapoSliderEx!=null)
		    CapoSliderEx.material = null;
		if (ParachoquesSliderEx != null)
        	ParachoquesSliderEx.material = null;
        if (EscapeSliderEx != null)
            EscapeSliderEx.material = null;
        if (CristalSliderEx != null)
            CristalSliderEx.material = null;

        Destroy(ChasisSliderExMat);
        Destroy(CapoSliderExMat);
        Destroy(ParachoquesSliderExMat);
        Destroy(EscapeSliderExMat);
        Destroy(CristalSliderExMat);
        Destroy(mainTexture);

		if (picker != null)
			picker.OnColorChange -= Picker_OnColorChange;

        base.OnDestroy();
	}

	/// <summary>
	/// Every picker colour change repaints the car under CarTransform.
	/// </summary>
	void Picker_OnColorChange(CarPicker picker)
	{
		PaintCar (CarTransform, picker.carColor);
    }

    public void OnPressBack()
    {
        string NextScreen = "MainMenu";
        
        // A "NextScreen" key overrides MainMenu once and is then deleted.
        if (PlayerPrefs.HasKey("NextScreen"))
        {
            NextScreen = PlayerPrefs.GetString("NextScreen");

            PlayerPrefs.DeleteKey("NextScreen");
        }

        // The screen load is requested first, and the choices are saved after it in the same call.
        ScreenMgr.LoadScreen(NextScreen);

        // Save Car
        CarData CurrentCar = Cars[CurrentCarId];

        // Find current car in Game Database
        for (int i = 0; i < GameDatabase.Singleton.Cars.Count; i++)
        {
            // The available-list choice is mapped back into GameDatabase.Cars by Name; with no
            // match CarID keeps its old value.
            if (GameDatabase.Singleton.Cars[i].Name == CurrentCar.Name)
            {
                GameSetup.Singleton.data.Settings.userData.PlayerData.CarID = i;
                break;
            }
		}

        // Save model id
		GameSetup.Singleton.data.Settings.userData.PlayerData.PlayerID = CurrentModelId;

        // Save Paint Data
		GameSetup.Singleton.data.Settings.userData.PlayerData.paintData = picker.carColor;

        GameSetup.Singleton.Save();
    }

	public void PaintCar(Transform car, CarPaintData data)
	{
        // The driver is detached while renderers are collected, so its renderers are neither
        // repainted nor destroyed, then returned to the same parent.
        Transform driverParent = null;

        if (lastLoadedPlayer != null)
        {
            driverParent = lastLoadedPlayer.transform.parent;
            lastLoadedPlayer.transform.parent = null;
        }

		Renderer[] Renderers = car.GetComponentsInChildren<Renderer>();

        if (lastLoadedPlayer != null)
        {
            lastLoadedPlayer.transform.parent = driverParent;
        }

        Texture2D Source = mainTexture;
		
		string newName = Path.GetFileNameWithoutExtension(Cars[CurrentCarId].PrefabPath);
		
		// The skin is generated from the mainTexture copy, so mainTexture must be set before the
		// first paint or Source.width throws.
		Texture2D CreatedSkin = PaintUtils.GenerateCarPaintedTexture(Source, Source.width, Source.height, CarPaintingMaterial, data);
        lastPaintedTexture = CreatedSkin;

        for (int i=0; i<Renderers.Length; i++)
		{
            // Current Material
			if (Renderers[i].material.mainTexture != null && Renderers[i].material.mainTexture.name.Contains("_CREATED"))
			{
				// Textures named with "_CREATED" count as earlier generated skins and are
				// destroyed, except the one just made.
				if (CreatedSkin != Renderers[i].material.mainTexture)
				{
					Destroy(Renderers[i].material.mainTexture);
				}
			}
			
			// Original Material
			if (Renderers[i].sharedMaterial != null  &&  Renderers[i].sharedMaterial.mainTexture != null && Renderers[i].sharedMaterial.mainTexture.name.Contains(newName))
            {
                Renderers[i].material.mainTexture = CreatedSkin;
			}
		}
	}

    void UpdateButtons()
    {
    }

    protected override void Update()
    {
        base.Update();
        UpdateButtons();
        
        if (LastAnimatorCar != null && LastAnimatorPlayer != null)
        {
            float animationTurn = LastAnimatorPlayer.GetFloat("Turn");
            
            // Each frame "Turn" eases toward currentTurn at rate 5 * deltaTime, and the car
            // animator gets the same value so the two stay in step.
            animationTurn = Mathf.Lerp (animationTurn , currentTurn, 5 * Time.deltaTime);
            
            LastAnimatorPlayer.SetFloat("Turn", animationTurn);
            LastAnimatorCar.SetFloat("Turn", animationTurn);

            // Exhaust particles are on while the driver uses turbo and is not jumping.
            ManageParticles (LastAnimatorPlayer.GetBool ("UsingTurbo") &&  !LastAnimatorPlayer.GetBool("Jumping"));
        }
    }
    
    /// <summary>
    /// Target turn value, set once per tick by ChangeAnimationState.
    /// </summary>
    public float currentTurn;

	void ManageParticles(bool active)
	{
		foreach (ParticleSystem particle in particles)
        {
            if (particle == null)
                continue;
            
        	// Particles are started when switched on; switching off only clears loop, so the
        	// current cycle ends on its own.
        	if (!particle.isPlaying && active)
        	{
        		particle.Play();
        	}
        	
        	ParticleSystem.MainModule main = particle.main;
            var jets = particle.GetComponent<ParticleSystemRenderer>();
            // The jet texture is assigned to each particle renderer's material on every call.
            jets.material.mainTexture = ParticlesTexture;
            main.loop = active;
		}
	}
	
	void SaveTextureToDisk()
	{
		// The first renderer's texture is written as PNG to persistentDataPath under the car's
		// file name, with no extension added.
		if (lastLoadedCar != null)
		{
			Renderer r = lastLoadedCar.GetComponentInChildren<Renderer>();
			
			Texture2D tex = r.material.mainTexture as Texture2D;
			
			
			byte[] bytes = tex.EncodeToPNG();
			
			string newPath = Application.persistentDataPath + "/" + Path.GetFileNameWithoutExtension(Cars[CurrentCarId].PrefabPath);
			
			File.WriteAllBytes(newPath, bytes);
			
			Debug.Log("Saved Texture:" + newPath);
		}
	}

	/// <summary>
	/// Counts ChangeAnimationState ticks, about one per second.
	/// </summary>
	int counter = 0;
	void ChangeAnimationState()
	{
		if (LastAnimatorPlayer != null && LastAnimatorCar != null)
		{
            // The integer Random.Range upper bound is exclusive, so currentTurn is -1, 0 or 1;
            // turbo is on for 10 of the 12 values from 0 to 11.
            currentTurn = Random.Range(-1,2);
            
            LastAnimatorPlayer.SetBool ("UsingTurbo", Random.Range(0, 12) >= 2);
            
            bool jumping = LastAnimatorPlayer.GetBool("Jumping");

            // A jump starts when counter reaches a random 15 to 19 and counter resets to 0, then 1
            // after the increment; one tick later it is 2 and the jump ends, about two seconds.
            if (jumping && counter == 2)
            {
                LastAnimatorPlayer.SetBool("Jumping", false);
            }

            if (counter == 8)
            {
                // At tick 8 there is a 1 in 5 chance of the "BreakCristal" trigger.
                bool breakCristal = (Random.Range(0, 5) < 1);
                if (breakCristal)
                    LastAnimatorPlayer.SetTrigger("BreakCristal");
            }
            
            if (counter >= Random.Range(15, 20))
            {
                LastAnimatorPlayer.SetBool("Jumping", true);
                counter = 0;
            }

            // The car animator copies the driver's turbo and jump flags so both play the same
            // state.
            LastAnimatorCar.SetBool ("UsingTurbo", LastAnimatorPlayer.GetBool("UsingTurbo"));
            LastAnimatorCar.SetBool ("Jumping", LastAnimatorPlayer.GetBool("Jumping"));
			counter++;
		}
		
		
		// Reschedules itself every second even when an animator is missing, so the loop keeps
		// running.
		Invoke("ChangeAnimationState", 1f);
	}

	/// <summary>
	/// Most recently painted skin, reused when OnFixItem brings back a missing part.
	/// </summary>
	public Texture2D lastPaintedTexture;
}
