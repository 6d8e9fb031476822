/*
 * Drives the race's colour and particle effects. Track and coin colours cycle through designer-set
 * palettes. Every five seconds Update picks a new track colour, blends the paint toward it and
 * writes the paint into one material per frame. It also feeds the time scale and the racer's
 * remaining boost to the full-screen shader. Coin recolouring and the coin flash are started by
 * other code.
 */
using UnityEngine;

public class Effects : Singleton<Effects> {

	public ParticleSystem coinFlash;
	public ParticleSystem coinEffect;
	public ParticleSystem fullscreenFlash;

	public Color[] CoinColors;
	public Color[] TrackColors;

	public Light DirectionalLight;

	public Transform Racer;

	public Material[] MaterialsToColor;
	public Material CoinIcon;
	public Material CoinBar;
	public Material Coins;
	public Material FullScreenShader;

	private int materialCounter;
	private Color targetTrackPaint;
	private Color currentTrackPaint;
	private GUIText circleLabel;

	private Color currentTrackColor;
	private int currentTrackColorIndex;
	private Color currentCoinColor;
	private int currentCoinColorIndex;
	
	private bool boostEnabled;
	private float trackColorTimer;

	public Color GetNextCoinColor()
	{
		// Returns the entry at the index, then advances and wraps the index, so three colours come
		// out as 0, 1, 2, 0; an empty array throws.
		currentCoinColor = CoinColors[ currentCoinColorIndex];
		currentCoinColorIndex++;
		if( currentCoinColorIndex >= CoinColors.Length ){
			currentCoinColorIndex = 0;
		}
		
		return currentCoinColor;
	}

	public Color GetNextTrackColor()
	{
		currentTrackColor = TrackColors[ currentTrackColorIndex];
		currentTrackColorIndex++;
		if( currentTrackColorIndex >= TrackColors.Length ){
			currentTrackColorIndex = 0;
		}
		
		return currentTrackColor;
	}

	public void ResetColorProgress(){
		currentTrackColorIndex = currentCoinColorIndex = 0;
	}
	
	void Start() {
		
	}
	
	public void PlayFullScreenFlash()
	{
		fullscreenFlash.Play();
	}

	public void PlayCoinEffect(){
		coinEffect.Play();
		
		// computes coin flash effect's position

		Vector3 position = coinFlash.transform.position;
				
		// Place coin flash effect a bit closer towards the camera
		Vector3 offset = Singleton<RacerBehaviour>.Instance.transform.position - Singleton<FollowerCamera>.Instance.transform.position;
		// Normalising first keeps the flash 0.1 units from the camera toward the racer, however
		// far away the racer is.
		offset.Normalize();
		offset *= 0.1f;
		
		position = Singleton<FollowerCamera>.Instance.transform.position + offset;
		coinFlash.transform.position = position;	
		coinFlash.Emit(1);
	}
	
	public void SetEmissionColorForTrack( Color newColor ) {
		currentTrackPaint = MaterialsToColor[0].GetColor( "_Color1" );
		targetTrackPaint = newColor;
	}

	//This is a hack to get coin recolored on many places.
	public void SetCoinColor( Color newColor ){
		CoinIcon.SetColor( "_Color", newColor );
		CoinBar.SetColor(  "_Color", newColor );
		Coins.SetColor( "_Color",    newColor );
		coinFlash.startColor  = newColor;
		coinEffect.startColor = newColor;
	}

	void Update() {
		trackColorTimer -= Time.deltaTime;
		// The timer starts at zero, so the first frame already picks a colour, and a new one
		// follows every five seconds after that.
		if( trackColorTimer < 0){
			trackColorTimer = 5;
			SetEmissionColorForTrack( GetNextTrackColor() );
		}
		
		
		// Each frame the paint moves a deltaTime fraction of the remaining gap; at 0.02 s per
		// frame a gap of 1.0 shrinks by 0.02, so it eases toward the target.
		currentTrackPaint += (targetTrackPaint - currentTrackPaint) * Time.deltaTime;

		// Color all materials
		if( materialCounter == MaterialsToColor.Length -1 ){
			materialCounter = 0;
		}
		else{
			materialCounter += 1;
		}

		MaterialsToColor[ materialCounter ].SetColor( "_Color1", currentTrackPaint );
		FullScreenShader.SetFloat("_TimeScale", Time.timeScale );
		FullScreenShader.SetFloat("_BoostTime", Singleton<RacerBehaviour>.Instance.BoostTimeLeft );
	}
}
