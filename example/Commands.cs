// The player's commands, one a line: what a finger, a device plug-in or the clock would do.
using System;
using System.Globalization;
using Prime31;
using UnityEngine;

public static class Commands
{
	/// <summary>
	/// Every number is read and printed with the invariant culture, so "1.5" means one and a half
	/// whatever the machine's locale.
	/// </summary>
	static readonly CultureInfo Inv = CultureInfo.InvariantCulture;

	// What outside code delivers by name besides a weapon's hit (Damage...): the ad plug-in's events and the framework's TryAttempt.
	static readonly string[] Delivered = { "receivedAdEvent", "failedToReceiveAdEvent", "interstitialReceivedAdEvent", "interstitialFailedToReceiveAdEvent", "TryAttempt" };

	// A script's exception is printed and the game goes on, as the engine does.
	public static void Run(string line)
	{
		try {
			Execute(line);
		} catch (Exception e) {
			// A script method reached through reflection throws wrapped in
			// TargetInvocationException; the inner exception is the script's own, so its type and
			// message are printed instead of the wrapper's.
			Exception cause = e is System.Reflection.TargetInvocationException && e.InnerException != null ? e.InnerException : e;
			Console.WriteLine("Exception: " + cause.GetType().Name + ": " + cause.Message);
		}
	}

	/// <summary>
	/// The verb is everything before the first space and rest is the trimmed remainder. For
	/// example, "tap  10  20" gives verb "tap", rest "10  20" and words ["10", "20"], because empty
	/// entries are dropped.
	/// </summary>
	static void Execute(string line)
	{
		if (line == null)
			return;
		line = line.Trim();
		if (line.Length == 0)
			return;
		int space = line.IndexOf(' ');
		string verb = space < 0 ? line : line.Substring(0, space);
		string rest = space < 0 ? "" : line.Substring(space + 1).Trim();
		// Commands that take a path or a label use rest whole, so names with spaces survive; only
		// the numeric commands use words.
		string[] words = rest.Length == 0 ? new string[0] : rest.Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
		// A wrong argument count prints "?" and returns before anything is touched. Every command
		// that acts calls Host.Step afterwards, while show and prefs only print.
		switch (verb)
		{
			case "click": Click(rest); break;
			case "set": Set(rest); break;
			case "tap":
				if (words.Length != 2) { Console.WriteLine("?"); return; }
				Tap(Number(words[0]), Number(words[1]));
				break;
			case "drag":
				if (words.Length != 4) { Console.WriteLine("?"); return; }
				Drag(Number(words[0]), Number(words[1]), Number(words[2]), Number(words[3]));
				break;
			case "use": Use(rest); break;
			case "send": Send(rest); break;
			case "alert":
				if (rest.Length == 0) { Console.WriteLine("?"); return; }
				// The whole of rest is the button label, so a label with spaces still matches.
				if (rest == "cancel")
				{
					if (!EtceteraAndroidManager.alertCancelled())
						Console.WriteLine("no alert showing");
				}
				else if (!EtceteraAndroidManager.alertButtonClicked(rest))
					Console.WriteLine("no alert button: " + rest);
				// The step runs even when no alert was showing.
				Host.Step();
				break;
			case "review":
				bool answered;
				// An unknown answer returns before the step, so nothing advances.
				if (rest == "rate") answered = EtceteraAndroidManager.askForReviewWillOpenMarket();
				else if (rest == "later") answered = EtceteraAndroidManager.askForReviewRemindMeLater();
				else if (rest == "never") answered = EtceteraAndroidManager.askForReviewDontAskAgain();
				else { Console.WriteLine("?"); return; }
				if (!answered)
					Console.WriteLine("no review prompt showing");
				Host.Step();
				break;
			case "go":
				if (words.Length != 3) { Console.WriteLine("?"); return; }
				Go(new Vector3(Number(words[0]), Number(words[1]), Number(words[2])));
				break;
			case "hour":
				if (words.Length != 1) { Console.WriteLine("?"); return; }
				Hour(Number(words[0]));
				break;
			case "wait":
				if (words.Length != 1) { Console.WriteLine("?"); return; }
				Host.Run(Number(words[0]));
				break;
			case "show": Show(rest); break;
			case "prefs": Prefs(); break;
			case "quit": Application.Quit(); break;
			default: Console.WriteLine("?"); break;
		}
	}

