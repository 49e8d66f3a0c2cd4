/*
 * Runs the game's menus and in-game overlays. It toggles the pause, inventory, map, help and
 * vehicle-repair panels, loads scenes by build index, and writes each settings control straight to
 * PlayerPrefs. Awake looks up the player, its camera and a terrain object by scene path, and the
 * in-game toggles and Save depend on those lookups having worked. Confirmations are shown as
 * native Android alerts, and the label of the clicked button comes back through
 * alertButtonClickedEvent, which compares it with the English and Russian labels and runs the
 * matching action. Cloud save and load build a form there and hand it to coroutines that post it
 * and read the text reply.
 */
using UnityEngine;
using System.Collections;
using CodeStage.AntiCheat.ObscuredTypes;
using Prime31;

public class Menu : MonoBehaviour
{
  #region Constants

  #endregion

  #region Variables

  public GameObject PauseMenu;
  public GameObject HelpWindow;
  public GameObject HelpText1;
  public GameObject HelpText2;
  public GameObject HelpText3;
  public GameObject HelpText4;
  public GameObject HelpText5;
  public GameObject HelpText6;
  /// <summary>
  /// UI is flipped opposite to each overlay panel (pause, inventory, help, repair), so showing a
  /// panel hides the rest of the HUD and hiding it restores the HUD.
  /// </summary>
  public GameObject UI;
  public vp_SimpleHUDMobile SimpleHUD;
  public GameObject Inventory;
  public GameObject InventoryWindow;
  public GameObject VehicleRepairWindow;
  public GameObject PlayerHUD;
  public GameObject VehicleHUD;
  /// <summary>
  /// The map's Camera component is switched by ToggleMap, while the panel toggles switch the whole
  /// GameObject, so two separate flags decide whether the map shows.
  /// </summary>
  public GameObject map;
  public vp_UITouchController TouchController;
  public vp_UITouchLook TouchLookPad;
  protected bool m_Initialized = false;
  /// <summary>
  /// Inspector value of the look pad's auto-pitch speed, captured in Start before any stored
  /// preference overwrites it.
  /// </summary>
  protected float m_AutoPitchSpeed = 0f;
  /// <summary>
  /// These are filled by Awake and stay null when the player object is not found; the pause and
  /// inventory toggles read inventory without a check, so they need the player to be present.
  /// </summary>
  GameObject player;
  GameObject playerCamera;
  GameObject terrain;
  ValmerexInventory inventory;
  vp_FPPlayerDamageHandler damageHandler;
  vp_FPPlayerEventHandler eventHandler;

  #endregion

  #region Properties

  #endregion

  #region Methods

  void Awake() 
  {
    // Objects are found by hierarchy path, so renaming or moving the player, its camera or the
    // terrain in the scene leaves these references null.
    player = GameObject.Find("AdvancedPlayer");
    playerCamera = GameObject.Find("AdvancedPlayer/FPSCamera");
    terrain = GameObject.Find("TERRAIN/Terrain3");

    if(player)
    {
      damageHandler = player.GetComponent<vp_FPPlayerDamageHandler>();
      eventHandler = player.GetComponent<vp_FPPlayerEventHandler>();
      inventory = player.GetComponent<ValmerexInventory>(); 
    }
  }

  public virtual void ToggleMap() 
  {
    // The map can only be switched while neither the pause menu nor the inventory window is open,
    // and the new Camera state is stored as ShowMap so that later panel toggles know whether to
    // hide and show the map.
    if(!vp_Utility.IsActive(PauseMenu) && !vp_Utility.IsActive(InventoryWindow))
    {
      map.GetComponent<Camera>().enabled = !map.GetComponent<Camera>().enabled;
      PlayerPrefs.SetInt("ShowMap", map.GetComponent<Camera>().enabled ? 1 : 0);
      PlayerPrefs.Save();
    }  
  }  

  public virtual void TogglePauseMenu()
  {
    // While the player is in a vehicle, the pause action exits the vehicle and does not open the
    // menu.
    if(!inventory.playerInVehicle)
    {
      // An open inventory window is closed first, because it has already flipped UI and the map.
      // Closing it flips them back, so the pause toggle below leaves exactly one hidden state and
      // not a double flip.
      if(vp_Utility.IsActive(InventoryWindow))
        ToggleInventoryWindow();

      vp_Utility.Activate(PauseMenu, !vp_Utility.IsActive(PauseMenu));
      vp_Utility.Activate(UI, !vp_Utility.IsActive(UI));
      vp_Utility.Activate(Inventory, !vp_Utility.IsActive(Inventory));
      // Pausing and unpausing share one toggle, so each call must be paired with the opposite one
      // or the game stays paused after the menu closes.
      vp_TimeUtility.Paused = !vp_TimeUtility.Paused;
      // The map GameObject is flipped only when the map is enabled in preferences; with ShowMap 0
      // it is left alone.
      if(PlayerPrefs.GetInt("ShowMap") == 1)
        map.SetActive(!map.activeSelf);
    }
    else
    {
      inventory.ExitVehicle();
    }
  }

