// Stand-in for Prime31's GooglePurchase (namespace Prime31): not the real library.
// A purchase as the billing service reports it: which product, and in which state.
namespace Prime31
{
	public class GooglePurchase
	{
		public enum GooglePurchaseState
		{
			Purchased
		}

		public string productId { get; private set; }
		public GooglePurchaseState purchaseState { get; private set; }

		internal GooglePurchase(string productId, GooglePurchaseState purchaseState)
		{
			this.productId = productId;
			this.purchaseState = purchaseState;
		}

		public override string ToString()
		{
			return "<GooglePurchase> productId: " + productId + ", purchaseState: " + purchaseState;
		}
	}
}