	// A number as typed; not a number gives NaN, which the callers refuse.
	static float Number(string s)
	{
		float f;
		// NumberStyles.Float allows a sign, a decimal point and an exponent but no thousands
		// separator: "1e3" gives 1000, while "1,5" and "abc" give NaN.
		return float.TryParse(s, NumberStyles.Float, Inv, out f) ? f : float.NaN;
	}

	static GameObject Find(string path)
	{
		// An empty path skips the lookup but still prints "no object: " with nothing after it.
		GameObject go = path.Length > 0 ? Host.Find(path) : null;
		if (go == null)
			Console.WriteLine("no object: " + path);
		return go;
	}

	// Splits "PATH REST" where PATH may hold spaces: the longest leading part that names an object.
	static GameObject SplitPath(string text, out string rest)
	{
		rest = null;
		// Only cut points at a space are tried, from the right, so the first match is the longest
		// path. For "Old Car Damage 5", it tries "Old Car Damage" + "5", then "Old Car" + "Damage
		// 5", and so on. The cut at the full length is passed over because REST would be empty.
		for (int i = text.Length; i > 0; i--)
		{
			if (i < text.Length && text[i] != ' ')
				continue;
			string path = text.Substring(0, i).Trim();
			string after = i < text.Length ? text.Substring(i + 1).Trim() : "";
			if (after.Length == 0 || path.Length == 0)
				continue;
			GameObject go = Host.Find(path);
			if (go != null)
			{
				rest = after;
				return go;
			}
		}
		Console.WriteLine("no object: " + text);
		return null;
	}

	static void Click(string path)
	{
		GameObject go = Find(path);
		if (go == null)
			return;
		// An object with both a button and a toggle is clicked as a button only.
		UIButton button = go.GetComponent<UIButton>();
		UIToggle toggle = go.GetComponent<UIToggle>();
		if (button != null)
		{
			if (!button.Click())
				Console.WriteLine("button not enabled or not active: " + path);
		}
		else if (toggle != null)
		{
			if (!toggle.Click())
				Console.WriteLine("toggle not enabled or not active: " + path);
		}
		else
			Console.WriteLine("no button or toggle: " + path);
		Host.Step();
	}

	static void Set(string text)
	{
		string value;
		GameObject go = SplitPath(text, out value);
		if (go == null)
			return;
		UIInput input = go.GetComponent<UIInput>();
		UIPopupList popup = go.GetComponent<UIPopupList>();
		UISlider slider = go.GetComponent<UISlider>();
		UIToggle toggle = go.GetComponent<UIToggle>();
		// When several controls share the object, the first one present in the order input, popup,
		// slider, toggle is the one set.
		Behaviour control = input != null ? input : popup != null ? popup : slider != null ? slider : (Behaviour)toggle;
		if (control == null)
		{
			Console.WriteLine("no control: " + go.name);
			return;
		}
		float f = 0f;
		bool b = false;
		// The value is checked before the enabled check and before any assignment, so a refused
		// value changes nothing and runs no step.
		if (control == slider)
		{
			f = Number(value);
			if (float.IsNaN(f)) { Console.WriteLine("?"); return; }
		}
		// A popup value must equal one of its items exactly.
		if (control == popup && !popup.items.Contains(value)) { Console.WriteLine("?"); return; }
		if (control == toggle)
		{
			// Only "1", "true", "0" and "false" are accepted, case included.
			if (value == "1" || value == "true") b = true;
			else if (value == "0" || value == "false") b = false;
			else { Console.WriteLine("?"); return; }
		}
		// A disabled control only prints a message, yet the step below still runs.
		if (!control.enabled)
			Console.WriteLine("control not enabled: " + go.name);
		else if (control == input)
			input.value = value;
		else if (control == popup)
			popup.value = value;
		else if (control == slider)
			slider.value = f;
		else
			toggle.value = b;
		Host.Step();
	}

