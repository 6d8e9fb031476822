// Stand-in for the Prime31 Google in-app billing plug-in, written from the game's calls: a billing
// service is not rebuilt here. It never takes a payment, so nothing is owned unless a test records
// a purchase made elsewhere; it answers through GoogleIABManager's events at once.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class GooglePurchase
{
	public string productId;

	public override string ToString() => "<GooglePurchase> productId: " + productId;
}

public class GoogleSkuInfo
{
	public string productId;

	public override string ToString() => "<GoogleSkuInfo> productId: " + productId;
}

public static class GoogleIABManager
{
	public static Action billingSupportedEvent;
	public static Action<string> billingNotSupportedEvent;
	public static Action<List<GooglePurchase>, List<GoogleSkuInfo>> queryInventorySucceededEvent;
	public static Action<GooglePurchase> purchaseSucceededEvent;
	public static Action<string> purchaseFailedEvent;
	public static Action<GooglePurchase> consumePurchaseSucceededEvent;
	public static Action<string> consumePurchaseFailedEvent;
}

public static class GoogleIAB
{
	static readonly List<GooglePurchase> owned = new List<GooglePurchase>();

	public static void init(string publicKey)
	{
		GoogleIABManager.billingSupportedEvent?.Invoke();
	}

	public static void purchaseProduct(string sku)
	{
		purchaseProduct(sku, string.Empty);
	}

	public static void purchaseProduct(string sku, string developerPayload)
	{
		GoogleIABManager.purchaseFailedEvent?.Invoke("no payment can be taken here, " + sku + " is not bought");
	}

	public static void queryInventory(string[] skus)
	{
		List<GooglePurchase> purchases = owned.Where(p => skus.Contains(p.productId)).ToList();
		List<GoogleSkuInfo> infos = skus.Select(sku => new GoogleSkuInfo { productId = sku }).ToList();
		GoogleIABManager.queryInventorySucceededEvent?.Invoke(purchases, infos);
	}

	public static void consumeProduct(string sku)
	{
		GooglePurchase purchase = owned.FirstOrDefault(p => p.productId == sku);
		if (purchase == null) {
			GoogleIABManager.consumePurchaseFailedEvent?.Invoke(sku + " is not owned");
			return;
		}
		owned.Remove(purchase);
		GoogleIABManager.consumePurchaseSucceededEvent?.Invoke(purchase);
	}

	// A purchase paid elsewhere, as a test records it; no start, setting or scene calls this.
	public static void RecordOwnedPurchaseForTest(string sku)
	{
		owned.Add(new GooglePurchase { productId = sku });
	}
}

namespace Prime31
{
	public static class Utils
	{
		public static void logObject(object obj)
		{
			Debug.Log(obj is IEnumerable items ? string.Join(", ", items.Cast<object>()) : obj);
		}
	}
}