  public virtual void ToggleInventoryWindow() 
  {
    // Does nothing while the player is in a vehicle.
    if(!inventory.playerInVehicle)
    {
      vp_Utility.Activate(InventoryWindow, !vp_Utility.IsActive(InventoryWindow));
      vp_Utility.Activate(UI, !vp_Utility.IsActive(UI));
      if(PlayerPrefs.GetInt("ShowMap") == 1)
        map.SetActive(!map.activeSelf);

      // The check runs after the toggle: a closed window clears the campfire, furnace and
      // workbench links held by the inventory, and an opened window always starts on the Inventory
      // tab with Crafting and Protection turned off.
      if(!InventoryWindow.activeSelf)
      {
        inventory.campfire = null;
        inventory.furnace = null;
        inventory.workbench = null;
      }
      else
      {
        inventory.inventoryWindow.transform.Find("Inventory").GetComponent<UIToggle>().value = true;
        inventory.inventoryWindow.transform.Find("Crafting").GetComponent<UIToggle>().value = false;
        inventory.inventoryWindow.transform.Find("Protection").GetComponent<UIToggle>().value = false;
      }
    }
  }

  public virtual void ToggleVehicleRepairWindow() 
  {
    vp_Utility.Activate(VehicleRepairWindow, !vp_Utility.IsActive(VehicleRepairWindow));
    vp_Utility.Activate(UI, !vp_Utility.IsActive(UI));
    // Unlike the pause and inventory toggles, this one flips the map without checking the ShowMap
    // preference.
    map.SetActive(!map.activeSelf);
  }

  void OnEnable()
  {
    // Listen to when the event happens so we can react to it
    EtceteraAndroidManager.alertButtonClickedEvent += alertButtonClickedEvent;
    // Unsubscribing in OnDisable matters because these are static events: a Menu left subscribed
    // would still receive alert clicks after its scene unloads.
    EtceteraAndroidManager.alertCancelledEvent += alertCancelledEvent;
  }

  void OnDisable()
  {
    EtceteraAndroidManager.alertButtonClickedEvent -= alertButtonClickedEvent;
    EtceteraAndroidManager.alertCancelledEvent -= alertCancelledEvent;
  }

  // Use this for initialization
  void Start() 
  {
    // The controller type is applied only when a preference exists. Any stored value other than
    // the two joystick labels falls back to TouchPad, so a missing or unknown label gives
    // touch-pad control.
    if(TouchController && PlayerPrefs.HasKey("ControllerType"))
    {
      if(PlayerPrefs.GetString("ControllerType").Equals("Dynamic Joystick"))
        TouchController.ControllerType = vp_UITouchController.vp_TouchControllerType.DynamicJoystick;
      else if(PlayerPrefs.GetString("ControllerType").Equals("Static Joystick"))
        TouchController.ControllerType = vp_UITouchController.vp_TouchControllerType.StaticJoystick;
      else
        TouchController.ControllerType = vp_UITouchController.vp_TouchControllerType.TouchPad;
    }
    if(TouchLookPad)
    {
      m_AutoPitchSpeed = TouchLookPad.AutoPitchSpeed;
      // Auto-centring on (1) keeps the inspector pitch speed, or uses 2.75 if that speed is 0; off
      // (0) forces 0. For example, an inspector value of 3 with the preference on stays 3, and an
      // inspector value of 0 with the preference on becomes 2.75.
      if(PlayerPrefs.HasKey("AutoCenterCamera"))
        TouchLookPad.AutoPitchSpeed = PlayerPrefs.GetInt("AutoCenterCamera") == 1 ? (m_AutoPitchSpeed == 0f ? 2.75f : m_AutoPitchSpeed) : 0f;

      // Both axes must be stored before either is applied. The stored slider values are scaled by
      // 2.8 on X and 1.4 on Y, so a stored 0.5 and 0.5 gives a sensitivity of (1.4, 0.7).
      if(PlayerPrefs.HasKey("CameraRotationSensitivityX") && PlayerPrefs.HasKey("CameraRotationSensitivityY"))
        TouchLookPad.RotationSensitivity = new Vector2(2.8f * PlayerPrefs.GetFloat("CameraRotationSensitivityX"), 1.4f * PlayerPrefs.GetFloat("CameraRotationSensitivityY"));
    }
  }

  // Update is called once per frame
  void Update() 
  {
    
  }

  public virtual void Continue() 
  {
    Application.LoadLevel(1);
  }

  public virtual void Close() 
  {
    Application.LoadLevel(2);
  }

  public virtual void ContinueGame()
  {
    Application.LoadLevel(3);
  }