	static void Tap(float x, float y)
	{
		if (float.IsNaN(x) || float.IsNaN(y)) { Console.WriteLine("?"); return; }
		// Began and Ended are separated by a Host.Step call, so they arrive in different steps
		// rather than cancelling within one.
		Host.Touch(TouchPhase.Began, new Vector2(x, y));
		Host.Step();
		Host.Touch(TouchPhase.Ended, new Vector2(x, y));
		Host.Step();
	}

	static void Drag(float x1, float y1, float x2, float y2)
	{
		if (float.IsNaN(x1) || float.IsNaN(y1) || float.IsNaN(x2) || float.IsNaN(y2)) { Console.WriteLine("?"); return; }
		Host.Touch(TouchPhase.Began, new Vector2(x1, y1));
		Host.Step();
		// A single Moved jumps straight to the end point; there are no points in between.
		Host.Touch(TouchPhase.Moved, new Vector2(x2, y2));
		Host.Step();
		Host.Touch(TouchPhase.Ended, new Vector2(x2, y2));
		Host.Step();
	}

	static void Use(string path)
	{
		GameObject go = Find(path);
		if (go == null)
			return;
		vp_Switch sw = go.GetComponent<vp_Switch>();
		// The player is looked up with GameObject.Find rather than Host.Find. A missing switch is
		// reported before a missing player.
		GameObject player = GameObject.Find("AdvancedPlayer");
		vp_FPPlayerEventHandler handler = player != null ? player.GetComponent<vp_FPPlayerEventHandler>() : null;
		if (sw == null) { Console.WriteLine("no switch: " + path); return; }
		if (handler == null) { Console.WriteLine("no player"); return; }
		if (!sw.TryInteract(handler))
			Console.WriteLine("nothing happens");
		Host.Step();
	}

	static void Send(string text)
	{
		string rest;
		GameObject go = SplitPath(text, out rest);
		if (go == null)
			return;
		int space = rest.IndexOf(' ');
		string message = space < 0 ? rest : rest.Substring(0, space);
		// For example, "send Bear Damage 25" gives message "Damage" and arg "25".
		string arg = space < 0 ? null : rest.Substring(space + 1).Trim();
		// Only messages whose names start with "Damage" or appear in Delivered may be sent; any
		// other name prints "?".
		if (!message.StartsWith("Damage") && Array.IndexOf(Delivered, message) < 0) { Console.WriteLine("?"); return; }
		float f;
		// A numeric argument is sent as a float and any other text as a string, so "Damage 25"
		// delivers 25f and "Damage x" delivers "x".
		if (arg == null)
			go.SendMessage(message);
		else if (float.TryParse(arg, NumberStyles.Float, Inv, out f))
			go.SendMessage(message, f);
		else
			go.SendMessage(message, arg);
		Host.Step();
	}

	static void Go(Vector3 position)
	{
		if (float.IsNaN(position.x) || float.IsNaN(position.y) || float.IsNaN(position.z)) { Console.WriteLine("?"); return; }
		GameObject player = Find("AdvancedPlayer");
		if (player == null)
			return;
		player.transform.position = position;
		Host.Step();
	}

	static void Hour(float hour)
	{
		if (float.IsNaN(hour)) { Console.WriteLine("?"); return; }
		GameObject dome = Find("Sky Dome");
		TOD_Sky sky = dome != null ? dome.GetComponent<TOD_Sky>() : null;
		if (sky == null)
		{
			// When the dome itself is missing, Find has already printed; "no sky" is printed only
			// for a dome without TOD_Sky.
			if (dome != null) Console.WriteLine("no sky");
			return;
		}
		sky.Cycle.Hour = hour;
		Host.Step();
	}

