/*
 * Draws a "not enough money" dialog with three money packages and a Cancel button. A tap on a Buy
 * button starts an in-app purchase through GoogleIAB. Init must run first to size the panel from
 * the screen and load the icons. DrawAndHandleTouch must then be called during GUI events, because
 * it uses GUI.Box and GUI.DrawTexture. A tap on any of the four buttons hides the dialog.
 */
using UnityEngine;

public class BuyMoreDialog {
	private Rect notEnoughMoneyDialogRect;
	private Vector2 touchPosition;
	public bool Visible;
	private Texture[] iconTextures = new Texture[ 4 ];

	public void Init() {
		// The panel is 60% by 68% of the screen, inset 20% from the left and 10% from the top; on
		// 800×480 that is 480×326.4 at (160, 48).
		notEnoughMoneyDialogRect.x = Screen.width * 0.2f;
		notEnoughMoneyDialogRect.y = Screen.height * 0.1f;
		notEnoughMoneyDialogRect.width = Screen.width * 0.6f;
		notEnoughMoneyDialogRect.height = Screen.height * 0.68f;
		
		iconTextures[ 0 ] = Resources.Load("Textures/ItemIcons/buy5k") as Texture;
		iconTextures[ 1 ] = Resources.Load("Textures/ItemIcons/buy12k") as Texture;
		iconTextures[ 2 ] = Resources.Load("Textures/ItemIcons/buy25k") as Texture;
	}

	public void DrawAndHandleTouch() {
		if( !Visible ) { return; }
		if( Input.touches.Length > 0 ) {
			if (Input.GetTouch(0).phase == TouchPhase.Began) {
				// Only touch 0 is read. Its y is flipped because touches start at the bottom-left
				// and GUI rects at the top-left. The position is kept until the next touch begins.
				touchPosition = Input.GetTouch(0).position;
				touchPosition.y = Screen.height - touchPosition.y;
			}
		}
		
		var rect = notEnoughMoneyDialogRect;
		GUI.Box ( rect, string.Empty, Globals.Instance.ShopDialog );
		
		rect.x += 20f;
		rect.y += 20f;
		
		rect.height = notEnoughMoneyDialogRect.height * 0.16f;
		rect.width = notEnoughMoneyDialogRect.width - 40f;
		GUI.Box ( rect, "Not enough money", Globals.Instance.ShopDialogCaption );

		rect.height *= 1.1f; 
		// Rows start 22% of the panel height below the caption's top and are 18% apart; the icons
		// and Buy buttons below reuse these offsets so they line up.
		rect.y += notEnoughMoneyDialogRect.height * 0.22f;
		GUI.Box ( rect, " Buy 5000$ for 0,50", Globals.Instance.ShopBuyMoneyLabel );
		
		rect.y += notEnoughMoneyDialogRect.height * 0.18f;
		GUI.Box ( rect, " Buy 12000$ for 0,80", Globals.Instance.ShopBuyMoneyLabel );
			
		rect.y += notEnoughMoneyDialogRect.height * 0.18f;
		GUI.Box ( rect, " Buy 25000$ for 0,99", Globals.Instance.ShopBuyMoneyLabel );	
		
		rect = notEnoughMoneyDialogRect;
		
		rect.x += 20f;
		rect.y += 20f;
		
		rect.height = notEnoughMoneyDialogRect.height * 0.2f;
		rect.height *= 0.9f;
		rect.width = rect.height;
		rect.y += notEnoughMoneyDialogRect.height * 0.22f;
		GUI.DrawTexture( rect, iconTextures[ 0 ] );
		
		rect.y += notEnoughMoneyDialogRect.height * 0.18f;
		GUI.DrawTexture( rect, iconTextures[ 1 ] );	
		
		rect.y += notEnoughMoneyDialogRect.height * 0.18f;
		GUI.DrawTexture( rect, iconTextures[ 2 ] );
		
		rect = notEnoughMoneyDialogRect;
		
		rect.height = notEnoughMoneyDialogRect.height * 0.14f;
		rect.height *= 0.9f;
		rect.width = notEnoughMoneyDialogRect.width * 0.2f;
		// Buy buttons are 20% of the panel wide and end 0.2 of their width before its right edge;
		// on 800×480 that gives 96 pixels wide at x 524.8.
		rect.x += notEnoughMoneyDialogRect.width - 1.2f * rect.width;
		rect.y += 20f;
		rect.y += notEnoughMoneyDialogRect.height * 0.22f;
		// Adding half a row spacing and then subtracting half the button height centres the button
		// on its row.
		rect.y += notEnoughMoneyDialogRect.height * 0.09f;
		rect.y -= rect.height * 0.5f;
		
		GUI.Box ( rect, "Buy", Globals.Instance.ShopBuyButton );
		if( Input.touches.Length > 0 ) {
			if (Input.GetTouch(0).phase == TouchPhase.Began ) {
				// The hit test uses the rect just drawn, so the drawn button and its touch area
				// match.
				if( rect.Contains( touchPosition ) ) {
					Visible = false;
					GoogleIAB.purchaseProduct( "credit.package_50" );
				}
			}
		}
		
		rect.y += notEnoughMoneyDialogRect.height * 0.18f;
		GUI.Box ( rect, "Buy", Globals.Instance.ShopBuyButton );
		if( Input.touches.Length > 0 ) {
			if (Input.GetTouch(0).phase == TouchPhase.Began ) {
				if( rect.Contains( touchPosition ) ) {
					Visible = false;
					GoogleIAB.purchaseProduct( "credit.package_100", "payload that gets stored and returned" );
				}
			}
		}
		
		rect.y += notEnoughMoneyDialogRect.height * 0.18f;
		GUI.Box ( rect, "Buy", Globals.Instance.ShopBuyButton );
		if( Input.touches.Length > 0 ) {
			if (Input.GetTouch(0).phase == TouchPhase.Began ) {
				if( rect.Contains( touchPosition ) ) {
					Visible = false;
					GoogleIAB.purchaseProduct( "credit.package_150", "payload that gets stored and returned" );
				}
			}
		}
		
		rect.y += notEnoughMoneyDialogRect.height * 0.18f;
		// Cancel sits one row below the last package, lined up with the panel's left inset and 1.2
		// times as wide as a Buy button.
		rect.x = notEnoughMoneyDialogRect.x + 20f;
		rect.width *= 1.2f;
		GUI.Box ( rect, "Cancel", Globals.Instance.ShopDialogCaption );
		if( Input.touches.Length > 0 ) {
			if (Input.GetTouch(0).phase == TouchPhase.Began ) {
				if( rect.Contains( touchPosition ) ) {
					Visible = false;
				}
			}
		}
	}
}
