/*
 * Plays the game's music, a looping engine sound and short effects through one shared object; a
 * second instance removes itself in Start. Start adds two dedicated AudioSources and a pool of
 * effect sources sized by Settings. PlaySFX takes a free source and moves it to the occupied list,
 * and Update returns sources to the free list once they stop. Pitches follow Time.timeScale every
 * frame, never going below 0.5.
 */
using UnityEngine;
using System.Collections.Generic;

public class AudioManager : Indestructible<AudioManager> {

	public AudioClip CollisionSound1,CollisionSound2,ShieldAbsorbSound;

	public AudioClip CoinSound,JumpSound,LandSound;
	public AudioClip BoosterSound,ShockwaveSound;	
	public AudioClip ButtonSound,ShieldSound;
	public AudioClip EngineSound;
	public AudioClip FirstBackgroundSound,SecondBackgroundSound;
	
	AudioSource bgmSpeaker,engineSpeaker;
	List<AudioSource> freeSpeakers = new List<AudioSource>();
	List<AudioSource> occupiedSpeakers = new List<AudioSource>();	

	// Use this for initialization
	void Start () {
		if (Instance != this) {
			Destroy(this);
			return;
		}

		bgmSpeaker = gameObject.AddComponent<AudioSource>();
		bgmSpeaker.clip = FirstBackgroundSound;
		bgmSpeaker.volume = 0.5f;
		bgmSpeaker.loop = true;
		
		engineSpeaker = gameObject.AddComponent<AudioSource>();
		engineSpeaker.clip = EngineSound;
		engineSpeaker.loop = true;
		engineSpeaker.volume = 0.5f;
		
		// Initialize the SFX speaker pool.
		for(int i=0;i<Settings.Instance.AudioSourcesPoolSize;i++){
			freeSpeakers.Add(gameObject.AddComponent<AudioSource>());
		}	
		if(Settings.Instance.UseBGM)
		{
			Debug.Log("Playing BGM");
		}

		base.Start ();
	}

	// Update is called once per frame
	void Update () {
		if (engineSpeaker.isPlaying) {
			// Pitch grows with the square root of forward speed: a z velocity of 40 gives √4 = 2,
			// which is then scaled by the time scale floored at 0.5.
			engineSpeaker.pitch = Mathf.Pow (Singleton<RacerBehaviour>.Instance.rigidbody.velocity.z  * 0.1f , 0.5f) * Mathf.Max (0.5f, Time.timeScale);
		}
			bgmSpeaker.pitch = Mathf.Max (0.5f, Time.timeScale);
		// Walks backwards so that RemoveAt does not shift an entry the loop has yet to visit.
		for (int i=occupiedSpeakers.Count; i>0; i--) {
					occupiedSpeakers[i-1].pitch = Mathf.Max (0.5f, Time.timeScale);			
				if (!occupiedSpeakers [i-1].isPlaying) {					
						freeSpeakers.Add (occupiedSpeakers [i-1]);
						occupiedSpeakers.RemoveAt (i-1);					
				}
		}		

	}
	
	public void PauseBGM ()
	{
		bgmSpeaker.Pause ();
	}

	public void RandomizeBGM ()
	{
				// Random.Range with int bounds excludes the upper bound, so each clip has an even
				// chance.
				if(Random.Range(0,2) == 0)
				bgmSpeaker.clip = FirstBackgroundSound;
		else bgmSpeaker.clip = SecondBackgroundSound;
	}

    public void SwitchBGM (bool play)
	{
		if (play) {			
			bgmSpeaker.Play ();
		} else {
			bgmSpeaker.Stop ();
		}
	}
    public void SwitchEngineSound(bool play)
	{
		// With effects turned off, the engine stays paused even when play is true.
		if (!Settings.Instance.UseSFX) {
			engineSpeaker.Pause();
			return;			
		}
		if (play) {
			engineSpeaker.Play();
		} else {
			engineSpeaker.Pause();
		}
	}
	
	public void PlaySFX(SFX effect){
		if(!Settings.Instance.UseSFX)
			return;
		switch(effect){
		case SFX.None: 		break;	
		case SFX.CollisionEffect: if(Random.Range(0,2)==0)
							playRandomPitchedSound(CollisionSound1);
						else playRandomPitchedSound(CollisionSound2);
			break;
		case SFX.CoinEffect:playRandomPitchedSound(CoinSound);
			break;
		case SFX.JumpEffect:playSound(JumpSound);
			break;
		case SFX.LandEffect:playRandomPitchedSound(LandSound);
			break;
		case SFX.BoosterEffect:playRandomPitchedSound(BoosterSound);
			break;
		case SFX.ShockwaveEffect:playSound(ShockwaveSound);
			break;
		case SFX.ShieldEffect:playSound(ShieldSound);
			break;
		case SFX.ShieldAbsorbEffect:playRandomPitchedSound(ShieldAbsorbSound);
			break;
		case SFX.ButtonEffect:playSound(ButtonSound);
			break;
		default:break;	
		}		
	}	
	
	/// <summary>
	/// Takes the last free source and moves it to the occupied list; if the pool is empty, the
	/// sound is dropped. The pitch is picked between 0.9 and 1.2 for variety.
	/// </summary>
	private void playRandomPitchedSound(AudioClip Clip){		
		if (freeSpeakers.Count > 0) {
			freeSpeakers [freeSpeakers.Count - 1].clip = Clip;
			freeSpeakers [freeSpeakers.Count - 1].pitch = Random.Range (0.9f, 1.2f);
			freeSpeakers [freeSpeakers.Count - 1].Play ();
			occupiedSpeakers.Add (freeSpeakers [freeSpeakers.Count - 1]);
			freeSpeakers.RemoveAt (freeSpeakers.Count - 1);			
		}		
	}
		
	private void playSound(AudioClip Clip){		
		if (freeSpeakers.Count > 0) {
			freeSpeakers [freeSpeakers.Count - 1].clip = Clip;
			freeSpeakers [freeSpeakers.Count - 1].pitch = 1f;
			freeSpeakers [freeSpeakers.Count - 1].Play ();
			occupiedSpeakers.Add (freeSpeakers [freeSpeakers.Count - 1]);
			freeSpeakers.RemoveAt (freeSpeakers.Count - 1);			
		}
	}
	
}
