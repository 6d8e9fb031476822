/*
 * Draws a shop of four items as a touch-scrolled IMGUI list, spends the player's coins on them,
 * and listens to Google Play billing events while shown. Start lays out rectangles from the screen
 * size and fills parallel name, description, price and icon arrays indexed by ShopItem. Show
 * enables the component and subscribes to the billing events, and Hide undoes both. Each OnGUI
 * call scrolls the list by touch momentum, hit-tests the Buy boxes, shows a confirmation or the
 * BuyMoreDialog, and animates the money label toward UserPurchases.Values.PlayerMoney, the balance
 * that both purchases and billing handlers change.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Prime31;
using UnityEngine;


public class ShopScreen : MenuScreen
{
    private BuyMoreDialog buyMoreDialog;
    public AnimatedButton moneyLabel;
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
    private Rect notEnoughMoneyDialogRect;
    private Rect buyMoneyRect;

    /// <summary>
    /// Parallel arrays with one slot per ShopItem, written by AddItem at index (int)ShopItem; OnGUI
    /// reads all four slots on every call.
    /// </summary>
    private Texture[] iconTextures = new Texture[4];
    private String[] itemNames = new String[4];
    private String[] itemDescriptions = new String[4];
    private int[] itemPrices = new int[4];

    private Texture backgroundTexture = new Texture();
    private float itemOffset;
    /// <summary>
    /// Pixels added to scrollPosition.y per OnGUI call; set by touch drags or by Show, and decayed
    /// on every call.
    /// </summary>
    private float scrollVelocity;
    /// <summary>
    /// Balance currently shown on the money label; it trails PlayerMoney and steps toward it in
    /// OnGUI.
    /// </summary>
    private int playerBalance = 0;
    private bool confirmDialogVisible;
    /// <summary>
    /// Seconds left before the purchase confirmation closes on its own.
    /// </summary>
    private float confirmTimer = 0f;
    private bool billingSupported = false;
    private bool notEnoughMoneyDialogVisible;
    private ShopItem lastSelectedItem;

    /// <summary>
    /// Where the current touch began, in GUI coordinates with y measured from the top of the
    /// screen.
    /// </summary>
    private Vector2 touchPosition;

    private void CreateItems()
    {
        AddItem(ShopItem.ChargeSlowmotion,
                "Charge slowmotion",
                "Adds a consumable charge to your time-warp-unit. You can use them whenever you want.",
                50, "Textures/ItemIcons/watchIcon");
        AddItem(ShopItem.ChargeShield,
                "Charge shield",
                "Adds a consumable charge to your shield-generator. You can use them whenever you want.",
                150, "Textures/ItemIcons/shieldIcon");
        AddItem(ShopItem.IncreaseHealth,
                "Increase health",
                "Permanently increases your maximum health by 10.",
                3000, "Textures/ItemIcons/healthIcon");
        // Price and text use the multiplier at the moment CreateItems runs: with
        // BoostMoneyMultiplier 2 the price is 5000 * 2 = 10000 and the text reads 3 x coin-value.
        AddItem(ShopItem.IncreaseBoostCoinBonus,
                "Increase coin-bonus",
                "Increases the bonus of coins you collect in boost-mode even more. (" + (UserPurchases.Values.BoostMoneyMultiplier + 1).ToString() + " x coin-value)",
                5000 * (int)UserPurchases.Values.BoostMoneyMultiplier, "Textures/ItemIcons/coinBonusIcon");

    }
    /// <summary>
    /// Stores one item at the slot given by its ShopItem value; the icon is null when the Resources
    /// path holds no Texture.
    /// </summary>
    private void AddItem(ShopItem index, String name, String description, int price, String texture)
    {
        iconTextures[(int)index] = Resources.Load(texture) as Texture;
        itemNames[(int)index] = name;
        itemDescriptions[(int)index] = description;
        itemPrices[(int)index] = price;
    }

    public override void Start()
    {
        // Kept disabled so OnGUI draws nothing until Show enables the component.
        enabled = false;

        screenSize = new Vector2(Screen.width, Screen.height);
        // The list fills the top 75% of the screen; each item is 90% wide and 40% of the screen
        // tall, so four items make content 160% of the screen height that has to be scrolled.
        scrollViewDimensions = new Rect(0, 0, screenSize.x, screenSize.y * 0.75f);
        itemOffset = 50;
        itemDimensions = new Rect(screenSize.x * 0.05f, 0, screenSize.x * 0.9f, screenSize.y * 0.4f);
        listDimensions = new Rect(0, 0, itemDimensions.width, itemDimensions.height * 4);

        iconRect = new Rect(itemDimensions.x + 16, itemDimensions.y + 16, Screen.width * 0.075f, Screen.height * 0.1334f);
        backgroundTexture = Resources.Load("Textures/Menu/Button") as Texture;
        iconTextures[0] = Resources.Load("Textures/Menu/ColorButtonLocked") as Texture;
        scrollVelocity = 0f;
        confirmDialogRect.x = screenSize.x * 0.2f;
        confirmDialogRect.y = screenSize.y * 0.4f;
        confirmDialogRect.width = screenSize.x * 0.6f;
        confirmDialogRect.height = screenSize.y * 0.2f;
        CreateItems();
        confirmTimer = 0;
        playerBalance = UserPurchases.Values.PlayerMoney;
        buyMoreDialog = new BuyMoreDialog();
        buyMoreDialog.Init();
        base.Start();


    }

    void billingSupportedEvent()
    {
        billingSupported = true;
    }
    void billingNotSupportedEvent(string error)
    {
        billingSupported = false;
    }
    /// <summary>
    /// Credits coins for a bought credit package. Only the last purchase in the list is checked; it
    /// is consumed and 5000, 12000 or 25000 coins are added for package_50, package_100 or
    /// package_150. The inventory is then queried again, so this handler can run again for the
    /// remaining purchases until the list comes back empty.
    /// </summary>
    void queryInventorySucceededEvent(List<GooglePurchase> purchases, List<GoogleSkuInfo> skus)
    {
        Debug.Log(string.Format("queryInventorySucceededEvent. total purchases: {0}, total skus: {1}", purchases.Count, skus.Count));
        Prime31.Utils.logObject(purchases);
        Prime31.Utils.logObject(skus);

        if (purchases.Count > 0)
        {
            if (purchases[purchases.Count-1].productId.Equals("credit.package_50"))
            {
                GoogleIAB.consumeProduct("credit.package_50");
                UserPurchases.Values.PlayerMoney += 5000;
            }

            if (purchases[purchases.Count - 1].productId.Equals("credit.package_100"))
            {
                GoogleIAB.consumeProduct("credit.package_100");
                UserPurchases.Values.PlayerMoney += 12000;
            }

            if (purchases[purchases.Count - 1].productId.Equals("credit.package_150"))
            {
                GoogleIAB.consumeProduct("credit.package_150");
                UserPurchases.Values.PlayerMoney += 25000;
            }
            
            GoogleIAB.queryInventory(new string[] { "credit.package_50", "credit.package_100", "credit.package_150" });
        }
    }
    /// <summary>
    /// Shows the confirmation and queries the inventory, so queryInventorySucceededEvent credits
    /// the bought package.
    /// </summary>
    void purchaseSucceededEvent(GooglePurchase purchase)
    {
        confirmDialogVisible = true;
        GoogleIAB.queryInventory(new string[] { "android.test.purchased", "credit.package_50", "credit.package_100" });
    }
    void purchaseFailedEvent(string error)
    {
        Debug.Log("purchaseFailedEvent: " + error);
    }
    void consumePurchaseSucceededEvent(GooglePurchase purchase)
    {
        Debug.Log("consumePurchaseSucceededEvent: " + purchase);
    }
    void consumePurchaseFailedEvent(string error)
    {
        Debug.Log("consumePurchaseFailedEvent: " + error);
    }

    public override void Show()
    {
        enabled = true;
        // A starting velocity gives the list a short scroll when the shop opens.
        scrollVelocity = 4.5f;
        playerBalance = UserPurchases.Values.PlayerMoney;

        // listen for purchases so we can update item display
        GoogleIABManager.billingSupportedEvent += billingSupportedEvent;
        GoogleIABManager.billingNotSupportedEvent += billingNotSupportedEvent;
        GoogleIABManager.queryInventorySucceededEvent += queryInventorySucceededEvent;
        GoogleIABManager.purchaseSucceededEvent += purchaseSucceededEvent;
        GoogleIABManager.purchaseFailedEvent += purchaseFailedEvent;
        GoogleIABManager.consumePurchaseSucceededEvent += consumePurchaseSucceededEvent;
        GoogleIABManager.consumePurchaseFailedEvent += consumePurchaseFailedEvent;
        // Querying on open picks up bought but unconsumed packages and credits them through
        // queryInventorySucceededEvent.
        GoogleIAB.queryInventory(new string[] { "android.test.purchased", "credit.package_50", "credit.package_100" });
        base.Show();
    }

    public override void Hide()
    {
        // Removes every subscription made in Show; since Show adds handlers with +=, a second Show
        // without Hide would register each handler twice and a package would be credited twice.
        GoogleIABManager.billingSupportedEvent -= billingSupportedEvent;
        GoogleIABManager.billingNotSupportedEvent -= billingNotSupportedEvent;
        GoogleIABManager.queryInventorySucceededEvent -= queryInventorySucceededEvent;
        GoogleIABManager.purchaseSucceededEvent -= purchaseSucceededEvent;
        GoogleIABManager.purchaseFailedEvent -= purchaseFailedEvent;
        GoogleIABManager.consumePurchaseSucceededEvent -= consumePurchaseSucceededEvent;
        GoogleIABManager.consumePurchaseFailedEvent -= consumePurchaseFailedEvent;
        enabled = false;
        confirmDialogVisible = false;
        // Closing both dialogs keeps the list usable on the next open, since OnGUI freezes
        // scrolling and Buy taps while either is visible.
        buyMoreDialog.Visible = false;
        base.Hide();
    }

    public override AnimatedButton PressedButton(Vector2 lastTouch)
    {
        return base.PressedButton(lastTouch);
    }

    /// <summary>
    /// Applies a bought item to the shared UserPurchases values: charges add one button duration in
    /// seconds, health adds 10 and the coin bonus raises the multiplier by 1.
    /// </summary>
    private void grantItemBonus(ShopItem purchasedItem)
    {
        switch (purchasedItem)
        {
            case ShopItem.IncreaseHealth:
                {
                    UserPurchases.Values.MaxHealthValue += 10;
                }
                break;
            case ShopItem.ChargeShield:
                {
                    UserPurchases.Values.ShieldLeftInSeconds += ShieldButton.ShieldDuration;
                }
                break;
            case ShopItem.ChargeSlowmotion:
                {
                    UserPurchases.Values.SlowMotionLeftInSeconds += SlowmotionButton.SlowmotionDuration;
                }
                break;
            case ShopItem.IncreaseBoostCoinBonus:
                {

                    UserPurchases.Values.BoostMoneyMultiplier += 1;
                }
                break;
        }
    }
    /// <summary>
    /// Buys only when the balance covers the price: with 120 coins a 150-coin shield gives 120 -
    /// 150 = -30, so BuyMoreDialog opens and nothing is deducted. A successful buy saves the new
    /// balance and shows the confirmation for 2 seconds.
    /// </summary>
    private void handlePurchase(ShopItem purchasedItem)
    {

        if ((UserPurchases.Values.PlayerMoney - itemPrices[(int)purchasedItem]) >= 0)
        {
            UserPurchases.Values.PlayerMoney -= itemPrices[(int)purchasedItem];
            UserPurchases.Save();
            confirmDialogVisible = true;
            confirmTimer = 2;
            grantItemBonus(purchasedItem);
        }
        else
        {
            buyMoreDialog.Visible = true;
        }


    }

    void OnGUI()
    {

        if (Input.touches.Length > 0)
        {
            // A drag over 0.1 pixels sets the velocity from finger movement, frame time and screen
            // height: 20 pixels at 0.016 s on an 800-pixel screen gives 20 * 0.016 * 0.03 * 800 =
            // 7.68 pixels per call.
            if (Mathf.Abs(Input.GetTouch(0).deltaPosition.y) > 0.1f)
                scrollVelocity = Input.GetTouch(0).deltaPosition.y * Time.deltaTime * 0.03f * Screen.height;
        }
        // Unity can call OnGUI more than once per frame, so this 3% decay applies per GUI event
        // rather than per frame.
        scrollVelocity = scrollVelocity * 0.97f;

        // Scrolling stops while a dialog is open so the list does not move under it.
        if (!confirmDialogVisible && !buyMoreDialog.Visible)
        {
            scrollPosition.y += scrollVelocity;

        }

        // Everything until EndScrollView is laid out in content coordinates; the view sits at the
        // screen origin.
        scrollPosition = GUI.BeginScrollView(scrollViewDimensions, scrollPosition, listDimensions);
       

        if (Input.touches.Length > 0)
        {
            if (Input.GetTouch(0).phase == TouchPhase.Began)
            {
                touchPosition = Input.GetTouch(0).position;
                // Touch positions count y from the bottom of the screen while GUI rectangles count
                // from the top, so y is flipped before hit-testing.
                touchPosition.y = screenSize.y - touchPosition.y;
            }

        }
        for (int i = 0; i < 4; i++)
        {
            // Rows stack at i times the item height in content coordinates; the other rectangles
            // are rebuilt from this row on every pass.
            itemDimensions.y = i * itemDimensions.height;

            iconRect.y = itemDimensions.y + 16;

            GUI.Box(itemDimensions, String.Empty, Indestructible<Globals>.Instance.ShopItemBackground);
            GUI.DrawTexture(iconRect, iconTextures[i]);
          
            titleRect = itemDimensions;
            titleRect.x = titleRect.x + iconRect.width * 1.3f;
            titleRect.y = iconRect.y;
            titleRect.width = 100;
            titleRect.height = iconRect.height;
            GUI.Box(titleRect, itemNames[i], Indestructible<Globals>.Instance.ShopItemTitle);

            descriptionDimensions = itemDimensions;
            // The description takes the band from 50% to 75% of the row height and 80% of its
            // width; the Buy box sits right of it after a 2% gap, a tenth of a row lower.
            descriptionDimensions.y = itemDimensions.y + itemDimensions.height * 0.5f;
            descriptionDimensions.height = itemDimensions.height * 0.25f;
            descriptionDimensions.width = itemDimensions.width * 0.8f;
            GUI.Box(descriptionDimensions, itemDescriptions[i], Indestructible<Globals>.Instance.ShopItemDescription);

            buyButtonRect.x = descriptionDimensions.x + descriptionDimensions.width * 1.02f;
            buyButtonRect.width = itemDimensions.width - buyButtonRect.x;
            buyButtonRect.y = descriptionDimensions.y + itemDimensions.height * 0.1f;
            buyButtonRect.height = itemDimensions.height * 0.25f;
            GUI.Box(buyButtonRect,"Buy", Indestructible<Globals>.Instance.ShopBuyButton);

            // The price shares the title's row and the Buy box's column.
            priceRect = titleRect;
            priceRect.x = buyButtonRect.x;
            priceRect.width = buyButtonRect.width;

      

            GUI.Box(priceRect,itemPrices[i]+"$", Indestructible<Globals>.Instance.ShopItemPrice);


            if (!confirmDialogVisible && !buyMoreDialog.Visible)
            {
                // Subtracting the scroll offset turns the content position into a screen position
                // comparable with touchPosition. On an 800-pixel screen row 2 starts at 640, its
                // description at 800 and its button at 832; scrolled 500 the button sits at 332,
                // inside the 600-pixel view, so a tap there buys.
                buyButtonRect.y -= scrollPosition.y;

                // Only buttons whose top edge lies inside the visible view react, so rows scrolled
                // out of view ignore taps.
                if (buyButtonRect.y < scrollViewDimensions.height && buyButtonRect.y > 0)
                {
                    if (Input.touches.Length > 0)
                    {
                        if (Input.GetTouch(0).phase == TouchPhase.Began)
                        {
                            if (buyButtonRect.Contains(touchPosition))
                            {
                                lastSelectedItem = (ShopItem)i;
                                handlePurchase((ShopItem)i);

                            }

                        }

                    }
                }
            }
        }
        GUI.EndScrollView();

        if (confirmDialogVisible)
        {
            // The confirmation closes once its timer drops below zero or on a tap inside it.
            confirmTimer -= Time.deltaTime;

            GUI.Box(confirmDialogRect, "Purchase completed", Indestructible<Globals>.Instance.ShopBuyButton);

            if (confirmTimer < 0 || (Input.touches.Length > 0 && Input.GetTouch(0).phase == TouchPhase.Began && confirmDialogRect.Contains(touchPosition)))
                confirmDialogVisible=false;
        }

        buyMoreDialog.DrawAndHandleTouch();
       
        if (playerBalance != UserPurchases.Values.PlayerMoney)
        {
            // The label moves 10% of the remaining gap per call, at least 1 coin: from 1000 toward
            // 1500 it shows 1050, then 1095, and the last steps are single coins, so it lands
            // exactly on the balance without overshooting.
            playerBalance += (int)(Mathf.Sign(UserPurchases.Values.PlayerMoney - playerBalance) * Mathf.Max(1, 0.1f * Mathf.Abs(playerBalance - UserPurchases.Values.PlayerMoney)));
        }

        moneyLabel.SetText("Money: " + playerBalance.ToString() + "$");

    }
}