  public virtual void StartNewGame()
  {
    // The alert only asks for confirmation; the data is wiped in alertButtonClickedEvent when the
    // "Start new game" label, in either language, comes back.
    if(PlayerPrefs.GetString("ValmerexLanguage").Equals("Russian"))
      EtceteraAndroid.showAlert("Начать новую игру?", "Вы действительно хотите начать новую игру?\r\nВсе сохраненные данные будут удалены!", "Начать новую игру", "Отмена");
    else
      EtceteraAndroid.showAlert("Start new game?", "Do you really want to start new game?\r\nAll saved data will be erased!", "Start new game", "Cancel");
  }

  public virtual void Multiplayer()
  {
    Application.LoadLevel(5);
  }

  public virtual void Settings()
  {
    Application.LoadLevel(6);
  }

  public virtual void Activation()
  {
    Application.LoadLevel(7);
  }

  public virtual void GameExtras()
  {
    Application.LoadLevel(8);
  }

  public virtual void Quit()
  {
    // The quit happens only when the confirming button label matches in alertButtonClickedEvent;
    // Cancel has no handler and just closes the alert.
    if(PlayerPrefs.GetString("ValmerexLanguage").Equals("Russian"))
      EtceteraAndroid.showAlert("Выйти?", "Вы действительно хотите выйти из игры?", "Выйти", "Отмена");
    else
      EtceteraAndroid.showAlert("Quit?", "Do you really want to quit?", "Quit", "Cancel");
  }

  public virtual void PrivacyPolicy()
  {
    ;
  }

  public virtual void Load()
  {
    // The pause flag is cleared before loading so the next scene does not start with the pause
    // state set from this menu.
    vp_TimeUtility.Paused = false;
    ContinueGame();
  }

  public virtual void Save()
  {
    // Saving writes the player damage state, the inventory, and six object categories for every
    // ObstaclePlacer under the terrain, then flushes PlayerPrefs once. A null terrain or player
    // lookup from Awake makes this fail.
    damageHandler.Save();
    inventory.Save();
    ObstaclePlacer[] obstaclePlacers = terrain.GetComponentsInChildren<ObstaclePlacer>();
    foreach(ObstaclePlacer obstaclePlacer in obstaclePlacers)
    {
      obstaclePlacer.SaveBuildings();
      obstaclePlacer.SaveRocks();
      obstaclePlacer.SaveTrees();
      obstaclePlacer.SavePlayersBuildings();
      obstaclePlacer.SaveBushesAndGrass();
      obstaclePlacer.SaveTrash();
    }
    PlayerPrefs.Save();
    // Save is triggered from the pause menu, and this flip closes it again and unpauses before the
    // confirmation alert appears.
    TogglePauseMenu();

    if(PlayerPrefs.GetString("ValmerexLanguage").Equals("Russian"))
      EtceteraAndroid.showAlert("Внимание!", "Сохранение выполнено успешно!", "OK");
    else
      EtceteraAndroid.showAlert("Attention!", "Game successfully saved!", "OK");
  }

  public virtual void QuitToMainMenu()
  {
    if(PlayerPrefs.GetString("ValmerexLanguage").Equals("Russian"))
      EtceteraAndroid.showAlert("Выйти?", "Вы действительно хотите выйти в главное меню?\r\nВсе несохраненные данные будут потеряны!", "Выйти в главное меню", "Отмена");
    else
      EtceteraAndroid.showAlert("Quit?", "Do you really want to quit to main menu?\r\nAll unsaved data will be lost!", "Quit to main menu", "Cancel");
  }

  public virtual void ToggleHelpWindow()
  {
    // Help uses the objects' activeSelf flags and not vp_Utility.IsActive, so the HUD is hidden
    // for as long as the help window is open.
    vp_Utility.Activate(HelpWindow, !HelpWindow.activeSelf);
    vp_Utility.Activate(UI, !UI.activeSelf);
  }

  public virtual void ToggleHelpText()
  {
    // Help pages advance in order 1 to 6, with only one page active at a time; leaving the last
    // page resets to page 1 and closes the window with the HUD restored. If no page is active,
    // nothing happens.
    if(HelpText1.activeSelf)
    {
      HelpText1.SetActive(false);

      // With HelpText2 unassigned, page 1 is the only page: it is switched back on and the window
      // closes at once.
      if(!HelpText2)
      {
        HelpText1.SetActive(true);
        vp_Utility.Activate(HelpWindow, false);
        vp_Utility.Activate(UI, true);
      }
      else
      {
        HelpText2.SetActive(true);
      }
    }
    else if(HelpText2.activeSelf)
    {
      HelpText2.SetActive(false);
      HelpText3.SetActive(true);
    }  
    else if(HelpText3.activeSelf)
    {
      HelpText3.SetActive(false);
      HelpText4.SetActive(true);
    }
    else if(HelpText4.activeSelf)
    {
      HelpText4.SetActive(false);
      HelpText5.SetActive(true);
    }
    else if(HelpText5.activeSelf)
    {
      HelpText5.SetActive(false);
      HelpText6.SetActive(true);
    }
    else if(HelpText6.activeSelf)
    {
      HelpText6.SetActive(false);
      HelpText1.SetActive(true);
      vp_Utility.Activate(HelpWindow, false);
      vp_Utility.Activate(UI, true);
    }
  }

