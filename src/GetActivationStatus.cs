/*
 * Runs a device activation screen that checks this device with a remote script over HTTP, then
 * unlocks a screen for starting a multiplayer game. Start disables all three buttons and runs
 * Verification using the e-mail, player name and order number saved earlier in PlayerPrefs.
 * Activate and Deactivate check the live input fields and run Activation or Deactivation with
 * those values. Each coroutine turns the server's plain-text reply into a status label, a stored
 * or deleted "UID" in ObscuredPrefs, and a set of usable buttons and inputs. StartMultiplayerGame
 * switches to a second screen whose label Update changes over time, until Close or a 60-second
 * timeout resets it.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using CodeStage.AntiCheat.ObscuredTypes;

public class GetActivationStatus : MonoBehaviour
{
	/// <summary>
	/// Activation and Deactivation send the values of these three inputs. The coroutines disable or
	/// re-enable each input together with the UISprite on the same GameObject, so each input must
	/// carry a UISprite; otherwise GetComponent returns null and the access throws.
	/// </summary>
	public UIInput eMailInput;
	public UIInput playerNameInput;
	public UIInput googlePlayOrderNumberInput;
	
	/// <summary>
	/// The server reply decides which of these buttons are enabled. Each one is null-checked before
	/// use, so any of them may be left unassigned.
	/// </summary>
	public UIButton activateButton;
	public UIButton deactivateButton;
	public UIButton startMultiplayerGameButton;
	
	/// <summary>
	/// Status texts are wrapped in NGUI colour tags such as [ff0000]...[-].
	/// </summary>
	public UILabel activationStatusLabel;
	public UILabel connectingToServerLabel;
	
	/// <summary>
	/// screen1 holds the activation form and screen2 the connecting view. Close chooses its action
	/// from whichever one is active.
	/// </summary>
	public GameObject screen1;
	public GameObject screen2;
	/// <summary>
	/// Needs a legacy Animation component. Its wrap mode is set to Loop while connecting and back
	/// to Once on timeout.
	/// </summary>
	public GameObject animatedLogo;

	/// <summary>
	/// Seconds counted while connecting. It is reset to 0 on timeout and by Close, and
	/// StartMultiplayerGame never resets it. Those two resets are what make each new attempt begin
	/// with the first message.
	/// </summary>
	float updateDelta = 0f;
	
	/// <summary>
	/// True only from StartMultiplayerGame until either the 60-second timeout or a Close from
	/// screen2. Update does nothing while it is false.
	/// </summary>
	bool connecting = false;
	
	/// <summary>
	/// Language name, read once in Start. Any value other than "Russian", including an empty string
	/// when the key is missing, selects the English texts.
	/// </summary>
	string lang = string.Empty;
	
	/// <summary>
	/// Saves the control's value under its GameObject's name. Verification reads the keys "EMail",
	/// "PlayerName" and "GooglePlayOrderNumber", so the input objects must have those names for the
	/// saved data to be found.
	/// </summary>
	public void ChangeText(UIInput control)
	{
		PlayerPrefs.SetString(control.gameObject.name, control.value);
		
		// Save writes the prefs to disk right away instead of waiting for the application to quit.
		PlayerPrefs.Save();
	}

	
	/// <summary>
	/// Sends the verification request again with the saved values. The reply updates the label and
	/// controls the same way as at Start.
	/// </summary>
	public void RefreshData()
	{	
		StartCoroutine(Verification());	
	}

	
	/// <summary>
	/// Switches to the connecting view. It only starts the timed messages and the logo loop; no
	/// connection is made in this method.
	/// </summary>
	public void StartMultiplayerGame()
	{
		// Setting this starts the timer, so on the next frame updateDelta is above 0 and Update
		// shows the first server message.
		connecting = true;
	
		screen1.SetActive(false);
		screen2.SetActive(true);
		
		animatedLogo.animation.wrapMode = WrapMode.Loop;
	}

	
	/// <summary>
	/// On the form screen, Close leaves by loading the scene at build index 2. On the connecting
	/// screen, it returns to the form and clears the timer state.
	/// </summary>
	public void Close()
	{
		if (screen1.activeSelf)
		{
			Application.LoadLevel(2);
		}
		else if (screen2.activeSelf)
		{
			screen1.SetActive(true);
			screen2.SetActive(false);
			
			connecting = false;
			updateDelta = 0f;			
		}
	}

	
	/// <summary>
	/// The buttons start disabled, so nothing can be pressed until a Verification reply enables the
	/// right ones. A failed or unrecognised reply leaves them disabled.
	/// </summary>
	void Start()
	{
		lang = PlayerPrefs.GetString("ValmerexLanguage");

	
		if (activateButton)
		{
			activateButton.isEnabled = false;
		}
		
		if (deactivateButton)
		{
			deactivateButton.isEnabled = false;
		}
		
		if (startMultiplayerGameButton)
		{
			startMultiplayerGameButton.isEnabled = false;
		}
	

		// Verification starts last, after the buttons are disabled, so the reply handlers always
		// begin from a known state.
		StartCoroutine(Verification());
	}

	
	/// <summary>
	/// Each frame while connecting, the elapsed time picks one message per 10-second band, testing
	/// from the highest band down. For example, updateDelta 35 fails &gt;60, &gt;50 and &gt;40,
	/// then matches &gt;30 and shows 'South America'; a value of 5 shows 'Europe'.
	/// </summary>
	void Update()
	{
		if (connecting)
		{
			updateDelta += Time.deltaTime;
			
			// After 60 seconds the attempt counts as failed. The failure text stays on the label,
			// the timer stops and resets, and the logo animation stops looping.
			if (updateDelta > 60f)
			{
				if (lang.Equals("Russian"))
				{
					connectingToServerLabel.text = "[ff0000]Не могу подключиться к многопользовательскому\r\n серверу... Пожалуйста, попробуйте позже...[-]";
				}
				else
				{
					connectingToServerLabel.text = "[ff0000]Could not connect to multiplayer\r\n server... Please try later...[-]";
				}
				
				connecting = false;
				updateDelta = 0f;
				
				animatedLogo.animation.wrapMode = WrapMode.Once;
			}
			else if (updateDelta > 50f)
			{
				if (lang.Equals("Russian"))
				{
					connectingToServerLabel.text = "[008800]Пытаюсь подключиться к серверу\r\n'Африка'...[-]";
				}
				else
				{
					connectingToServerLabel.text = "[008800]Trying to connect to server\r\n'Africa'...[-]";
				}
			}
			else if (updateDelta > 40f)
			{
				if (lang.Equals("Russian"))
				{
					connectingToServerLabel.text = "[008800]Пытаюсь подключиться к серверу\r\n'Австралия'...[-]";
				}
				else
				{
					connectingToServerLabel.text = "[008800]Trying to connect to server\r\n'Australia'...[-]";
				}
			}
			else if (updateDelta > 30f)
			{
				if (lang.Equals("Russian"))
				{
					connectingToServerLabel.text = "[008800]Пытаюсь подключиться к серверу\r\n'Южная Америка'...[-]";
				}
				else
				{
					connectingToServerLabel.text = "[008800]Trying to connect to server\r\n'South America'...[-]";
				}
			}
			else if (updateDelta > 20f)
			{
				if (lang.Equals("Russian"))
				{
					connectingToServerLabel.text = "[008800]Пытаюсь подключиться к серверу\r\n'Северная Америка'...[-]";
				}
				else
				{
					connectingToServerLabel.text = "[008800]Trying to connect to server\r\n'North America'...[-]";
				}
			}
			else if (updateDelta > 10f)
			{
				if (lang.Equals("Russian"))
				{
					connectingToServerLabel.text = "[008800]Пытаюсь подключиться к серверу\r\n'Азия'...[-]";
				}
				else
				{
					connectingToServerLabel.text = "[008800]Trying to connect to server\r\n'Asia'...[-]";
				}
			}
			else if (updateDelta > 0f)
			{
				if (lang.Equals("Russian"))
				{
					connectingToServerLabel.text = "[008800]Пытаюсь подключиться к серверу\r\n'Европа'...[-]";
				}
				else
				{
					connectingToServerLabel.text = "[008800]Trying to connect to server\r\n'Europe'...[-]";
				}
			}
		}
	}

	
	/// <summary>
	/// Sends the activation request only when all three fields pass the local format checks.
	/// Otherwise it shows one alert per failing field, so up to three alerts can appear one after
	/// another.
	/// </summary>
	public void Activate()
	{
		// The e-mail must be non-empty and contain both '@' and '.'. The order number must have
		// one of three shapes: 37 characters with a '.', 24 characters with both '.' and '-', or
		// 20 characters with a '.'. The sample formats in the alert fit these: 20 digits + '.' +
		// 16 digits is 37, 'GPA.' + 16 digits is 20, and 'GPA.1234-5678-9012-34567' is 24.
		if (eMailInput.value.Length > 0 && eMailInput.value.Contains("@") && eMailInput.value.Contains(".") && playerNameInput.value.Length > 0 &&
		    ((googlePlayOrderNumberInput.value.Length == 37 && googlePlayOrderNumberInput.value.Contains(".")) ||
		     (googlePlayOrderNumberInput.value.Length == 24 && googlePlayOrderNumberInput.value.Contains(".") && googlePlayOrderNumberInput.value.Contains("-")) ||
		     (googlePlayOrderNumberInput.value.Length == 20 && googlePlayOrderNumberInput.value.Contains(".")))
		    )
		{
			StartCoroutine(Activation());
		}
		else
		{
			if (eMailInput.value.Length <= 0 || !eMailInput.value.Contains("@") || !eMailInput.value.Contains("."))
			{
				if (PlayerPrefs.GetString("ValmerexLanguage").Equals("Russian"))
				{
					Prime31.EtceteraAndroid.showAlert("Внимание!", "E-Mail введен неверно!", "OK");
				}
				else
				{
					Prime31.EtceteraAndroid.showAlert("Attention!", "E-Mail is not valid!", "OK");
				}
			}
			
			if (playerNameInput.value.Length <= 0)
			{
				if (PlayerPrefs.GetString("ValmerexLanguage").Equals("Russian"))
				{
					Prime31.EtceteraAndroid.showAlert("Внимание!", "Имя игрока введено неверно!", "OK");
				}
				else
				{
					Prime31.EtceteraAndroid.showAlert("Attention!", "Player name is not valid!", "OK");
				}
			}
			
			// This is the negation of the order-number part of the test above, so the alert
			// appears exactly when none of the three shapes match. For example, 'GPA-1234' (length
			// 8) fails all three. Both conditions must be edited together.
			if ((googlePlayOrderNumberInput.value.Length != 37 || !googlePlayOrderNumberInput.value.Contains(".")) &&
			    (googlePlayOrderNumberInput.value.Length != 24 || !googlePlayOrderNumberInput.value.Contains(".") || !googlePlayOrderNumberInput.value.Contains("-")) &&
			    (googlePlayOrderNumberInput.value.Length != 20 || !googlePlayOrderNumberInput.value.Contains("."))
			    )
			{
				if (PlayerPrefs.GetString("ValmerexLanguage").Equals("Russian"))
				{
					Prime31.EtceteraAndroid.showAlert("Внимание!", "Номер заказа введен неверно!\nОбразец форматов номера заказа:\n12999763169054705758.1234567890123456\nGPA.1234567890123456\nGPA.1234-5678-9012-34567", "OK");
				}
				else
				{
					Prime31.EtceteraAndroid.showAlert("Attention!", "Order number is not valid!\nValid order number formats:\n12999763169054705758.1234567890123456\nGPA.1234567890123456\nGPA.1234-5678-9012-34567", "OK");
				}
			}
		}
	}

	
	/// <summary>
	/// Runs the same checks and alerts as Activate before starting Deactivation. Any change to the
	/// accepted formats has to be made in both methods.
	/// </summary>
	public void Deactivate()
	{
		if (eMailInput.value.Length > 0 && eMailInput.value.Contains("@") && eMailInput.value.Contains(".") && playerNameInput.value.Length > 0 &&
		    ((googlePlayOrderNumberInput.value.Length == 37 && googlePlayOrderNumberInput.value.Contains(".")) ||
		     (googlePlayOrderNumberInput.value.Length == 24 && googlePlayOrderNumberInput.value.Contains(".") && googlePlayOrderNumberInput.value.Contains("-")) ||
		     (googlePlayOrderNumberInput.value.Length == 20 && googlePlayOrderNumberInput.value.Contains(".")))
		    )
		{
			StartCoroutine(Deactivation());
		}
		else
		{
			if (eMailInput.value.Length <= 0 || !eMailInput.value.Contains("@") || !eMailInput.value.Contains("."))
			{
				if (PlayerPrefs.GetString("ValmerexLanguage").Equals("Russian"))
				{
					Prime31.EtceteraAndroid.showAlert("Внимание!", "E-Mail введен неверно!", "OK");
				}
				else
				{
					Prime31.EtceteraAndroid.showAlert("Attention!", "E-Mail is not valid!", "OK");
				}
			}
			
			if (playerNameInput.value.Length <= 0)
			{
				if (PlayerPrefs.GetString("ValmerexLanguage").Equals("Russian"))
				{
					Prime31.EtceteraAndroid.showAlert("Внимание!", "Имя игрока введено неверно!", "OK");
				}
				else
				{
					Prime31.EtceteraAndroid.showAlert("Attention!", "Player name is not valid!", "OK");
				}
			}
			
			if ((googlePlayOrderNumberInput.value.Length != 37 || !googlePlayOrderNumberInput.value.Contains(".")) &&
			    (googlePlayOrderNumberInput.value.Length != 24 || !googlePlayOrderNumberInput.value.Contains(".") || !googlePlayOrderNumberInput.value.Contains("-")) &&
			    (googlePlayOrderNumberInput.value.Length != 20 || !googlePlayOrderNumberInput.value.Contains("."))
			    )
			{
				if (PlayerPrefs.GetString("ValmerexLanguage").Equals("Russian"))
				{
					Prime31.EtceteraAndroid.showAlert("Внимание!", "Номер заказа введен неверно!\nОбразец форматов номера заказа:\n12999763169054705758.1234567890123456\nGPA.1234567890123456\nGPA.1234-5678-9012-34567", "OK");
				}
				else
				{
					Prime31.EtceteraAndroid.showAlert("Attention!", "Order number is not valid!\nValid order number formats:\n12999763169054705758.1234567890123456\nGPA.1234567890123456\nGPA.1234-5678-9012-34567", "OK");
				}
			}
		}
	}

	
	/// <summary>
	/// Reads the saved identity from PlayerPrefs, not from the live inputs. It handles a transport
	/// error and the replies "-1", "0", "1" and "2"; any other text leaves the screen as it was.
	/// </summary>
	IEnumerator Verification()
	{
		// Sends the request 0.2 seconds after the coroutine starts.
		yield return new WaitForSeconds(0.2f);
	
		// The e-mail, name and order number are URL-escaped so characters such as '@' and spaces
		// survive in the query string.
		WWW www = new WWW("http://activation.example/games/activateDevice.php?operation=verification&table_name=the_survivor_mp&e_mail=" + WWW.EscapeURL(PlayerPrefs.GetString("EMail")) + "&player_name=" + WWW.EscapeURL(PlayerPrefs.GetString("PlayerName")) + "&order_number=" + WWW.EscapeURL(PlayerPrefs.GetString("GooglePlayOrderNumber")) + "&device_uid=" + SystemInfo.deviceUniqueIdentifier);
	
		// Yielding the WWW object pauses the coroutine until the download finishes, so isDone is
		// true in each check below.
		yield return www;	
	
		// A transport error locks the whole form with all buttons and inputs off, and it stays
		// that way until another request, such as one from RefreshData, returns a handled reply.
		if (www.isDone && www.error != null)
		{
			if (lang.Equals("Russian"))
			{
				activationStatusLabel.text = "[ff0000]Отсутствует соединение с Интернет[-]";
			}
			else
			{
				activationStatusLabel.text = "[ff0000]No Internet connection[-]";
			}
			
			if (activateButton)
			{
				activateButton.isEnabled = false;
			}
			
			if (deactivateButton)
			{
				deactivateButton.isEnabled = false;
			}
			
			if (startMultiplayerGameButton)
			{
				startMultiplayerGameButton.isEnabled = false;
			}
			
			if (eMailInput)
			{
				eMailInput.enabled = false;
			
				eMailInput.GetComponent<UISprite>().enabled = false;
			}
			
			if (playerNameInput)
			{
				playerNameInput.enabled = false;
			
				playerNameInput.GetComponent<UISprite>().enabled = false;
			}
			
			if (googlePlayOrderNumberInput)
			{
				googlePlayOrderNumberInput.enabled = false;
			
				googlePlayOrderNumberInput.GetComponent<UISprite>().enabled = false;
			}
		}
	
		// "-1" means the device is activated but the account is blacklisted. The UID is still
		// stored and deactivation stays possible, but multiplayer stays locked.
		if (www.isDone && www.error == null && www.text.Equals("-1"))
		{
			if (lang.Equals("Russian"))
			{
				activationStatusLabel.text = "[008800]Устройство активировано[-]\n[ff0000]Ваш мультиплеер-аккаунт в черном списке[-]";
			}
			else
			{
				activationStatusLabel.text = "[008800]Device activated[-]\n[ff0000]Your multiplayer-account is blacklisted[-]";
			}
			
			// Stores the device identifier under "UID" in ObscuredPrefs, and Save writes it out at
			// once.
			ObscuredPrefs.SetString("UID", SystemInfo.deviceUniqueIdentifier);
			
			ObscuredPrefs.Save();
			
			if (activateButton)
			{
				activateButton.isEnabled = false;
			}
			
			if (deactivateButton)
			{
				deactivateButton.isEnabled = true;
			}
			
			if (startMultiplayerGameButton)
			{
				startMultiplayerGameButton.isEnabled = false;
			}
			
			if (eMailInput)
			{
				eMailInput.enabled = false;
			
				eMailInput.GetComponent<UISprite>().enabled = false;
			}
			
			if (playerNameInput)
			{
				playerNameInput.enabled = false;
			
				playerNameInput.GetComponent<UISprite>().enabled = false;
			}
			
			if (googlePlayOrderNumberInput)
			{
				googlePlayOrderNumberInput.enabled = false;
			
				googlePlayOrderNumberInput.GetComponent<UISprite>().enabled = false;
			}
		}
	
		// "0" means the device is not activated. The stored UID is removed, and only the form
		// fields and the activate button are enabled.
		if (www.isDone && www.error == null && www.text.Equals("0"))
		{
			if (lang.Equals("Russian"))
			{
				activationStatusLabel.text = "[ff0000]Устройство не активировано[-]";
			}
			else
			{
				activationStatusLabel.text = "[ff0000]Device not activated[-]";
			}
			
			ObscuredPrefs.DeleteKey("UID");
			
			ObscuredPrefs.Save();
			
			if (activateButton)
			{
				activateButton.isEnabled = true;
			}
			
			if (deactivateButton)
			{
				deactivateButton.isEnabled = false;
			}
			
			if (startMultiplayerGameButton)
			{
				startMultiplayerGameButton.isEnabled = false;
			}
			
			if (eMailInput)
			{
				eMailInput.enabled = true;
			
				eMailInput.GetComponent<UISprite>().enabled = true;
			}
			
			if (playerNameInput)
			{
				playerNameInput.enabled = true;
			
				playerNameInput.GetComponent<UISprite>().enabled = true;
			}
			
			if (googlePlayOrderNumberInput)
			{
				googlePlayOrderNumberInput.enabled = true;
			
				googlePlayOrderNumberInput.GetComponent<UISprite>().enabled = true;
			}
		}
	
		// "1" means the request is still pending. Nothing is written to ObscuredPrefs, so any UID
		// stored earlier is kept, and only deactivation is allowed.
		if (www.isDone && www.error == null && www.text.Equals("1"))
		{
			if (lang.Equals("Russian"))
			{
				activationStatusLabel.text = "[ffff00]Запрос активации на рассмотрении\n(это может занять до 12 часов с момента покупки)[-]";
			}
			else
			{
				activationStatusLabel.text = "[ffff00]Activation request is under review\n(this may take up to 12 hours after purchase)[-]";
			}
			
			if (activateButton)
			{
				activateButton.isEnabled = false;
			}
			
			if (deactivateButton)
			{
				deactivateButton.isEnabled = true;
			}
			
			if (startMultiplayerGameButton)
			{
				startMultiplayerGameButton.isEnabled = false;
			}
			
			if (eMailInput)
			{
				eMailInput.enabled = false;
			
				eMailInput.GetComponent<UISprite>().enabled = false;
			}
			
			if (playerNameInput)
			{
				playerNameInput.enabled = false;
			
				playerNameInput.GetComponent<UISprite>().enabled = false;
			}
			
			if (googlePlayOrderNumberInput)
			{
				googlePlayOrderNumberInput.enabled = false;
			
				googlePlayOrderNumberInput.GetComponent<UISprite>().enabled = false;
			}
		}
	
		// "2" is the only reply that enables startMultiplayerGameButton. It also stores the UID
		// and locks the inputs.
		if (www.isDone && www.error == null && www.text.Equals("2"))
		{
			if (lang.Equals("Russian"))
			{
				activationStatusLabel.text = "[008800]Устройство активировано[-]";
			}
			else
			{
				activationStatusLabel.text = "[008800]Device activated[-]";
			}
			
			ObscuredPrefs.SetString("UID", SystemInfo.deviceUniqueIdentifier);
			
			ObscuredPrefs.Save();
			
			if (activateButton)
			{
				activateButton.isEnabled = false;
			}
			
			if (deactivateButton)
			{
				deactivateButton.isEnabled = true;
			}
			
			if (startMultiplayerGameButton)
			{
				startMultiplayerGameButton.isEnabled = true;
			}
			
			if (eMailInput)
			{
				eMailInput.enabled = false;
			
				eMailInput.GetComponent<UISprite>().enabled = false;
			}
			
			if (playerNameInput)
			{
				playerNameInput.enabled = false;
			
				playerNameInput.GetComponent<UISprite>().enabled = false;
			}
			
			if (googlePlayOrderNumberInput)
			{
				googlePlayOrderNumberInput.enabled = false;
			
				googlePlayOrderNumberInput.GetComponent<UISprite>().enabled = false;
			}
		}
	}	
	
	
	/// <summary>
	/// Sends the current field values rather than the saved prefs. It handles a transport error and
	/// the replies "-1", "1", "2", "3" and "4"; the replies it shares with Verification set the
	/// same label, UID and controls.
	/// </summary>
	IEnumerator Activation()
	{
	
		WWW www = new WWW("http://activation.example/games/activateDevice.php?operation=activation&table_name=the_survivor_mp&e_mail=" + WWW.EscapeURL(eMailInput.value) + "&player_name=" + WWW.EscapeURL(playerNameInput.value) + "&order_number=" + WWW.EscapeURL(googlePlayOrderNumberInput.value) + "&device_uid=" + SystemInfo.deviceUniqueIdentifier);
		
		yield return www;
		
		if (www.isDone && www.error != null)
		{
			if (lang.Equals("Russian"))
			{
				activationStatusLabel.text = "[ff0000]Отсутствует соединение с Интернет[-]";
			}
			else
			{
				activationStatusLabel.text = "[ff0000]No Internet connection[-]";
			}
			
			if (activateButton)
			{
				activateButton.isEnabled = false;
			}
			
			if (deactivateButton)
			{
				deactivateButton.isEnabled = false;
			}
			
			if (startMultiplayerGameButton)
			{
				startMultiplayerGameButton.isEnabled = false;
			}
			
			if (eMailInput)
			{
				eMailInput.enabled = false;
			
				eMailInput.GetComponent<UISprite>().enabled = false;
			}
			
			if (playerNameInput)
			{
				playerNameInput.enabled = false;
			
				playerNameInput.GetComponent<UISprite>().enabled = false;
			}
			
			if (googlePlayOrderNumberInput)
			{
				googlePlayOrderNumberInput.enabled = false;
			
				googlePlayOrderNumberInput.GetComponent<UISprite>().enabled = false;
			}
		}
		
		
		// A blacklisted reply still records the UID here, as in Verification, so that state
		// persists across launches.
		if (www.isDone && www.error == null && www.text.Equals("-1"))
		{
			if (lang.Equals("Russian"))
			{
				activationStatusLabel.text = "[008800]Устройство активировано[-]\n[ff0000]Ваш мультиплеер-аккаунт в черном списке[-]";
			}
			else
			{
				activationStatusLabel.text = "[008800]Device activated[-]\n[ff0000]Your multiplayer-account is blacklisted[-]";
			}
			
			ObscuredPrefs.SetString("UID", SystemInfo.deviceUniqueIdentifier);
			
			ObscuredPrefs.Save();
			
			if (activateButton)
			{
				activateButton.isEnabled = false;
			}
			
			if (deactivateButton)
			{
				deactivateButton.isEnabled = true;
			}
			
			if (startMultiplayerGameButton)
			{
				startMultiplayerGameButton.isEnabled = false;
			}
			
			if (eMailInput)
			{
				eMailInput.enabled = false;
			
				eMailInput.GetComponent<UISprite>().enabled = false;
			}
			
			if (playerNameInput)
			{
				playerNameInput.enabled = false;
			
				playerNameInput.GetComponent<UISprite>().enabled = false;
			}
			
			if (googlePlayOrderNumberInput)
			{
				googlePlayOrderNumberInput.enabled = false;
			
				googlePlayOrderNumberInput.GetComponent<UISprite>().enabled = false;
			}
		}
		
		if (www.isDone && www.error == null && www.text.Equals("1"))
		{
			if (lang.Equals("Russian"))
			{
				activationStatusLabel.text = "[ffff00]Запрос активации на рассмотрении\n(это может занять до 12 часов с момента покупки)[-]";
			}
			else
			{
				activationStatusLabel.text = "[ffff00]Activation request is under review\n(this may take up to 12 hours after purchase)[-]";
			}
			
			if (activateButton)
			{
				activateButton.isEnabled = false;
			}
			
			if (deactivateButton)
			{
				deactivateButton.isEnabled = true;
			}
			
			if (startMultiplayerGameButton)
			{
				startMultiplayerGameButton.isEnabled = false;
			}
			
			if (eMailInput)
			{
				eMailInput.enabled = false;
			
				eMailInput.GetComponent<UISprite>().enabled = false;
			}
			
			if (playerNameInput)
			{
				playerNameInput.enabled = false;
			
				playerNameInput.GetComponent<UISprite>().enabled = false;
			}
			
			if (googlePlayOrderNumberInput)
			{
				googlePlayOrderNumberInput.enabled = false;
			
				googlePlayOrderNumberInput.GetComponent<UISprite>().enabled = false;
			}
		}
		
		if (www.isDone && www.error == null && www.text.Equals("2"))
		{
			if (lang.Equals("Russian"))
			{
				activationStatusLabel.text = "[008800]Устройство активировано[-]";
			}
			else
			{
				activationStatusLabel.text = "[008800]Device activated[-]";
			}
			
			ObscuredPrefs.SetString("UID", SystemInfo.deviceUniqueIdentifier);
			
			ObscuredPrefs.Save();
			
			if (activateButton)
			{
				activateButton.isEnabled = false;
			}
			
			if (deactivateButton)
			{
				deactivateButton.isEnabled = true;
			}
			
			if (startMultiplayerGameButton)
			{
				startMultiplayerGameButton.isEnabled = true;
			}
			
			if (eMailInput)
			{
				eMailInput.enabled = false;
			
				eMailInput.GetComponent<UISprite>().enabled = false;
			}
			
			if (playerNameInput)
			{
				playerNameInput.enabled = false;
			
				playerNameInput.GetComponent<UISprite>().enabled = false;
			}
			
			if (googlePlayOrderNumberInput)
			{
				googlePlayOrderNumberInput.enabled = false;
			
				googlePlayOrderNumberInput.GetComponent<UISprite>().enabled = false;
			}
		}
		
		// "3" and "4" are rejections. They return the form to an editable state with activation
		// allowed again, and they leave the UID in ObscuredPrefs untouched.
		if (www.isDone && www.error == null && www.text.Equals("3"))
		{
			if (lang.Equals("Russian"))
			{
				activationStatusLabel.text = "[ff0000]Номер заказа уже использован[-]";
			}
			else
			{
				activationStatusLabel.text = "[ff0000]Order number is already used[-]";
			}
			
			if (activateButton)
			{
				activateButton.isEnabled = true;
			}
			
			if (deactivateButton)
			{
				deactivateButton.isEnabled = false;
			}
			
			if (startMultiplayerGameButton)
			{
				startMultiplayerGameButton.isEnabled = false;
			}
			
			if (eMailInput)
			{
				eMailInput.enabled = true;
			
				eMailInput.GetComponent<UISprite>().enabled = true;
			}
			
			if (playerNameInput)
			{
				playerNameInput.enabled = true;
			
				playerNameInput.GetComponent<UISprite>().enabled = true;
			}
			
			if (googlePlayOrderNumberInput)
			{
				googlePlayOrderNumberInput.enabled = true;
			
				googlePlayOrderNumberInput.GetComponent<UISprite>().enabled = true;
			}
		}
		
		if (www.isDone && www.error == null && www.text.Equals("4"))
		{
			if (lang.Equals("Russian"))
			{
				activationStatusLabel.text = "[ff0000]Вы исчерпали лимит активаций[-]";
			}
			else
			{
				activationStatusLabel.text = "[ff0000]Activations limit reached[-]";
			}
			
			if (activateButton)
			{
				activateButton.isEnabled = true;
			}
			
			if (deactivateButton)
			{
				deactivateButton.isEnabled = false;
			}
			
			if (startMultiplayerGameButton)
			{
				startMultiplayerGameButton.isEnabled = false;
			}
			
			if (eMailInput)
			{
				eMailInput.enabled = true;
			
				eMailInput.GetComponent<UISprite>().enabled = true;
			}
			
			if (playerNameInput)
			{
				playerNameInput.enabled = true;
			
				playerNameInput.GetComponent<UISprite>().enabled = true;
			}
			
			if (googlePlayOrderNumberInput)
			{
				googlePlayOrderNumberInput.enabled = true;
			
				googlePlayOrderNumberInput.GetComponent<UISprite>().enabled = true;
			}
		}
	}	
	
	
	/// <summary>
	/// Sends the current field values and handles only a transport error and the reply "0". On "0"
	/// it deletes the stored UID and reopens the form for a new activation; any other reply leaves
	/// the controls as they were.
	/// </summary>
	IEnumerator Deactivation()
	{
	
		WWW www = new WWW("http://activation.example/games/activateDevice.php?operation=deactivation&table_name=the_survivor_mp&e_mail=" + WWW.EscapeURL(eMailInput.value) + "&player_name=" + WWW.EscapeURL(playerNameInput.value) + "&order_number=" + WWW.EscapeURL(googlePlayOrderNumberInput.value) + "&device_uid=" + SystemInfo.deviceUniqueIdentifier);
		
		yield return www;
		
		if (www.isDone && www.error != null)
		{
			if (lang.Equals("Russian"))
			{
				activationStatusLabel.text = "[ff0000]Отсутствует соединение с Интернет[-]";
			}
			else
			{
				activationStatusLabel.text = "[ff0000]No Internet connection[-]";
			}
			
			if (activateButton)
			{
				activateButton.isEnabled = false;
			}
			
			if (deactivateButton)
			{
				deactivateButton.isEnabled = false;
			}
			
			if (startMultiplayerGameButton)
			{
				startMultiplayerGameButton.isEnabled = false;
			}
			
			if (eMailInput)
			{
				eMailInput.enabled = false;
			
				eMailInput.GetComponent<UISprite>().enabled = false;
			}
			
			if (playerNameInput)
			{
				playerNameInput.enabled = false;
			
				playerNameInput.GetComponent<UISprite>().enabled = false;
			}
			
			if (googlePlayOrderNumberInput)
			{
				googlePlayOrderNumberInput.enabled = false;
			
				googlePlayOrderNumberInput.GetComponent<UISprite>().enabled = false;
			}
		}
	
		if (www.isDone && www.error == null && www.text.Equals("0"))
		{
			if (lang.Equals("Russian"))
			{
				activationStatusLabel.text = "[ff0000]Устройство не активировано[-]";
			}
			else
			{
				activationStatusLabel.text = "[ff0000]Device not activated[-]";
			}
			
			ObscuredPrefs.DeleteKey("UID");
			
			ObscuredPrefs.Save();
			
			if (activateButton)
			{
				activateButton.isEnabled = true;
			}
			
			if (deactivateButton)
			{
				deactivateButton.isEnabled = false;
			}
			
			if (startMultiplayerGameButton)
			{
				startMultiplayerGameButton.isEnabled = false;
			}
			
			if (eMailInput)
			{
				eMailInput.enabled = true;
			
				eMailInput.GetComponent<UISprite>().enabled = true;
			}
			
			if (playerNameInput)
			{
				playerNameInput.enabled = true;
			
				playerNameInput.GetComponent<UISprite>().enabled = true;
			}
			
			if (googlePlayOrderNumberInput)
			{
				googlePlayOrderNumberInput.enabled = true;
			
				googlePlayOrderNumberInput.GetComponent<UISprite>().enabled = true;
			}
		}
	}
}
