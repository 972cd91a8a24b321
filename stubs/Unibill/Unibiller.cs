// Stand-in for Unibill's Unibiller (the Unibill billing SDK and the stores are not here): the
// catalogue is what the host or a test gives to Initialise; a purchase is answered on a later
// frame, and the answer is always "not paid" (onPurchaseFailed), unless a test has marked that
// product paid with MarkNextPurchasePaidForTest.
using System;
using System.Collections.Generic;
using UnityEngine;

public static class Unibiller
{
	static readonly List<PurchasableItem> catalogue = new List<PurchasableItem>();
	static readonly List<string> paidForTest = new List<string>();

	public static event Action<PurchasableItem> onPurchaseComplete;
	public static event Action<PurchasableItem> onPurchaseFailed;

	// The products the store sells; replaces any earlier catalogue.
	public static void Initialise(IEnumerable<PurchasableItem> items) {
		catalogue.Clear();
		catalogue.AddRange(items);
		paidForTest.Clear();
	}

	public static IEnumerable<PurchasableItem> AllConsumablePurchasableItems {
		get { return catalogue.ToArray(); }
	}

	// Null when the catalogue has no such product.
	public static PurchasableItem GetPurchasableItemById(string id) {
		return catalogue.Find(i => i.Id == id);
	}

	public static void initiatePurchase(PurchasableItem item) {
		EngineLoop.Later(() => {
			bool paid = paidForTest.Remove(item.Id);
			Action<PurchasableItem> answer = paid ? onPurchaseComplete : onPurchaseFailed;
			if (answer != null) {
				answer(item);
			}
		});
	}

	// For a test only: the next purchase of this product is answered as paid.
	public static void MarkNextPurchasePaidForTest(string id) {
		paidForTest.Add(id);
	}
}
