// The menu levels, built in code: the objects, names and wiring the scripts look up. Art is blank.
using System.Collections.Generic;
using UnityEngine;

public static class MenuLevels
{
	// The four extras that the game extras screen locks until they are bought.
	public static readonly string[] Extras = { "DurableToolsWeaponsProtection", "NonPerishableFood", "CreativeMode", "Invulnerability" };

	// Level 0: language, Greenlight window, review prompt, device id, Continue.
	public static void Intro()
	{
		GameObject root = SceneKit.Obj("UI Root");
		GameObject intro = SceneKit.Obj("Intro", root);
		GameObject textEnglish = SceneKit.Label("TextEnglish", intro, "Survive: gather, craft, build and stay alive.").gameObject;
		GameObject textRussian = SceneKit.Label("TextRussian", intro, "Выживай: собирай, создавай, строй и останься в живых.").gameObject;
		textRussian.SetActive(false);

		GameObject greenlight = SceneKit.Obj("Greenlight", root);
		Greenlight window = greenlight.AddComponent<Greenlight>();
		GameObject greenlightEnglish = SceneKit.Label("TextEnglish", greenlight, "Vote for us on Steam Greenlight!").gameObject;
		GameObject greenlightRussian = SceneKit.Label("TextRussian", greenlight, "Проголосуйте за нас в Steam Greenlight!").gameObject;
		greenlightRussian.SetActive(false);
		SceneKit.Button("Vote", greenlight, window, "Vote");
		SceneKit.Button("RemindMeLater", greenlight, window, "RemindMeLater");
		SceneKit.Button("DoNotShowAgain", greenlight, window, "DoNotShowAgain");

		SceneKit.Label("DeviceID", root, "").gameObject.AddComponent<GetUID>();
		SceneKit.Label("DesktopOnly", root, "Press Esc to open the menu").gameObject.AddComponent<HideIn>().Android = true;

		// The language is settled first, so the review prompt that follows is in it.
		ValmerexLocalization localization = root.AddComponent<ValmerexLocalization>();
		localization.englishTexts = new GameObject[] { textEnglish, greenlightEnglish };
		localization.russianTexts = new GameObject[] { textRussian, greenlightRussian };
		root.AddComponent<AskForReview>();
		Menu menu = root.AddComponent<Menu>();
		SceneKit.Button("Continue", root, menu, "Continue");
	}

	// Levels 1 and 6: one control per Menu.Change* handler, each started from the saved value; the extras are on level 8 only.
	public static void Settings()
	{
		GameObject root = SceneKit.Obj("UI Root");
		Menu menu = root.AddComponent<Menu>();

		Popup("RenderDistance", root, menu, "300 m", "100 m", "200 m", "300 m", "500 m");
		Popup("TextureQuality", root, menu, "High", "Low", "Medium", "High");
		Popup("Antialiasing", root, menu, "Off", "Off", "2x", "4x");
		Popup("ControllerType", root, menu, "Dynamic Joystick", "Dynamic Joystick", "Static Joystick", "Touch Pad");
		Popup("DayLength", root, menu, "30 min", "15 min", "30 min", "60 min", "120 min");

		Toggle("ShowTrashBushesGrass", root, menu, true);
		Toggle("ReduceScreenResolution", root, menu, false);
		Toggle("UseMaterialsWithDetailMap", root, menu, true);
		Toggle("UseMaterialsWithNormalMap", root, menu, true);
		Toggle("ShowShadows", root, menu, true);
		Toggle("ShowFog", root, menu, true);
		Toggle("ShowLensFlares", root, menu, true);
		Toggle("AutoCenterCamera", root, menu, true);
		Toggle("UseAimAssist", root, menu, true);
		Toggle("ShowMap", root, menu, true);
		Toggle("ShowClock", root, menu, true);
		Toggle("SpawnAggressiveAnimals", root, menu, true);
		Toggle("SpawnZombies", root, menu, true);
		Toggle("ShowBlood", root, menu, true);

		Slider("CameraRotationSensitivityX", root, menu, 0.5f);
		Slider("CameraRotationSensitivityY", root, menu, 0.5f);
		Slider("ForestDensity", root, menu, 1f);

		SceneKit.Button("Close", root, menu, "Close");
	}

	// Level 2: the main menu and the ad and controller listeners.
	public static void MainMenu()
	{
		GameObject root = SceneKit.Obj("UI Root");
		Menu menu = root.AddComponent<Menu>();
		SceneKit.Button("NewGame", root, menu, "StartNewGame");
		UIButton load = SceneKit.Button("Load", root, menu, "Load");
		load.gameObject.AddComponent<LoadButton>();
		SceneKit.Button("Settings", root, menu, "Settings");
		SceneKit.Button("Multiplayer", root, menu, "Multiplayer");
		SceneKit.Button("Activation", root, menu, "Activation");
		SceneKit.Button("GameExtras", root, menu, "GameExtras");
		SceneKit.Button("Quit", root, menu, "Quit");
		SceneKit.Button("PrivacyPolicy", root, menu, "PrivacyPolicy");

		GameObject services = SceneKit.Obj("Services");
		services.AddComponent<ValmerexAdMob>();
		services.AddComponent<ValmerexSteamController>();
	}

