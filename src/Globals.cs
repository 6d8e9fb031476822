/*
 * Holds fixed scene and object names and a set of shared GUIStyle fields on one instance that
 * other scripts read. Any extra instance removes this component in Start before the base start
 * runs.
 */
using UnityEngine;

public class Globals : Indestructible<Globals> {
	public string DevelopementUserName { get {return "Developers";} }
	public string DevelopementTrack { get {return "DevelopmentTrack";} }
	public string MenuScene { get {return "MenuScene";} }
	public string GameScene {get {return "TestScene";} } 
	public string ModelCameraObject {get {return "ModelCamera";}}
    public GUIStyle HighscoreStyle;
    public GUIStyle IngameButtonStyle;
	public GUIStyle GameOverStyle;
	public GUIStyle PopUpStyle;

	public GUIStyle ShopItemBackground;
	public GUIStyle ShopItemDescription;
	public GUIStyle ShopBuyButton;
	public GUIStyle ShopItemTitle;
	public GUIStyle ShopItemPrice;
	public GUIStyle ShopDialog;
	public GUIStyle ShopDialogCaption;
	public GUIStyle ShopBuyMoneyLabel;
	public GUIStyle ShopDialogButton;
	/*Popup dialog Styles*/
	public GUIStyle ObjectiveDescription;
    public GUIStyle ProgressBarFilled;
	public GUIStyle BonusCaptionLabel;
	public GUIStyle BadgeLabel;
	public GUIStyle FailedLabel;
	// Use this for initialization
	void Start () {
        // Only the component the base class reports as Instance survives; others remove this
        // component, not the whole GameObject.
        if (Instance != this)
        {
            Destroy(this);
            return;
        }
		base.Start ();
	}	
}
