/*
 * Coin counter and multiplier display. AddCoinAmount fills a bar toward a threshold, and each time
 * the bar fills the multiplier rises and the threshold becomes 4 to the power of the new
 * multiplier. Update reads the racer's boost time to apply the saved boost money multiplier. It
 * also spins the coin and fades two highlight values that AddCoinAmount raises. Instance is set in
 * Start, so other scripts can reach it only after that.
 */
using UnityEngine;

public class CoinDisplay : MonoBehaviour 
{
	#region Methods
	
	private void Start()
	{	
		CoinDisplay.Instance = this;
		
		coinAmount = 0;
		coinMultiplier = 1;
		maxValue = 10;
		coinSpinningSpeed = 1;
		moneyDisplay.fontSize = (int) (Screen.height / 26f);
		moneyDisplay.text = (UserPurchases.Values.PlayerMoney + coinAmount) + "$";
		// maxValue is a float, so the fill is a fraction, e.g. 3 coins toward 10 gives 0.3.
		CoinBarMaterial.SetFloat("_Fill", coinAmount / maxValue);
		addCoinHighlight = 0;
		nextCoinLevelHighlight = 0;
		setNextColor();
	}

	private void flashColors()
	{
		addCoinHighlight = 1;
	}

	private void setNextColor()
	{
		coinColor = Singleton<Effects>.Instance.GetNextCoinColor();
		Singleton<Effects>.Instance.SetCoinColor(coinColor);
		MoneyMultiplierLabel.color = coinColor;
	}

	/// <summary>
	/// boostBonus is 1 outside a boost, so this is then just the level multiplier.
	/// </summary>
	public float GetMultiplier()
	{
		return coinMultiplier * boostBonus;
	}

	public int GetCoinAmount() {
		return coinAmount;
	}

	public void EnableBoostBonus()
	{
		boostBonus = UserPurchases.Values.BoostMoneyMultiplier;
	}

	public void DisableBoostBonus()
	{
		boostBonus = 1;	//one means no multiplying happens
	}

	public void AddCoinAmount(int numberOfCoins)
	{
		flashColors();
		coinSpinningSpeed += 10f;
		// Bar progress grows by the combined factor cast to int, e.g. multiplier 2 with boost
		// bonus 2 adds 4.
		coinAmount += (int) (coinMultiplier * boostBonus);
		
		UserPurchases.Values.PlayerMoney += coinMultiplier; //because MoreMoney gives 2 multiplier (player would get double)
		moneyDisplay.text = UserPurchases.Values.PlayerMoney + "$";
		
		CoinBarMaterial.SetFloat("_Fill", coinAmount / maxValue);
		
		// Level up: at multiplier 1 the threshold is 10, then 4^2 = 16 at multiplier 2 and 64 at
		// 3. The bar restarts at zero and any overshoot is dropped.
		if (coinAmount >= maxValue) {
			nextCoinLevelHighlight = 1;
			setNextColor();
			coinAmount = 0;
			coinMultiplier++;
			maxValue = Mathf.Pow(4, coinMultiplier);
		}
	}
	
	public void Hide()
	{
		renderer.enabled = false;
		moneyDisplay.guiText.enabled = false;
		MoneyMultiplierLabel.guiText.enabled = false;
	}

	public void SetColor(Color newColor)
	{
	}
	
	private void Update()
	{
		// Shows the combined factor, e.g. "x4" for multiplier 2 during a boost with bonus 2.
		MoneyMultiplierLabel.text = "x" + (coinMultiplier * boostBonus);
		
		// While the racer has boost time left, the bonus comes from the saved setting and the
		// label eases quickly to green. Otherwise the bonus is 1 and the label eases back to white
		// ten times more slowly.
		if (Singleton<RacerBehaviour>.Instance.BoostTimeLeft > 0)
		{
			EnableBoostBonus();
			MoneyMultiplierLabel.color = Vector4.Lerp(MoneyMultiplierLabel.color, Color.green, 10 * Time.deltaTime);
		}
		else
		{
			boostBonus = 1;
			MoneyMultiplierLabel.color = Vector4.Lerp(MoneyMultiplierLabel.color, Color.white, 1 * Time.deltaTime);
		}
		
		// The spin angle wraps after a full turn of 2π radians.
		if (coinSpin > Mathf.PI * 2) {
			coinSpin = 0;
		}
		// Each coin adds 10 to the speed, which then loses 10% per frame but never drops below 1.
		coinSpinningSpeed = Mathf.Max(1, coinSpinningSpeed * .9f);
		coinSpin += Time.deltaTime * coinSpinningSpeed;
		AnimatedCoinMaterial.SetFloat("_YRotation", coinSpin);

		// Highlights drop by 2 per second, so a flash set to 1 fades out in about half a second.
		if (addCoinHighlight > 0) {
			addCoinHighlight -= 2 * Time.deltaTime;
		}
		CoinBarMaterial.SetFloat("_Shade", addCoinHighlight);

		if (nextCoinLevelHighlight > 0) {
			nextCoinLevelHighlight -= 2 * Time.deltaTime;
		}
		CoinBarMaterial.SetFloat("_Glow", nextCoinLevelHighlight);
		AnimatedCoinMaterial.SetFloat("_Glow", nextCoinLevelHighlight);
	}
	
	#endregion
	
	#region Fields
	
	public static CoinDisplay Instance;
	public Material AnimatedCoinMaterial;
	public Material CoinBarMaterial;

	public GUIText moneyDisplay;
	public GUIText MoneyMultiplierLabel;
	
	public int coinAmount;
	private int coinMultiplier;
	/// <summary>
	/// Factor on top of coinMultiplier. It comes from UserPurchases during a boost and is 1
	/// otherwise.
	/// </summary>
	private float boostBonus;
	
	private float maxValue;
	private Color coinColor;
	
	private float coinSpinningSpeed;
	private float coinSpin;
	
	private float addCoinHighlight;
	private float nextCoinLevelHighlight;
	
	#endregion
}
