/*
 * Shows a scrollable list of three credit packages and sells them through Google Play in-app
 * billing via the Prime31 GoogleIAB plugin. Start lays out the rectangles and fills the parallel
 * item arrays. Show subscribes the billing callbacks and queries the store inventory, and Hide
 * removes those same subscriptions, so the two must be called in pairs. OnGUI scrolls the list
 * with touch momentum, starts a purchase when the Buy area of a visible row is tapped, and shows a
 * confirmation box after a purchase succeeds. Credits are added in the inventory callback, which
 * consumes the bought product, and the money label counts toward the stored balance over many GUI
 * calls.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Prime31;

public class GetMoneyScreen : MenuScreen {
	// Public //
	public AnimatedButton moneyLabel;

	// Private //
	private Vector2 screenSize;
	
	private Vector2 scrollPosition;
	
	private Rect itemDimensions;
	private Rect descriptionDimensions;
	private Rect scrollViewDimensions;
	private Rect listDimensions;
	
	private Rect buyButtonRect;
	private Rect titleRect;
	private Rect iconRect;
	private Rect priceRect;
	private Rect confirmDialogRect;
	private Rect buyMoneyRect;
	
	/// <summary>
	/// Parallel arrays indexed by (int)ShopItem; their length of three matches the three rows OnGUI
	/// draws, so a ShopItem value of 3 or more passed to AddItem would throw.
	/// </summary>
	private Texture[] iconTextures = new Texture[3];
	private string[] itemNames = new string[3];
	private string[] itemDescriptions = new string[3];
	private float[] itemPrices = new float[3];
	private Texture backgroundTexture = new Texture();
	
	private float itemOffset;
	/// <summary>
	/// Pixels added to the scroll offset per OnGUI call; it decays by 3% per call and a touch drag
	/// replaces it.
	/// </summary>
	private float scrollVelocity;
	
	/// <summary>
	/// Balance shown on the money label, stepped toward UserPurchases.Values.PlayerMoney in OnGUI
	/// so the label counts rather than jumps.
	/// </summary>
	private int playerBalance;
	
	private bool confirmDialogVisible;
	/// <summary>
	/// Counts down while the confirmation is shown; the dialog closes once it drops below zero.
	/// </summary>
	private float confirmTimer;
	
	//billing
	private bool billingSupported;
	private ShopItem lastSelectedItem;
	
	/// <summary>
	/// Where the latest touch began, with y flipped so the origin is top-left like GUI rects.
	/// </summary>
	private Vector2 touchPosition;
	
	/// <summary>
	/// Fills slots 0 to 2 in ShopItem order; handlePurchase maps the same ShopItem values to store
	/// product ids.
	/// </summary>
	void CreateItems() {
		AddItem(ShopItem.ChargeShield, "Small Credit-Package", "Instantly adds 5000 credits to your money.", 0.5f, "Textures/ItemIcons/shieldIcon");
		AddItem(ShopItem.ChargeSlowmotion, "Medium Credit-Package", "Instantly adds 10000 credits to your money.", 0.99f, "Textures/ItemIcons/watchIcon");
		AddItem(ShopItem.IncreaseHealth, "Large Credit-Package", "Instantly adds 25000 credits to your money.", 1.5f, "Textures/ItemIcons/healthIcon");
	}
	
	/// <summary>
	/// Writes one row's data at slot (int)index; if nothing loads from the texture path, the cast
	/// with as leaves that icon null.
	/// </summary>
	void AddItem(ShopItem index, string name, string description, float price, string texture) {
		iconTextures[(int)index] = Resources.Load(texture) as Texture;
		itemNames[(int)index] = name;
		itemDescriptions[(int)index] = description;
		itemPrices[(int)index] = price;
	}

	// Use this for initialization
	public override void Start () {
		// Disabled components get no OnGUI calls, so nothing draws until Show enables it.
		enabled = false;
		
		screenSize = new Vector2(Screen.width, Screen.height);
		
		scrollViewDimensions = new Rect(0.0f, 0.0f, screenSize.x, screenSize.y * 0.75f);
		
		itemOffset = 50.0f;
		itemDimensions = new Rect(screenSize.x * 0.05f, 0.0f, screenSize.x * 0.9f, screenSize.y * 0.4f);
		
		// Content four item heights tall inside a viewport three quarters of the screen; e.g. on a
		// 1280-high screen items are 512 px, the list 2048 px and the viewport 960 px.
		listDimensions = new Rect(0.0f, 0.0f, itemDimensions.width, itemDimensions.height * 4);
		
		iconRect = new Rect(itemDimensions.x + 16, itemDimensions.y + 16, 144.0f, 144.0f);
		
		backgroundTexture = Resources.Load("Textures/Menu/Button") as Texture;
		// Slot 0 is loaded again by CreateItems below, which gives it the first package's icon.
		iconTextures[0] = Resources.Load("Textures/Menu/ColorButtonLocked") as Texture;
		
		scrollVelocity = 0.0f;
		
		confirmDialogRect.x = screenSize.x * 0.2f;
		confirmDialogRect.y = screenSize.y * 0.4f;
		confirmDialogRect.width = screenSize.x * 0.6f;
		confirmDialogRect.height = screenSize.y * 0.2f;
		
		CreateItems();
		
		confirmTimer = 0.0f;
		
		// Starting the counter at the stored balance keeps the label from counting up from zero on
		// first show.
		playerBalance = UserPurchases.Values.PlayerMoney;
		
		base.Start();
	}
	
	
	//-------------------------- BILLING STUFF ----------------------------------------------
	void billingSupportedEvent() {
		billingSupported = true;
	}
	
	
	void billingNotSupportedEvent( string error ) {
		billingSupported = false;
	}
	
	
	/// <summary>
	/// Looks only at the last owned purchase: a matching credit product is consumed and its credits
	/// added, then the inventory is queried again so other owned purchases come back through this
	/// same callback; an empty list ends that chain.
	/// </summary>
	void queryInventorySucceededEvent( List<GooglePurchase> purchases, List<GoogleSkuInfo> skus ) {
		Debug.Log( string.Format( "queryInventorySucceededEvent. total purchases: {0}, total skus: {1}", purchases.Count, skus.Count ) );
        Prime31.Utils.logObject( purchases );
        Prime31.Utils.logObject( skus );
		
		if (purchases.Count > 0 ){
			if (purchases[purchases.Count-1].productId.Equals("credit.package_50")){
				//buying is possible only once. After calling, product can't be bought until user uses hes credits.
				GoogleIAB.consumeProduct( "credit.package_50");
					
				// Credits go to the stored balance; OnGUI then animates playerBalance toward it.
				UserPurchases.Values.PlayerMoney += 5000;
			}
			if (purchases[purchases.Count-1].productId.Equals("credit.package_100")){
				//buying is possible only once. After calling, product can't be bought until user uses hes credits.
				GoogleIAB.consumeProduct( "credit.package_100");
					
				UserPurchases.Values.PlayerMoney += 10000;
			}
			
			//just for testing used android.test.purchased
			if (purchases[purchases.Count-1].productId.Equals("android.test.purchased")){
				//buying is possible only once. After calling, product can't be bought until user uses hes credits.
				GoogleIAB.consumeProduct( "android.test.purchased");
			}
			
			GoogleIAB.queryInventory( new string[] { "android.test.purchased", "credit.package_50", "credit.package_100" } );
		}
	}
	
	
	void purchaseSucceededEvent( GooglePurchase purchase ) {
		Debug.Log( "Purchase succeeded" );
		
		// Opens the "Purchase completed" box; the credits themselves arrive through the inventory
		// query below.
		confirmDialogVisible = true;
		
		GoogleIAB.queryInventory( new string[] { "android.test.purchased", "credit.package_50", "credit.package_100" } );
	}
	
	
	void purchaseFailedEvent( string error ) {
		Debug.Log( "purchaseFailedEvent: " + error );
	}


	void consumePurchaseSucceededEvent( GooglePurchase purchase ) {
		Debug.Log( "consumePurchaseSucceededEvent: " + purchase );
	}


	void consumePurchaseFailedEvent( string error ) {
		Debug.Log( "consumePurchaseFailedEvent: " + error );
	}
	
	//-------------------------- /BILLING STUFF ---------------------------------------------

	public override void Show() {
		// Initial velocity makes the list drift as it opens; 4.5 decaying by 0.97 per call adds up
		// to about 4.5 / 0.03 = 150 px.
		enabled = true;
		scrollVelocity = 4.5f;
		
		playerBalance = UserPurchases.Values.PlayerMoney;
		
		//------------------ BILLING -------------
		
		//listen for events
		GoogleIABManager.billingSupportedEvent += billingSupportedEvent;
		// Each += here has a matching -= in Hide; calling Show twice without Hide would subscribe
		// twice and run every handler twice per event.
		GoogleIABManager.billingNotSupportedEvent += billingNotSupportedEvent;
		GoogleIABManager.queryInventorySucceededEvent += queryInventorySucceededEvent;
		GoogleIABManager.purchaseSucceededEvent += purchaseSucceededEvent;
		GoogleIABManager.purchaseFailedEvent += purchaseFailedEvent;
		GoogleIABManager.consumePurchaseSucceededEvent += consumePurchaseSucceededEvent;
		GoogleIABManager.consumePurchaseFailedEvent += consumePurchaseFailedEvent;
		
		//get existing purchases (important for not consumed items like addons or gold
		GoogleIAB.queryInventory(new string[] { "android.test.purchased", "credit.package_50", "credit.package_100" } );
		
		//-------------- /BILLING -----------------
		
		base.Show();
	}
	
	/// <summary>
	/// Removes the handlers Show added, so billing events no longer reach this screen while it is
	/// hidden, and drops any open confirmation.
	/// </summary>
	public override void Hide() {
		//--------------- BILLING ----------------
		GoogleIABManager.billingSupportedEvent -= billingSupportedEvent;
		GoogleIABManager.billingNotSupportedEvent -= billingNotSupportedEvent;
		GoogleIABManager.queryInventorySucceededEvent -= queryInventorySucceededEvent;
		GoogleIABManager.purchaseSucceededEvent -= purchaseSucceededEvent;
		GoogleIABManager.purchaseFailedEvent -= purchaseFailedEvent;
		GoogleIABManager.consumePurchaseSucceededEvent -= consumePurchaseSucceededEvent;
		GoogleIABManager.consumePurchaseFailedEvent -= consumePurchaseFailedEvent;
		//--------------- /BILLING ---------------
		
		enabled = false;
		confirmDialogVisible = false;
		base.Hide();
	}


	public override AnimatedButton PressedButton(Vector2 lastTouch) {
		return base.PressedButton(lastTouch);
	}

	/// <summary>
	/// Starts the store purchase for the row's product id; the outcome arrives later through
	/// purchaseSucceededEvent or purchaseFailedEvent.
	/// </summary>
	void handlePurchase(ShopItem purchasedItem) {
		if (purchasedItem == ShopItem.ChargeShield) {
			Debug.Log("Purchasing credit.package_50");	
			GoogleIAB.purchaseProduct("credit.package_50");	
		}
		if (purchasedItem == ShopItem.ChargeSlowmotion) {
			Debug.Log("Purchasing credit.package_100");	
			GoogleIAB.purchaseProduct("credit.package_100");	
		}
		if (purchasedItem == ShopItem.IncreaseHealth) {
			Debug.Log("Purchasing credit.package_50");	
			GoogleIAB.purchaseProduct("credit.package_50");	
		}
	}
	
	/// <summary>
	/// Unity can call OnGUI several times per frame (once per GUI event), so the velocity decay and
	/// balance step are applied per call, not strictly per frame.
	/// </summary>
	void OnGUI() {
		if (Input.touches.Length > 0) {
			if (Mathf.Abs(Input.GetTouch(0).deltaPosition.y) > 0.1f) {
				// Velocity from the finger's vertical delta scaled by frame time and screen
				// height; e.g. a 20 px delta at 0.016 s on a 1080-high screen gives 20 * 0.016 *
				// 0.03 * 1080 ≈ 10.4 px per call.
				scrollVelocity = Input.GetTouch(0).deltaPosition.y * Time.deltaTime * 0.03f * Screen.height;
			}
		}
		
		// A velocity of 4.5 falls below 1 after about 50 calls at this rate.
		scrollVelocity *= 0.97f;
		
		// Scroll when confirmDialog closed
		if (!confirmDialogVisible) {
			scrollPosition.y += scrollVelocity;
		}
		
		// Drawing until EndScrollView happens in list coordinates, shifted by scrollPosition.
		scrollPosition = GUI.BeginScrollView(scrollViewDimensions, scrollPosition, listDimensions);
		
		if (Input.touches.Length > 0) {
			if (Input.GetTouch(0).phase == TouchPhase.Began) {
				touchPosition = Input.GetTouch(0).position;
				// Touch y counts from the bottom, GUI y from the top, hence the flip.
				touchPosition.y = screenSize.y - touchPosition.y;
			}
		}
		
		const int NRROWS = 3;
		for (int i = 0; i < NRROWS; i++) {
			
			// Row i starts i item heights down; the shared rects are overwritten for each row.
			itemDimensions.y = i * itemDimensions.height;
			iconRect.y = itemDimensions.y + 16;
			
			GUI.Box(itemDimensions, string.Empty, Indestructible<Globals>.Instance.ShopItemBackground);
			GUI.DrawTexture(iconRect, iconTextures[i]);
			
			titleRect = itemDimensions;
			titleRect.x += iconRect.width * 1.3f;
			titleRect.y = iconRect.y;
			titleRect.width = 100;
			titleRect.height = iconRect.height;
			GUI.Box(titleRect, itemNames[i], Indestructible<Globals>.Instance.ShopItemTitle);
			
			descriptionDimensions = itemDimensions;
			descriptionDimensions.y = itemDimensions.y + itemDimensions.height * 0.5f;
			descriptionDimensions.height = itemDimensions.height * 0.25f;
			descriptionDimensions.width = itemDimensions.width * 0.8f;
			GUI.Box(descriptionDimensions, itemDescriptions[i], Indestructible<Globals>.Instance.ShopItemDescription);
			
			// The button sits just right of the description (80% of the row) and ends at the row
			// width; e.g. on a 1000-wide screen x = 50 + 720 * 1.02 = 784.4 and width = 900 -
			// 784.4 = 115.6.
			buyButtonRect.x = descriptionDimensions.x + descriptionDimensions.width * 1.02f;
			buyButtonRect.width = itemDimensions.width - buyButtonRect.x;
			buyButtonRect.y = descriptionDimensions.y + (itemDimensions.height) * 0.1f;
			buyButtonRect.height = itemDimensions.height * 0.25f;
			GUI.Box(buyButtonRect, "Buy", Indestructible<Globals>.Instance.ShopBuyButton);
			
			// The price uses the title's height and vertical position with the button's column.
			priceRect = titleRect;
			priceRect.x = buyButtonRect.x;
			priceRect.width = buyButtonRect.width;
			GUI.Box(priceRect, itemPrices[i].ToString() + "€", Indestructible<Globals>.Instance.ShopItemPrice);
			
			// While the confirmation is open, rows still draw but taps on Buy are ignored.
			if (confirmDialogVisible) continue;
				
			// Moves the button from list space into viewport space; the viewport starts at the
			// screen origin, so this also matches the flipped touch point.
			buyButtonRect.y -= scrollPosition.y;
			// Only a button whose top edge is inside the visible viewport can be pressed.
			if (buyButtonRect.y < scrollViewDimensions.height && buyButtonRect.y > 0.0f) {
				if (Input.touches.Length > 0) {
					if (Input.GetTouch(0).phase == TouchPhase.Began) {
						if (buyButtonRect.Contains(touchPosition)) {
							lastSelectedItem = (ShopItem)i;
							
							handlePurchase((ShopItem)i);
						}
					}
				}
			}
		}
		
		GUI.EndScrollView();
		
		// Show purchase result
		if (confirmDialogVisible) {
			confirmTimer -= Time.deltaTime;
			
			GUI.Box(confirmDialogRect, "Purchase completed", Indestructible<Globals>.Instance.ShopDialog);
			// Closes when the timer has run out or a new touch starts inside the dialog (&& binds
			// tighter than ||).
			if (confirmTimer < 0.0f ||
				Input.touches.Length > 0 && Input.GetTouch(0).phase == TouchPhase.Began && confirmDialogRect.Contains(touchPosition)) {
				confirmDialogVisible = false;
			}
		}
		
		if (playerBalance != UserPurchases.Values.PlayerMoney) {
			// Steps a tenth of the gap, at least 1; e.g. from 0 toward 5000 the steps are 500,
			// 450, 405 and so on, ending with steps of 1 once the gap is under 10.
			playerBalance -= (int)(Mathf.Sign(playerBalance - UserPurchases.Values.PlayerMoney) * Mathf.Max(1, 0.1f * Mathf.Abs(playerBalance - UserPurchases.Values.PlayerMoney)));
		}
		moneyLabel.SetText("Money " + playerBalance.ToString());
	}
}