  /// <summary>
  /// Each settings handler below writes its control's value under a fixed key and saves straight
  /// away. Toggles are stored as 1 or 0 and popups as their selected text, so readers elsewhere
  /// must compare against the exact popup labels.
  /// </summary>
  public virtual void ChangeRenderDistance(UIPopupList control)
  {
    PlayerPrefs.SetString("RenderDistance", control.value);
    PlayerPrefs.Save();
  }

  public virtual void ChangeTextureQuality(UIPopupList control)
  {
    PlayerPrefs.SetString("TextureQuality", control.value);
    PlayerPrefs.Save();
  }

  public virtual void ChangeAntialiasing(UIPopupList control)
  {
    PlayerPrefs.SetString("Antialiasing", control.value);
    PlayerPrefs.Save();
  }

  public virtual void ChangeShowTrashBushesGrass(UIToggle control)
  {
    PlayerPrefs.SetInt("ShowTrashBushesGrass", control.value ? 1 : 0);
    PlayerPrefs.Save();
  }

  public virtual void ChangeReduceScreenResolution(UIToggle control)
  {
    PlayerPrefs.SetInt("ReduceScreenResolution", control.value ? 1 : 0);
    PlayerPrefs.Save();
  }

  public virtual void ChangeUseMaterialsWithDetailMap(UIToggle control)
  {
    PlayerPrefs.SetInt("UseMaterialsWithDetailMap", control.value ? 1 : 0);
    PlayerPrefs.Save();
  }

  public virtual void ChangeUseMaterialsWithNormalMap(UIToggle control)
  {
    PlayerPrefs.SetInt("UseMaterialsWithNormalMap", control.value ? 1 : 0);
    PlayerPrefs.Save();
  }

  public virtual void ChangeShowShadows(UIToggle control)
  {
    PlayerPrefs.SetInt("ShowShadows", control.value ? 1 : 0);
    PlayerPrefs.Save();
  }

  public virtual void ChangeShowFog(UIToggle control)
  {
    PlayerPrefs.SetInt("ShowFog", control.value ? 1 : 0);
    PlayerPrefs.Save();
  }

  public virtual void ChangeShowLensFlares(UIToggle control)
  {
    PlayerPrefs.SetInt("ShowLensFlares", control.value ? 1 : 0);
    PlayerPrefs.Save();
  }

  /// <summary>
  /// The stored text must be exactly "Dynamic Joystick" or "Static Joystick" for Start to choose a
  /// joystick; any other label means touch pad.
  /// </summary>
  public virtual void ChangeControllerType(UIPopupList control)
  {
    PlayerPrefs.SetString("ControllerType", control.value);
    PlayerPrefs.Save();
  }

  /// <summary>
  /// Read by Start on the next scene load, not applied to the live look pad.
  /// </summary>
  public virtual void ChangeAutoCenterCamera(UIToggle control)
  {
    PlayerPrefs.SetInt("AutoCenterCamera", control.value ? 1 : 0);
    PlayerPrefs.Save();
  }

  /// <summary>
  /// The raw slider value is stored here; Start multiplies it by 2.8 (X) or 1.4 (Y) when it applies
  /// it.
  /// </summary>
  public virtual void ChangeCameraRotationSensitivityX(UISlider control)
  {
    PlayerPrefs.SetFloat("CameraRotationSensitivityX", control.value);
    PlayerPrefs.Save();
  }  

  public virtual void ChangeCameraRotationSensitivityY(UISlider control)
  {
    PlayerPrefs.SetFloat("CameraRotationSensitivityY", control.value);
    PlayerPrefs.Save();
  }

  public virtual void ChangeUseAimAssist(UIToggle control)
  {
    PlayerPrefs.SetInt("UseAimAssist", control.value ? 1 : 0);
    PlayerPrefs.Save();
  }

  public virtual void ChangeInvulnerability(UIToggle control)
  {
    PlayerPrefs.SetInt("Invulnerability", control.value ? 1 : 0);
    PlayerPrefs.Save();
  }

  public virtual void ChangeDurableToolsWeaponsProtection(UIToggle control)
  {
    PlayerPrefs.SetInt("DurableToolsWeaponsProtection", control.value ? 1 : 0);
    PlayerPrefs.Save();
  }

  public virtual void ChangeNonPerishableFood(UIToggle control)
  {
    PlayerPrefs.SetInt("NonPerishableFood", control.value ? 1 : 0);
    PlayerPrefs.Save();
  }

  public virtual void ChangeCreativeMode(UIToggle control)
  {
    PlayerPrefs.SetInt("CreativeMode", control.value ? 1 : 0);
    PlayerPrefs.Save();
  }

