/*
 * Loads the tilt, music, sound and calibration preferences once at start and keeps them in fields.
 * Each change is written back to PlayerPrefs and saved at once. The component survives scene loads
 * and removes extra copies of itself.
 */
using UnityEngine;

public class Settings : Indestructible<Settings> {
	private static string UseTiltControlKey   = "UseTiltControl";
	private static string UseBGMKey           = "UseBGM";
	private static string UseSFXKey           = "UseSFX";
	private static string CalibrationValueKey = "CalibrationValue";
	
	private bool _tiltControl;
	private bool _bgm;
	private bool _sfx;
	private float _calibrationValue;
	
	public  float	DefaultTimeScale	  { get { return 1f; } }
	public  float	DefaultFixedDeltaTime { get { return DefaultTimeScale * 0.02f; } }
	
	public int AudioSourcesPoolSize { get { return 5; } }
	
	private void Start() {
		// A second copy in a later scene removes only this component, which leaves the first
		// persistent instance in charge.
		if( Instance != this ) {
			Destroy( this );
			return;
		}
		
		// Missing keys default to on for music and sound, off for tilt, and zero for calibration;
		// any positive stored int reads as true.
		_tiltControl = intToBool( PlayerPrefs.GetInt( UseTiltControlKey ) );
		_bgm = intToBool( PlayerPrefs.GetInt( UseBGMKey, 1 ) );
		_sfx = intToBool( PlayerPrefs.GetInt( UseSFXKey, 1 ) );
		_calibrationValue = PlayerPrefs.GetFloat( CalibrationValueKey );
		
		float boostLeft = UserPurchases.Values.BoostLeftInSeconds;
		
		base.Start();
	}
	
	public bool UseTiltControl {
		get { 
			return _tiltControl; 
		}
		set {
			PlayerPrefs.SetInt( UseTiltControlKey, boolToInt( value ) );
			PlayerPrefs.Save();
			_tiltControl = value;
		}
	}
	
	public bool UseBGM {
		get { 
			return _bgm; 
		}
		set {
			PlayerPrefs.SetInt( UseBGMKey, boolToInt( value ) );
			PlayerPrefs.Save();
			_bgm = value;
		}
	}
	
	public bool UseSFX {
		get { 
			return _sfx; 
		}
		set {
			PlayerPrefs.SetInt( UseSFXKey, boolToInt( value ) );
			PlayerPrefs.Save();
			_sfx = value;
		}
	}
	
	public float CalibrationValue {
		get {
			return _calibrationValue;
		}
		set {
			// The value is stored negated, and the getter returns the stored value, so assigning
			// 0.3 reads back as -0.3, also after a restart.
			PlayerPrefs.SetFloat( CalibrationValueKey, value * -1f );
			PlayerPrefs.Save();
			_calibrationValue = value * -1f;
		}
	}

	
	private bool intToBool( int input ) {
		return ( input > 0 ) ? true : false;
	}
	
	private int boolToInt( bool input ) {
		return ( input ) ? 1 : 0;
	}
}
