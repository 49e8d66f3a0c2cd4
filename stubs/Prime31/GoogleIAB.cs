// Stand-in for Prime31's Google In-App Billing plug-in (namespace Prime31): not the real library.
// Billing here answers UNPAID: init reports billing supported, queryInventory reports the purchases on
// record (none), and purchaseProduct always fails: nothing the game or the player does can buy anything.
//
// RecordPurchaseForTest is the only way a purchase gets on record. Nothing but a test's own call may use it:
// no script, no host command, no setting and no saved file reaches it.
using System.Collections.Generic;

namespace Prime31
{
	public static class GoogleIAB
	{
		// Google Play billing's BILLING_RESPONSE_RESULT_ITEM_UNAVAILABLE.
		private const int itemUnavailable = 4;

		private static readonly List<GooglePurchase> purchases = new List<GooglePurchase>();

		public static void init(string publicKey)
		{
			GoogleIABManager.raiseBillingSupported();
		}

		public static void queryInventory(string[] skus)
		{
			GoogleIABManager.raiseQueryInventorySucceeded(new List<GooglePurchase>(purchases), new List<GoogleSkuInfo>());
		}

		public static void purchaseProduct(string sku)
		{
			GoogleIABManager.raisePurchaseFailed("purchase not available", itemUnavailable);
		}

		/// <summary>For tests only: puts a purchased product on record, so that the next queryInventory reports it.</summary>
		public static void RecordPurchaseForTest(string productId)
		{
			purchases.Add(new GooglePurchase(productId, GooglePurchase.GooglePurchaseState.Purchased));
		}

		/// <summary>For tests only: takes every recorded purchase off record again.</summary>
		public static void ForgetPurchasesForTest()
		{
			purchases.Clear();
		}
	}
}