  /// <summary>
  /// Sets the same key ToggleMap writes, and the pause and inventory toggles read it to decide
  /// whether to flip the map.
  /// </summary>
  public virtual void ChangeShowMap(UIToggle control)
  {
    PlayerPrefs.SetInt("ShowMap", control.value ? 1 : 0);
    PlayerPrefs.Save();
  }

  public virtual void ChangeShowClock(UIToggle control)
  {
    PlayerPrefs.SetInt("ShowClock", control.value ? 1 : 0);
    PlayerPrefs.Save();
  }

  public virtual void ChangeSpawnAggressiveAnimals(UIToggle control)
  {
    PlayerPrefs.SetInt("SpawnAggressiveAnimals", control.value ? 1 : 0);
    PlayerPrefs.Save();
  }

  public virtual void ChangeSpawnZombies(UIToggle control)
  {
    PlayerPrefs.SetInt("SpawnZombies", control.value ? 1 : 0);
    PlayerPrefs.Save();
  }

  public virtual void ChangeShowBlood(UIToggle control)
  {
    PlayerPrefs.SetInt("ShowBlood", control.value ? 1 : 0);
    PlayerPrefs.Save();
  }

  public virtual void ChangeDayLength(UIPopupList control)
  {
    PlayerPrefs.SetString("DayLength", control.value);
    PlayerPrefs.Save();
  }

  public virtual void ChangeForestDensity(UISlider control)
  {
    PlayerPrefs.SetFloat("ForestDensity", control.value);
    PlayerPrefs.Save();
  }

  public virtual void SaveToCloud()
  {
    // Cloud actions need activation, meaning the stored UID must match this device's unique
    // identifier; otherwise an alert offering Activate is shown, and its button is handled in
    // alertButtonClickedEvent.
    if(!ObscuredPrefs.HasKey("UID") || !ObscuredPrefs.GetString("UID").Equals(SystemInfo.deviceUniqueIdentifier))
    {
      if(PlayerPrefs.GetString("ValmerexLanguage").Equals("Russian"))
        EtceteraAndroid.showAlert("Внимание!", "Ваша копия игры не активирована!\r\nВы не можете использовать загружать данные в Облако!", "Активировать", "Отмена");
      else
        EtceteraAndroid.showAlert("Attention!", "Your copy of the game is not activated!\r\nYou cannot upload data to Cloud!", "Activate", "Cancel");
    }
    else if(ObscuredPrefs.HasKey("Player") && ObscuredPrefs.HasKey("Inventory"))
    {
      if(PlayerPrefs.GetString("ValmerexLanguage").Equals("Russian"))
        EtceteraAndroid.showAlert("Внимание!", "Вы действительно хотите сохранить данные в Облако?\r\nВсе сохраненные в Облаке данные будут удалены!", "Загрузить данные в Облако", "Отмена");
      else
        EtceteraAndroid.showAlert("Attention!", "Do you really want to upload data to Cloud?\r\nAll data saved in Cloud will be erased!", "Upload data to Cloud", "Cancel");
    }
    else
    {
      if(PlayerPrefs.GetString("ValmerexLanguage").Equals("Russian"))
        EtceteraAndroid.showAlert("Внимание!", "Локальные сохраненные данные отсутствуют!", "OK");
      else
        EtceteraAndroid.showAlert("Attention!", "Locally saved data not found!", "OK");
    }
  }

  IEnumerator SaveToCloudEnumerator(WWWForm form)
  {
    // The reply is judged in three independent checks: a transport error shows the connection
    // alert, the body "1" means success, and any other body means failure.
    WWW www = new WWW("http://cloud.example/games/cloud.php", form);
    yield return www; 
    // The isDone test is always true after yielding the request, so the branches depend only on
    // error and text.
    if(www.isDone && www.error != null)
    {
      if(PlayerPrefs.GetString("ValmerexLanguage").Equals("Russian"))
        EtceteraAndroid.showAlert("Внимание!", "Отсутствует соединение с Интернет!", "OK");
      else
        EtceteraAndroid.showAlert("Attention!", "No Internet connection!", "OK");
    }
    if(www.isDone && www.error == null && www.text.Equals("1"))
    {
      if(PlayerPrefs.GetString("ValmerexLanguage").Equals("Russian"))
        EtceteraAndroid.showAlert("Внимание!", "Сохранение в Облако выполнено успешно!", "OK");
      else
        EtceteraAndroid.showAlert("Attention!", "Game data successfully saved to Cloud!", "OK");
    }
    if(www.isDone && www.error == null && !www.text.Equals("1"))
    {
      if(PlayerPrefs.GetString("ValmerexLanguage").Equals("Russian"))
        EtceteraAndroid.showAlert("Внимание!", "Ошибка!", "OK");
      else
        EtceteraAndroid.showAlert("Attention!", "Error!", "OK");
    }
  }    

