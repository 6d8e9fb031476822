// The sound effects that AudioManager.PlaySFX plays.
public enum SFX
{
	None,
	CollisionEffect,
	CoinEffect,
	JumpEffect,
	LandEffect,
	BoosterEffect,
	ShockwaveEffect,
	ShieldEffect,
	ShieldAbsorbEffect,
	ButtonEffect
}
