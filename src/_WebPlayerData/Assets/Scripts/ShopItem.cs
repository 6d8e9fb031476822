// The items of ShopScreen, in the order of its arrays (GetMoneyScreen uses the first three for its
// small, medium and large credit packages).
public enum ShopItem
{
	ChargeShield,
	ChargeSlowmotion,
	IncreaseHealth,
	IncreaseBoostCoinBonus
}