  public virtual void LoadFromCloud()
  {
    // Unlike upload, download has no check for local data, since the local data is replaced
    // anyway.
    if(!ObscuredPrefs.HasKey("UID") || !ObscuredPrefs.GetString("UID").Equals(SystemInfo.deviceUniqueIdentifier))
    {
      if(PlayerPrefs.GetString("ValmerexLanguage").Equals("Russian"))
        EtceteraAndroid.showAlert("Внимание!", "Ваша копия игры не активирована!\r\nВы не можете использовать загружать данные из Облака!", "Активировать", "Отмена");
      else
        EtceteraAndroid.showAlert("Attention!", "Your copy of the game is not activated!\r\nYou cannot download data from Cloud!", "Activate", "Cancel");
    }
    else if(PlayerPrefs.GetString("ValmerexLanguage").Equals("Russian"))
      EtceteraAndroid.showAlert("Внимание!", "Вы действительно хотите загрузить данные из Облака?\r\nВсе локальные сохраненные данные будут удалены!", "Загрузить данные из Облака", "Отмена");
    else
      EtceteraAndroid.showAlert("Attention!", "Do you really want to download data from Cloud?\r\nAll locally saved data will be erased!", "Download data from Cloud", "Cancel");
  }

  IEnumerator LoadFromCloudEnumerator(WWWForm form)
  {
    WWW www = new WWW("http://cloud.example/games/cloud.php", form);
    yield return www; 
    if(www.isDone && www.error != null)
    {
      if(PlayerPrefs.GetString("ValmerexLanguage").Equals("Russian"))
        EtceteraAndroid.showAlert("Внимание!", "Отсутствует соединение с Интернет!", "OK");
      else
        EtceteraAndroid.showAlert("Attention!", "No Internet connection!", "OK");
    }
    // A reply of "0" means nothing is stored. A successful reply must split on '@' into exactly 9
    // sections; any other count (except "0") shows the error alert and leaves local data
    // untouched.
    if(www.isDone && www.error == null && www.text.Equals("0"))
    {
      if(PlayerPrefs.GetString("ValmerexLanguage").Equals("Russian"))
        EtceteraAndroid.showAlert("Внимание!", "Сохраненные данные отсутствуют в Облаке!", "OK");
      else
        EtceteraAndroid.showAlert("Attention!", "Save data not found in Cloud!", "OK");
    }
    if(www.isDone && www.error == null && !www.text.Equals("0") && www.text.Split(new char[] {'@'}).Length != 9)
    {
      if(PlayerPrefs.GetString("ValmerexLanguage").Equals("Russian"))
        EtceteraAndroid.showAlert("Внимание!", "Ошибка!", "OK");
      else
        EtceteraAndroid.showAlert("Attention!", "Error!", "OK");
    }
    if(www.isDone && www.error == null && www.text.Split(new char[] {'@'}).Length == 9)
    {
      // Local saves are deleted before the new ones are written, so a tile whose cloud record is
      // empty ends with no key at all. Car is deleted but not restored from the reply.
      ObscuredPrefs.DeleteKey("Player");
      ObscuredPrefs.DeleteKey("Inventory");
      ObscuredPrefs.DeleteKey("Car");
      // Tile keys run from Terrain_001 to Terrain_064, with ToString("000") zero-padding the
      // index, for example 7 becomes "007".
      for(int i = 1; i <= 64; i++)
      {
        PlayerPrefs.DeleteKey("Terrain_" + i.ToString("000") + "_PlayersBuildings");
        PlayerPrefs.DeleteKey("Terrain_" + i.ToString("000") + "_Buildings");
        PlayerPrefs.DeleteKey("Terrain_" + i.ToString("000") + "_Rocks");
        PlayerPrefs.DeleteKey("Terrain_" + i.ToString("000") + "_Trees");
        PlayerPrefs.DeleteKey("Terrain_" + i.ToString("000") + "_BushesAndGrass");
        PlayerPrefs.DeleteKey("Terrain_" + i.ToString("000") + "_Trash");
        PlayerPrefs.DeleteKey("Terrain_" + i.ToString("000") + "_RadiationArea");
      }
      // Section order is player, inventory, then player buildings, buildings, rocks, trees, bushes
      // and grass, trash, and radiation area.
      string[] sections = www.text.Split(new char[] {'@'});
      ObscuredPrefs.SetString("Player", sections[0]);
      ObscuredPrefs.SetString("Inventory", sections[1]);

      // Each tile section is '!'-separated "id#data" records, and reading starts at the second
      // record (index 1). For example, "A!005#xyz!006#" stores xyz under
      // Terrain_005_PlayersBuildings and writes nothing for 006 because its data is empty.
      string[] tileRecords = sections[2].Split(new char[] {'!'});
      for(int i = 1; i < tileRecords.Length; i++)
      {
        string[] tileIdAndData = tileRecords[i].Split(new char[] {'#'});
        if(tileIdAndData[1].Length > 0)
          PlayerPrefs.SetString("Terrain_" + tileIdAndData[0] + "_PlayersBuildings", tileIdAndData[1]);
      }

      tileRecords = sections[3].Split(new char[] {'!'});
      for(int i = 1; i < tileRecords.Length; i++)
      {
        string[] tileIdAndData = tileRecords[i].Split(new char[] {'#'});
        if(tileIdAndData[1].Length > 0)
          PlayerPrefs.SetString("Terrain_" + tileIdAndData[0] + "_Buildings", tileIdAndData[1]);
      }     

      tileRecords = sections[4].Split(new char[] {'!'});
      for(int i = 1; i < tileRecords.Length; i++)
      {
        string[] tileIdAndData = tileRecords[i].Split(new char[] {'#'});
        if(tileIdAndData[1].Length > 0)
          PlayerPrefs.SetString("Terrain_" + tileIdAndData[0] + "_Rocks", tileIdAndData[1]);
      } 

      tileRecords = sections[5].Split(new char[] {'!'});
      for(int i = 1; i < tileRecords.Length; i++)
      {
        string[] tileIdAndData = tileRecords[i].Split(new char[] {'#'});
        if(tileIdAndData[1].Length > 0)
          PlayerPrefs.SetString("Terrain_" + tileIdAndData[0] + "_Trees", tileIdAndData[1]);
      }

      tileRecords = sections[6].Split(new char[] {'!'});
      for(int i = 1; i < tileRecords.Length; i++)
      {
        string[] tileIdAndData = tileRecords[i].Split(new char[] {'#'});
        if(tileIdAndData[1].Length > 0)
          PlayerPrefs.SetString("Terrain_" + tileIdAndData[0] + "_BushesAndGrass", tileIdAndData[1]);
      }

      tileRecords = sections[7].Split(new char[] {'!'});
      for(int i = 1; i < tileRecords.Length; i++)
      {
        string[] tileIdAndData = tileRecords[i].Split(new char[] {'#'});
        if(tileIdAndData[1].Length > 0)
          PlayerPrefs.SetString("Terrain_" + tileIdAndData[0] + "_Trash", tileIdAndData[1]);
      } 

      // Radiation records hold integers stored with SetInt, so their data must parse as an int.
      tileRecords = sections[8].Split(new char[] {'!'});
      for(int i = 1; i < tileRecords.Length; i++)
      {
        string[] tileIdAndData = tileRecords[i].Split(new char[] {'#'});
        if(tileIdAndData[1].Length > 0)
          PlayerPrefs.SetInt("Terrain_" + tileIdAndData[0] + "_RadiationArea", int.Parse(tileIdAndData[1]));
      }

      // The new keys are flushed to disk once, after all sections are written.
      PlayerPrefs.Save();
      if(PlayerPrefs.GetString("ValmerexLanguage").Equals("Russian"))
        EtceteraAndroid.showAlert("Внимание!", "Загрузка из Облака выполнена успешно!", "OK");
      else
        EtceteraAndroid.showAlert("Attention!", "Game successfully loaded from Cloud!", "OK");
    }
  }    