	// Level 3: loads the game level.
	public static void LoadingScreen()
	{
		GameObject root = SceneKit.Obj("UI Root");
		GameObject loading = SceneKit.Obj("Loading", root);
		GameObject bar = SceneKit.Obj("LoadingBar", loading);
		loading.AddComponent<Loading>().loadingbar = bar;
	}

	// Level 5: multiplayer.
	public static void Multiplayer()
	{
		ActivationScreen("Multiplayer");
	}

	// Level 7: activation.
	public static void Activation()
	{
		ActivationScreen("Activation");
	}

	static void ActivationScreen(string title)
	{
		GameObject root = SceneKit.Obj("UI Root");
		GetActivationStatus status = root.AddComponent<GetActivationStatus>();
		SceneKit.Label("Title", root, title);

		GameObject screen1 = SceneKit.Obj("Screen1", root);
		GameObject screen2 = SceneKit.Obj("Screen2", root);
		screen2.SetActive(false);
		status.screen1 = screen1;
		status.screen2 = screen2;

		status.eMailInput = Input("EMail", screen1, status);
		status.playerNameInput = Input("PlayerName", screen1, status);
		status.googlePlayOrderNumberInput = Input("GooglePlayOrderNumber", screen1, status);
		status.activationStatusLabel = SceneKit.Label("ActivationStatus", screen1, "");
		status.activateButton = SceneKit.Button("Activate", screen1, status, "Activate");
		status.deactivateButton = SceneKit.Button("Deactivate", screen1, status, "Deactivate");
		status.startMultiplayerGameButton = SceneKit.Button("StartMultiplayerGame", screen1, status, "StartMultiplayerGame");
		SceneKit.Button("Refresh", screen1, status, "RefreshData");

		status.connectingToServerLabel = SceneKit.Label("ConnectingToServer", screen2, "");
		GameObject logo = SceneKit.Obj("AnimatedLogo", screen2);
		logo.AddComponent<Animation>();
		status.animatedLogo = logo;

		SceneKit.Button("Close", root, status, "Close");
	}

	// Level 8: the game extras, locked until bought.
	public static void GameExtras()
	{
		GameObject root = SceneKit.Obj("UI Root");
		Menu menu = root.AddComponent<Menu>();
		InAppPurchases purchases = root.AddComponent<InAppPurchases>();
		purchases.toggle1 = Toggle(Extras[0], root, menu, false);
		purchases.toggle2 = Toggle(Extras[1], root, menu, false);
		purchases.toggle3 = Toggle(Extras[2], root, menu, false);
		purchases.toggle4 = Toggle(Extras[3], root, menu, false);
		SceneKit.Button("UnlockGameExtras", root, purchases, "UnlockGameExtras");
		SceneKit.Button("RestoreGameExtras", root, purchases, "RestoreGameExtras");
		SceneKit.Button("Close", root, menu, "Close");
	}

	// A popup list named after its setting, started from the saved value, calling menu.Change<name>(popup).
	static UIPopupList Popup(string name, GameObject parent, Menu menu, string value, params string[] items)
	{
		GameObject go = SceneKit.Obj(name, parent);
		UIPopupList popup = go.AddComponent<UIPopupList>();
		popup.items = new List<string>(items);
		popup.value = PlayerPrefs.HasKey(name) ? PlayerPrefs.GetString(name) : value;
		popup.onChange.Add(new EventDelegate(menu, "Change" + name, popup));
		return popup;
	}

	// A toggle named after its setting, started from the saved value, calling menu.Change<name>(toggle).
	static UIToggle Toggle(string name, GameObject parent, Menu menu, bool value)
	{
		bool saved = PlayerPrefs.HasKey(name) ? PlayerPrefs.GetInt(name) == 1 : value;
		return SceneKit.Toggle(name, parent, saved, menu, "Change" + name, "$self");
	}

	// A slider named after its setting, started from the saved value, calling menu.Change<name>(slider).
	static UISlider Slider(string name, GameObject parent, Menu menu, float value)
	{
		GameObject go = SceneKit.Obj(name, parent);
		UISlider slider = go.AddComponent<UISlider>();
		slider.value = PlayerPrefs.HasKey(name) ? PlayerPrefs.GetFloat(name) : value;
		slider.onChange.Add(new EventDelegate(menu, "Change" + name, slider));
		return slider;
	}

	// An input (with its sprite) named after its PlayerPrefs key, started from the saved text, calling status.ChangeText(input).
	static UIInput Input(string name, GameObject parent, GetActivationStatus status)
	{
		GameObject go = SceneKit.Obj(name, parent);
		go.AddComponent<UISprite>();
		UIInput input = go.AddComponent<UIInput>();
		input.value = PlayerPrefs.GetString(name);
		input.onChange.Add(new EventDelegate(status, "ChangeText", input));
		return input;
	}
}
