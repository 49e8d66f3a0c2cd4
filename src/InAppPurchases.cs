/*
 * Handles the single "game extras" in-app purchase through the GoogleIAB plugin and mirrors the
 * unlocked state onto four UI toggles. Start subscribes to the plugin events and initialises
 * billing. The billing-support callbacks store a flag that Buy later reads. Purchase and inventory
 * callbacks write or delete an ObscuredPrefs key named after the product id; its value is the
 * device identifier wrapped in asterisks. On the first frame, Update compares that key against the
 * current device to decide whether the toggles keep their values and stay usable.
 */
using Prime31;
using UnityEngine;
using CodeStage.AntiCheat.ObscuredTypes;
using System.Collections.Generic;

public class InAppPurchases : MonoBehaviour {

	private string sku1 = "com.torteren.thesurvivor.unlockgameextras";
	/// <summary>
	/// Filled from sku1 in Start; used as the product list for every inventory query.
	/// </summary>
	private string[] skus = new string[1];

	public UIToggle toggle1;
	public UIToggle toggle2;
	public UIToggle toggle3;
	public UIToggle toggle4;

	private bool first = true;

	void Start() {
		skus[0] = sku1;

		// Each subscription here has a matching removal in OnDestroy; keep the two lists in step,
		// or the static events keep calling a destroyed component.
		EtceteraAndroidManager.promptFinishedWithTextEvent += promptFinishedWithTextEvent;
		EtceteraAndroidManager.promptCancelledEvent += promptCancelledEvent;
		
		GoogleIABManager.billingSupportedEvent += billingSupportedEvent;
		GoogleIABManager.billingNotSupportedEvent += billingNotSupportedEvent;
		GoogleIABManager.queryInventorySucceededEvent += queryInventorySucceededEvent;
		GoogleIABManager.queryInventoryFailedEvent += queryInventoryFailedEvent;
		GoogleIABManager.purchaseCompleteAwaitingVerificationEvent += purchaseCompleteAwaitingVerificationEvent;
		GoogleIABManager.purchaseSucceededEvent += purchaseSucceededEvent;
		GoogleIABManager.purchaseFailedEvent += purchaseFailedEvent;
		GoogleIABManager.consumePurchaseSucceededEvent += consumePurchaseSucceededEvent;
		GoogleIABManager.consumePurchaseFailedEvent += consumePurchaseFailedEvent;

		// Initialising billing leads to billingSupportedEvent or billingNotSupportedEvent, which
		// set the "BillingSupport" pref that Buy checks.
		GoogleIAB.init("YOUR_GOOGLE_PLAY_PUBLIC_KEY");
	}

	void Update() {
		// Runs only on the first frame, after Start. If the stored value does not equal the
		// asterisk-wrapped id of this device, the toggles are switched off, and all four are then
		// locked unless that value matches.
		if (first) {
			if (!ObscuredPrefs.GetString(sku1).Equals("*****" + SystemInfo.deviceUniqueIdentifier + "*****")) {
				toggle1.value = false;
				toggle2.value = false;
				toggle3.value = false;
				toggle4.value = false;
			}
			
			toggle1.enabled = false;
			toggle2.enabled = false;
			toggle3.enabled = false;
			toggle4.enabled = false;
			
			if (ObscuredPrefs.GetString(sku1).Equals("*****" + SystemInfo.deviceUniqueIdentifier + "*****")) {
				toggle1.enabled = true;
				toggle2.enabled = true;
				toggle3.enabled = true;
				toggle4.enabled = true;
			}
			
			first = false;
		}
	}

	void Buy(string sku) {
		// Buy goes ahead only if an earlier billing callback stored 1; otherwise it shows an alert
		// in Russian or English, chosen by the saved language.
		if (PlayerPrefs.GetInt("BillingSupport") == 1) {
			GoogleIAB.queryInventory(skus);
			GoogleIAB.purchaseProduct(sku);
		} else {
			if (PlayerPrefs.GetString("ValmerexLanguage").Equals("Russian")) EtceteraAndroid.showAlert("Внимание!", "Внутриигровые покупки не доступны для вашего аккаунта!", "OK");
			else EtceteraAndroid.showAlert("Attention!", "In-app purchases are not available for your account!", "OK");
		}
	}
	public virtual void UnlockGameExtras() {
		Buy(this.sku1);
	}

	/// <summary>
	/// Restoring only queries inventory; any unlock happens in queryInventorySucceededEvent.
	/// </summary>
	public virtual void RestoreGameExtras() {
		GoogleIAB.queryInventory(skus);
	}