  /// <summary>
  /// Alert results arrive only as the clicked button's text, so each action is chosen by matching
  /// the English or Russian label. A label changed in a showAlert call must be changed here as
  /// well, or that button does nothing.
  /// </summary>
  void alertButtonClickedEvent(string positiveButton)
  {
    if(positiveButton == "Quit" || positiveButton == "Выйти")
      Application.Quit();

    if(positiveButton == "Quit to main menu" || positiveButton == "Выйти в главное меню")
    {
      vp_TimeUtility.Paused = false;
      Application.LoadLevel(2);
    }
    // A new game deletes the same save keys the cloud download clears, saves both stores, and
    // loads the game scene that ContinueGame also uses.
    if(positiveButton == "Start new game" || positiveButton == "Начать новую игру")
    {
      ObscuredPrefs.DeleteKey("Player");
      ObscuredPrefs.DeleteKey("Inventory");
      ObscuredPrefs.DeleteKey("Car");
      for(int i = 1; i <= 64; i++)
      {
        PlayerPrefs.DeleteKey("Terrain_" + i.ToString("000") + "_RadiationArea");
        PlayerPrefs.DeleteKey("Terrain_" + i.ToString("000") + "_Rocks");
        PlayerPrefs.DeleteKey("Terrain_" + i.ToString("000") + "_Trees");
        PlayerPrefs.DeleteKey("Terrain_" + i.ToString("000") + "_Buildings");
        PlayerPrefs.DeleteKey("Terrain_" + i.ToString("000") + "_BushesAndGrass");
        PlayerPrefs.DeleteKey("Terrain_" + i.ToString("000") + "_Trash");
        PlayerPrefs.DeleteKey("Terrain_" + i.ToString("000") + "_PlayersBuildings");
      } 
      ObscuredPrefs.Save();
      PlayerPrefs.Save(); 
      Application.LoadLevel(3);
    }
    // Performs the same save as Save, without the pause toggle or the alert, before moving to the
    // activation scene.
    if(positiveButton == "Save and Activate" || positiveButton == "Сохранить и активировать")
    {
      damageHandler.Save();
      inventory.Save();
      ObstaclePlacer[] obstaclePlacers = terrain.GetComponentsInChildren<ObstaclePlacer>();
      foreach(ObstaclePlacer obstaclePlacer in obstaclePlacers)
      {
        obstaclePlacer.SaveBuildings();
        obstaclePlacer.SaveRocks();
        obstaclePlacer.SaveTrees();
        obstaclePlacer.SavePlayersBuildings();
        obstaclePlacer.SaveBushesAndGrass();
        obstaclePlacer.SaveTrash();
      }
      PlayerPrefs.Save();
      Application.LoadLevel(7);
    }
    if(positiveButton == "Activate" || positiveButton == "Активировать")
    {
      vp_TimeUtility.Paused = false;
      Application.LoadLevel(7);
    }

    // The upload packs each of the seven tile categories into one string, one "id#data" record per
    // tile joined by '!'. For example, tiles 001 = "abc" and 002 empty give "001#abc!002#!…!064#",
    // and the final '!' is then removed.
    if(positiveButton == "Upload data to Cloud" || positiveButton == "Загрузить данные в Облако")
    {
      WWWForm form = new WWWForm();
      form.AddField("operation", "save");
      form.AddField("table_name", "the_survivor_cloud");
      form.AddField("e_mail", PlayerPrefs.GetString("EMail"));
      form.AddField("player", ObscuredPrefs.GetString("Player"));
      form.AddField("inventory", ObscuredPrefs.GetString("Inventory"));

      string players_buildings = string.Empty;   
      string buildings = string.Empty;
      string rocks = string.Empty;
      string trees = string.Empty;
      string bushes_grass = string.Empty;
      string trash = string.Empty;
      string radiation_area = string.Empty;

      for(int i = 1; i <= 64; i++) 
      {
        players_buildings += i.ToString("000") + "#" + PlayerPrefs.GetString("Terrain_" + i.ToString("000") + "_PlayersBuildings") + "!";
        buildings += i.ToString("000") + "#" + PlayerPrefs.GetString("Terrain_" + i.ToString("000") + "_Buildings") + "!";
        rocks += i.ToString("000") + "#" + PlayerPrefs.GetString("Terrain_" + i.ToString("000") + "_Rocks") + "!";
        trees += i.ToString("000") + "#" + PlayerPrefs.GetString("Terrain_" + i.ToString("000") + "_Trees") + "!";
        bushes_grass += i.ToString("000") + "#" + PlayerPrefs.GetString("Terrain_" + i.ToString("000") + "_BushesAndGrass") + "!";
        trash += i.ToString("000") + "#" + PlayerPrefs.GetString("Terrain_" + i.ToString("000") + "_Trash") + "!";
        // Radiation uses GetInt, so a tile with no stored value is sent as "0", not as empty.
        radiation_area += i.ToString("000") + "#" + PlayerPrefs.GetInt("Terrain_" + i.ToString("000") + "_RadiationArea").ToString() + "!";
      }

      players_buildings = players_buildings.Remove(players_buildings.Length - 1, 1);
      buildings = buildings.Remove(buildings.Length - 1, 1);
      rocks = rocks.Remove(rocks.Length - 1, 1);
      trees = trees.Remove(trees.Length - 1, 1);
      bushes_grass = bushes_grass.Remove(bushes_grass.Length - 1, 1);
      trash = trash.Remove(trash.Length - 1, 1);
      radiation_area = radiation_area.Remove(radiation_area.Length - 1, 1);

      form.AddField("players_buildings", players_buildings);
      form.AddField("buildings", buildings); 
      form.AddField("rocks", rocks);
      form.AddField("trees", trees);
      form.AddField("bushes_grass", bushes_grass);
      form.AddField("trash", trash);
      form.AddField("radiation_area", radiation_area);

      // The request runs as a coroutine on this MonoBehaviour, so it stops if the Menu is disabled
      // or destroyed before the reply arrives.
      StartCoroutine(SaveToCloudEnumerator(form));
    }

    if(positiveButton == "Download data from Cloud" || positiveButton == "Загрузить данные из Облака")
    {
      WWWForm form = new WWWForm();
      // A load request carries only the operation, table and e-mail fields; the reply is parsed in
      // LoadFromCloudEnumerator.
      form.AddField("operation", "load");
      form.AddField("table_name", "the_survivor_cloud");
      form.AddField("e_mail", PlayerPrefs.GetString("EMail"));
      StartCoroutine(LoadFromCloudEnumerator(form));
    }
  }

  /// <summary>
  /// Cancelling an alert takes no action beyond logging, so every dismissed confirmation leaves
  /// state unchanged.
  /// </summary>
  void alertCancelledEvent()
  {
    Debug.Log("alertCancelledEvent");
  }

  #endregion
}
