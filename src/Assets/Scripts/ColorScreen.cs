/*
 * Builds and runs a 48-swatch colour-unlock grid and wires it to in-app billing for buying
 * credits. Start creates one button per swatch, named by its index, and Show refreshes
 * locked/unlocked textures and subscribes to the billing events that Hide removes again. Tapping a
 * locked swatch goes through QueryColorUnlocked, which opens a confirm dialog; OnGUI then draws it
 * and reads touches, and UnlockColor spends money or opens the buy-more dialog. The flags
 * confirmDialogVisible, recentlyPurchased and previousTouchHasEnded are shared by these methods so
 * that the tap that opens or closes the dialog is not also read as a button press.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class ColorScreen : MenuScreen
{
	/// <summary>
	/// Set in Start to the last ColorScreen whose Start ran.
	/// </summary>
	public static ColorScreen Instance;
	/// <summary>
	/// Pixel inset centring each swatch texture on its position, 76 pixels square.
	/// </summary>
	Rect dimensions = new Rect(-38,-38,76,76);
	const int numberOfColors = 48;
	GameObject[] colorButtons = new GameObject[numberOfColors];
	public Color[] Colors = new Color[numberOfColors];
	bool screenIsActive;
	int colorPrice = 500;
	Rect confirmDialogRect;
	Rect notEnoughMoneyDialogRect;
	bool confirmDialogVisible;
	Vector2	touchPosition;
	int purchasedColor;
	bool recentlyPurchased;
	bool previousTouchHasEnded;
	bool billingSupported;
	BuyMoreDialog buyMoreDialog;
	
	public override void Start() {
		confirmDialogVisible = false;
		int row;
		// Lays the swatches out 8 per row in 6 rows; the row is i/8, so i = 13 sits in row 1,
		// column 5.
		for(int i = 0; i < numberOfColors; i++) {
			row = Mathf.FloorToInt(i/8.0f);
			colorButtons[i] = new GameObject(i.ToString());
			colorButtons[i].AddComponent<AnimatedButton>();
			colorButtons[i].AddComponent<GUITexture>();
			if(UserPurchases.Values.IsColorAvailable(i)) {
				colorButtons[i].guiTexture.texture = Resources.Load("Textures/Menu/ColorButton") as Texture;
				colorButtons[i].guiTexture.pixelInset = dimensions;
			} else {
				colorButtons[i].guiTexture.texture = Resources.Load("Textures/Menu/ColorButtonLocked") as Texture;
				colorButtons[i].guiTexture.pixelInset = dimensions;
			}
			// Colors is read column by column with 6 per column: i = 9 (column 1, row 1) gives 1*6
			// + 1 = 7.
			int myColorIndex = (i % 8) * 6 + i / 8;
			colorButtons[i].guiTexture.color = Colors[myColorIndex];
			colorButtons[i].GetComponent<AnimatedButton>().Alpha = 0.45f;
			colorButtons[i].transform.position = Vector3.zero;
			colorButtons[i].GetComponent<AnimatedButton>().visible = true;
			// Destination keeps the unscaled grid point, while the local copy below is scaled by
			// 7.8. Column 0 gives x = -0.42 and column 7 gives +0.42, and rows 0 and 5 give y =
			// -0.4 and +0.4, so the grid is centred.
			Vector3 destination = colorButtons[i].GetComponent<AnimatedButton>().Destination = new Vector3(-0.42f+(i%8)*0.12f, 0.16f*row - 0.4f, 1f);
			colorButtons[i].transform.parent = transform;
			destination.x *= 7.8f;
			destination.y *= 7.8f;
			colorButtons[i].transform.localPosition = destination;
			colorButtons[i].GetComponent<AnimatedButton>().speedOfMovement = 6;
			// Buttons start at zero scale.
			colorButtons[i].transform.localScale = new Vector3(0,0,0);
			colorButtons[i].GetComponent<AnimatedButton>().Action = ButtonType.Color;
		
			confirmDialogRect.x = Screen.width*0.34f;
			confirmDialogRect.y = Screen.height*0.2f;
			// Width works out to 0.32 of the screen, so with x at 0.34 the dialog is centred
			// horizontally.
			confirmDialogRect.width = Screen.width*(1.0f-2.0f*confirmDialogRect.x/Screen.width);
			confirmDialogRect.height = Screen.height*0.48f;
			notEnoughMoneyDialogRect.x = Screen.width*0.2f;
			notEnoughMoneyDialogRect.y = Screen.height*0.1f;
			notEnoughMoneyDialogRect.width = Screen.width*0.6f;
			notEnoughMoneyDialogRect.height = Screen.height*0.68f;
			// Instance and the buy-more dialog are assigned inside the loop, so they are set again
			// for every swatch.
			Instance = this;
			buyMoreDialog = new BuyMoreDialog();
			buyMoreDialog.Init();
		}
		base.Start();
	}

	void billingSupportedEvent() {
		billingSupported = true;
	}
	
	
	void billingNotSupportedEvent( string error ) {
		billingSupported = false;
	}
	
	
	/// <summary>
	/// Looks only at the last purchase in the list. It consumes it and adds 5000, 12000 or 25000
	/// credits depending on its product id, then asks for the inventory again, which reports back
	/// through this handler while it is subscribed.
	/// </summary>
	void queryInventorySucceededEvent( List<GooglePurchase> purchases, List<GoogleSkuInfo> skus ) {
		Debug.Log( string.Format( "queryInventorySucceededEvent. total purchases: {0}, total skus: {1}", purchases.Count, skus.Count ) );
		Prime31.Utils.logObject( purchases );
		Prime31.Utils.logObject( skus );
		
		if(purchases.Count > 0) {
		if(purchases[purchases.Count - 1].productId.Equals("credit.package_50")) {
	    GoogleIAB.consumeProduct("credit.package_50");
		UserPurchases.Values.PlayerMoney += 5000;
		}
		if(purchases[purchases.Count - 1].productId.Equals("credit.package_100")) {
	    GoogleIAB.consumeProduct("credit.package_100");
		UserPurchases.Values.PlayerMoney += 12000;
		}
		if(purchases[purchases.Count - 1].productId.Equals("credit.package_150")) {
	    GoogleIAB.consumeProduct("credit.package_150");
		UserPurchases.Values.PlayerMoney += 25000;
		}
		
		GoogleIAB.queryInventory( new string[] { "credit.package_50", "credit.package_100", "credit.package_150" } );
		}
	}
	
	
	void purchaseSucceededEvent( GooglePurchase purchase ) {
		// Sets the confirm flag and queries an inventory whose ids differ from the list in the
		// handler above.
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

	public override void Show() {

		for(int i = 0; i < numberOfColors; i++) {
			if(UserPurchases.Values.IsColorAvailable(i)) {
				colorButtons[i].guiTexture.texture = Resources.Load("Textures/Menu/ColorButton") as Texture;
			} else {
				colorButtons[i].guiTexture.texture = Resources.Load("Textures/Menu/ColorButtonLocked") as Texture;
			}
		}
		
		// Every += here needs the matching -= in Hide; calling Show twice without Hide would
		// register each handler twice.
		GoogleIABManager.billingSupportedEvent += billingSupportedEvent;
		GoogleIABManager.billingNotSupportedEvent += billingNotSupportedEvent;
		GoogleIABManager.queryInventorySucceededEvent += queryInventorySucceededEvent;
		GoogleIABManager.purchaseSucceededEvent += purchaseSucceededEvent;
		GoogleIABManager.purchaseFailedEvent += purchaseFailedEvent;
		GoogleIABManager.consumePurchaseSucceededEvent += consumePurchaseSucceededEvent;
		GoogleIABManager.consumePurchaseFailedEvent += consumePurchaseFailedEvent;
		
		confirmDialogVisible = false;
		screenIsActive = true;
		base.Show();
	}
	
	public override void Hide() {
		screenIsActive = false;
		
		GoogleIABManager.billingSupportedEvent -= billingSupportedEvent;
		GoogleIABManager.billingNotSupportedEvent -= billingNotSupportedEvent;
		GoogleIABManager.queryInventorySucceededEvent -= queryInventorySucceededEvent;
		GoogleIABManager.purchaseSucceededEvent -= purchaseSucceededEvent;
		GoogleIABManager.purchaseFailedEvent -= purchaseFailedEvent;
		GoogleIABManager.consumePurchaseSucceededEvent -= consumePurchaseSucceededEvent;
		GoogleIABManager.consumePurchaseFailedEvent -= consumePurchaseFailedEvent;
		base.Hide();
	}
	
	/// <summary>
	/// Costs colorPrice (500). Both branches set recentlyPurchased so the touch on OK cannot select
	/// a swatch too; without enough money, the buy-more dialog opens instead.
	/// </summary>
	private void UnlockColor(int selectedColor) {
		if(UserPurchases.Values.PlayerMoney >= colorPrice) {
		UserPurchases.Values.PlayerMoney -= colorPrice;
		UserPurchases.Values.SetColorAvailable(selectedColor, true);
		UserPurchases.Save();
		colorButtons[selectedColor].guiTexture.texture = Resources.Load("Textures/Menu/ColorButton") as Texture;
		recentlyPurchased = true;
		confirmDialogVisible = false;	
		} else {
		recentlyPurchased = true;
		confirmDialogVisible = false;	
			buyMoreDialog.Visible = true;
		}
	}
	
	/// <summary>
	/// Returns true only for an unlocked colour, and the caller may then use it. For a locked one
	/// it stores the index and opens the confirm dialog. Clearing previousTouchHasEnded makes the
	/// dialog ignore the touch that opened it. The button name is the index given in Start; if the
	/// name does not parse, TryParse leaves 0.
	/// </summary>
	public bool QueryColorUnlocked(AnimatedButton pressedColorButton) {
		if(confirmDialogVisible || recentlyPurchased) return false;
		int color = 0;
		int.TryParse(pressedColorButton.name, out color);
		purchasedColor = color;
		if(UserPurchases.Values.IsColorAvailable(color)) return true;
		previousTouchHasEnded = false;
		confirmDialogVisible = true;
		return false;
	}
	
	/// <summary>
	/// Stacks the title, the text and two buttons inside confirmDialogRect. Each button is 0.36 of
	/// the text box wide and sits 0.02 of the screen width to either side of the screen centre.
	/// </summary>
	private void DrawConfirmDialog() {
			Rect actualRect = confirmDialogRect;
			GUI.Box(actualRect,"Unlock color", Globals.Instance.ShopDialog);
			actualRect.y += Screen.height*0.15f;
			actualRect.height *= 0.5f;
			actualRect.x += Screen.width*0.01f;
			actualRect.width -= Screen.width*0.02f;
			GUI.Box(actualRect,"Do you want to unlock this color for 500$ ?\nYour money: " + UserPurchases.Values.PlayerMoney.ToString() + "$", Globals.Instance.ShopItemDescription);
			//Cancel button
			actualRect.x = Screen.width*0.5f;
			actualRect.y += Screen.height*0.21f;
			actualRect.width *= 0.36f;
			actualRect.height *= 0.32f;
			actualRect.x -= actualRect.width;
			actualRect.x -= 0.02f*Screen.width;
			GUI.Box(actualRect, "Cancel", Globals.Instance.ShopDialogButton);
			// A button fires only on a new touch that began after an earlier one ended and landed
			// inside its rect.
			if(Input.touches.Length > 0 && Input.GetTouch(0).phase == TouchPhase.Began && previousTouchHasEnded && actualRect.Contains(touchPosition)) {
				recentlyPurchased = true;
				confirmDialogVisible = false;	
			}
			//Ok button
			actualRect.x = Screen.width*0.5f + Screen.width*0.02f;
			GUI.Box(actualRect, "OK", Globals.Instance.ShopDialogButton);
			if(Input.touches.Length > 0 && Input.GetTouch(0).phase == TouchPhase.Began && previousTouchHasEnded && actualRect.Contains(touchPosition)) {
				UnlockColor(purchasedColor);
			}
	}
	
	/// <summary>
	/// touchPosition is stored with y flipped, because touch positions count from the bottom of the
	/// screen and GUI rects count from the top.
	/// </summary>
	void OnGUI() {
		if(screenIsActive){
			if(Input.touches.Length > 0) {
				if(Input.GetTouch(0).phase == TouchPhase.Began) {
					touchPosition = Input.GetTouch(0).position;
					touchPosition.y = Screen.height - touchPosition.y;
				}
			}
			if(Input.touches.Length > 0) {
				if(Input.GetTouch(0).phase == TouchPhase.Ended) {
					previousTouchHasEnded = true;	
				}
			}
			// When the touch after a purchase or cancel ends, the flags are reset so the next tap
			// on a swatch is handled normally.
			if(recentlyPurchased && Input.touches.Length > 0) {
				if(Input.GetTouch(0).phase == TouchPhase.Ended) {
					previousTouchHasEnded = false;
					recentlyPurchased = false;
					confirmDialogVisible = false;
				}
			}
			if(confirmDialogVisible)
				DrawConfirmDialog();
			
			buyMoreDialog.DrawAndHandleTouch();
		}
	}
		
}