	void OnDestroy() {
		EtceteraAndroidManager.promptFinishedWithTextEvent -= promptFinishedWithTextEvent;
		EtceteraAndroidManager.promptCancelledEvent -= promptCancelledEvent;
		
		GoogleIABManager.billingSupportedEvent -= billingSupportedEvent;
		GoogleIABManager.billingNotSupportedEvent -= billingNotSupportedEvent;
		GoogleIABManager.queryInventorySucceededEvent -= queryInventorySucceededEvent;
		GoogleIABManager.queryInventoryFailedEvent -= queryInventoryFailedEvent;
		GoogleIABManager.purchaseCompleteAwaitingVerificationEvent -= purchaseCompleteAwaitingVerificationEvent;
		GoogleIABManager.purchaseSucceededEvent -= purchaseSucceededEvent;
		GoogleIABManager.purchaseFailedEvent -= purchaseFailedEvent;
		GoogleIABManager.consumePurchaseSucceededEvent -= consumePurchaseSucceededEvent;
		GoogleIABManager.consumePurchaseFailedEvent -= consumePurchaseFailedEvent;
	}


	/// <summary>
	/// The key is the product id it receives, so any purchased id is saved, not only sku1.
	/// </summary>
	void SaveTransaction(string transaction) {
		ObscuredPrefs.SetString(transaction, "*****" + SystemInfo.deviceUniqueIdentifier + "*****");
		ObscuredPrefs.Save();
		
		toggle1.enabled = true;
		toggle2.enabled = true;
		toggle3.enabled = true;
		toggle4.enabled = true;
	}

	void promptFinishedWithTextEvent( string promptText )
	{}

	void promptCancelledEvent()
	{}


	void billingSupportedEvent()
	{
		Debug.Log( "billingSupportedEvent" );
		PlayerPrefs.SetInt("BillingSupport", 1);
	}
	
	
	void billingNotSupportedEvent( string error )
	{
		Debug.Log( "billingNotSupportedEvent: " + error );
		PlayerPrefs.SetInt("BillingSupport", 0);
	}
	
	
	void queryInventorySucceededEvent( List<GooglePurchase> purchases, List<GoogleSkuInfo> skus )
	{
		Debug.Log( string.Format( "queryInventorySucceededEvent. total purchases: {0}, total skus: {1}", purchases.Count, skus.Count ) );
		Prime31.Utils.logObject( purchases );
		Prime31.Utils.logObject( skus );

		// Both checks can match the same purchase and run in order. The second matches any state
		// whose numeric value is above zero: it deletes the unlock key, then turns all four
		// toggles off and locks them.
		foreach (GooglePurchase purchase in purchases) {
			if (purchase.productId.Equals(sku1) && purchase.purchaseState == GooglePurchase.GooglePurchaseState.Purchased) {
				this.SaveTransaction(purchase.productId);
			}
			if (purchase.productId.Equals(sku1) && (int)purchase.purchaseState > 0) {
				ObscuredPrefs.DeleteKey(sku1);
				
				toggle1.value = false;
				toggle2.value = false;
				toggle3.value = false;
				toggle4.value = false;
				
				toggle1.enabled = false;
				toggle2.enabled = false;
				toggle3.enabled = false;
				toggle4.enabled = false;
			}
		}
	}
	
	
	void queryInventoryFailedEvent( string error )
	{
		Debug.Log( "queryInventoryFailedEvent: " + error );
	}
	
	
	void purchaseCompleteAwaitingVerificationEvent( string purchaseData, string signature )
	{
		Debug.Log( "purchaseCompleteAwaitingVerificationEvent. purchaseData: " + purchaseData + ", signature: " + signature );
	}
	
	
	void purchaseSucceededEvent( GooglePurchase purchase )
	{
		Debug.Log( "purchaseSucceededEvent: " + purchase );

		// A successful purchase unlocks immediately, without waiting for an inventory query.
		this.SaveTransaction(purchase.productId);
	}
	
	
	void purchaseFailedEvent( string error, int response )
	{
		Debug.Log( "purchaseFailedEvent: " + error );
	}
	
	
	void consumePurchaseSucceededEvent( GooglePurchase purchase )
	{
		Debug.Log( "consumePurchaseSucceededEvent: " + purchase );
	}
	
	
	void consumePurchaseFailedEvent( string error )
	{
		Debug.Log( "consumePurchaseFailedEvent: " + error );
	}
}