	static void Show(string path)
	{
		GameObject go = Find(path);
		if (go == null)
			return;
		// activeSelf true but activeInHierarchy false means an ancestor is switched off.
		Console.WriteLine(path + ": " + (go.activeInHierarchy ? "active" : go.activeSelf ? "inactive (parent inactive)" : "inactive"));
		Describe("", go);
		Transform t = go.transform;
		string names = "";
		for (int i = 0; i < t.childCount; i++)
		{
			Transform child = t.GetChild(i);
			Describe(child.name + ": ", child.gameObject);
			// Each child gets its own component lines, and its name is also gathered into one
			// comma-separated summary line.
			names += (i > 0 ? ", " : "") + child.name + (child.gameObject.activeSelf ? "" : " (inactive)");
		}
		if (t.childCount > 0)
			Console.WriteLine("  children: " + names);
	}

	// Prints one line for each part of one object that holds a control's value or shows or plays something.
	static void Describe(string prefix, GameObject go)
	{
		foreach (Component c in go.GetComponents<Component>())
		{
			string text = Describe(c);
			if (text != null)
				Console.WriteLine("  " + prefix + text);
		}
	}

	static string Describe(Component c)
	{
		// The first matching case wins. Types without a case, and a sprite whose fillAmount is at
		// least 1, give null and print nothing.
		switch (c)
		{
			case UILabel label: return "label " + Quote(label.text) + Flag(!label.gameObject.activeInHierarchy, "hidden");
			case UIToggle toggle: return "toggle " + OnOff(toggle.value) + Flag(!toggle.enabled, "disabled");
			case UIInput input: return "input " + Quote(input.value) + Flag(!input.enabled, "disabled");
			case UIPopupList popup: return "popup " + Quote(popup.value) + " of " + string.Join(", ", popup.items);
			case UISlider slider: return "slider " + N(slider.value);
			case UIButton button: return "button " + (button.isEnabled && button.enabled ? "enabled" : "disabled");
			case UISprite sprite: return sprite.fillAmount < 1f ? "fill " + N(sprite.fillAmount) : null;
			case Renderer renderer: return "renderer " + Name(renderer.sharedMaterial) + Flag(!renderer.enabled, "hidden");
			case Camera cam:
				return "camera far " + N(cam.farClipPlane) + ", rect " + cam.pixelRect + ", at " + cam.transform.position
					+ (cam == Camera.main ? ", fog " + OnOff(RenderSettings.fog) : "") + Flag(!cam.enabled, "disabled");
			case Light light: return "light shadows " + light.shadows;
			case AudioSource audio: return "audio " + Name(audio.clip) + (audio.isPlaying ? " playing" : "");
			case Animation animation: return "animation " + (animation.lastCrossFaded != null ? Quote(animation.lastCrossFaded) : "none");
			case vp_PlayerEventHandler p:
				return "condition Health " + N(p.Health.Get()) + ", Stamina " + N(p.Stamina.Get()) + ", Mind " + N(p.Mind.Get())
					+ ", Thirst " + N(p.Thirst.Get()) + ", Hunger " + N(p.Hunger.Get()) + ", Radiation " + N(p.Radiation.Get())
					+ ", Armor " + N(p.Armor.Get()) + ", Bleeding " + OnOff(p.Bleeding.Get()) + ", ComfortCold " + OnOff(p.ComfortCold.Get())
					+ ", Protection " + string.Join(" ", p.Protection.Get());
		}
		return null;
	}

	static string Quote(string s) { return "\"" + s + "\""; }
	static string Name(UnityEngine.Object o) { return o != null ? Quote(o.name) : "none"; }
	static string OnOff(bool b) { return b ? "on" : "off"; }
	static string Flag(bool set, string word) { return set ? " (" + word + ")" : ""; }
	/// <summary>
	/// Up to three decimals, trailing zeros dropped: 1.23456 prints "1.235" and 2 prints "2".
	/// </summary>
	static string N(float f) { return f.ToString("0.###", Inv); }

	static void Prefs()
	{
		// Each key is printed with its value converted through the invariant culture, so float
		// values show a dot.
		foreach (string key in PlayerPrefs.AllKeys())
			Console.WriteLine(key + " = " + Convert.ToString(PlayerPrefs.GetValue(key), Inv));
	}
}
