// Stand-in for the iOS App Store's billing (StoreKit), which is not rebuilt: it never takes a payment, so it answers
// each purchase request as failed, or as canceled when the buyer backs out. No call of it reaches PurchaseSuccess.
using UnityEngine;

public class AppStore
{
	public static void Request(GameObject listener, int productNr)
	{
		listener.SendMessage("PurchaseRequest", productNr);
	}

	public static void Answer(GameObject listener, int productNr, bool b_buyerBacksOut)
	{
		if(b_buyerBacksOut)
		{
			listener.SendMessage("PurchaseCanceled", "the buyer backed out of product " + productNr);
		}
		else
		{
			listener.SendMessage("PurchaseFailed", "no payment taken for product " + productNr);
		}
	}
}
